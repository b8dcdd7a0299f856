// Stand-in for the Azure Mobile Service's SQL database: tables of JSON rows kept in memory. Any table name works
// (names and columns are case-insensitive; a column keeps the spelling it was first written with). Rows get the
// service's "id": a GUID string, or an integer for the tables the settings name as integer-id tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace ServerStandIn
{
    /// <summary>
    /// Keeps named tables of JSON rows in memory, each made on first use, with every public call
    /// done under one lock. Insert copies the fields into a fresh object that puts "id" first,
    /// keeping a given id unless a row already has it (then null), else taking the table's next
    /// counter value or a new GUID. Query filters, orders through ODataQuery, counts, then skips,
    /// takes and projects each row. Find, Insert and Update hand back deep clones, so edits to them
    /// leave the stored rows unchanged; rows are matched by id through ODataQuery.Compare.
    /// </summary>
    public class TableStore
    {
        private class Table
        {
            public bool IntegerIds;
            public long NextId = 1;
            public List<JsonObject> Rows = new List<JsonObject>();
            public Dictionary<string, string> Columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private readonly Settings settings;

        public TableStore(Settings settings)
        {
            this.settings = settings;
        }

        private Table Get(string name)
        {
            Table table;
            if (!tables.TryGetValue(name, out table))
            {
                table = new Table { IntegerIds = settings.IntegerIdTables.Contains(name) };
                tables[name] = table;
            }
            return table;
        }

        // The rows matching the filter, ordered, paged and projected; total is the count before paging.
        public List<JsonObject> Query(string name, Func<JsonObject, bool> filter, string orderby, int skip, int? top, string select, out int total)
        {
            lock (sync)
            {
                List<JsonObject> rows = Get(name).Rows.Where(filter).ToList();
                rows = ODataQuery.OrderBy(rows, orderby);
                total = rows.Count;
                IEnumerable<JsonObject> page = rows.Skip(Math.Max(0, skip));
                if (top.HasValue)
                {
                    page = page.Take(Math.Max(0, top.Value));
                }
                return page.Select(row => ODataQuery.Select(row, select)).ToList();
            }
        }

        public JsonObject Find(string name, string id)
        {
            lock (sync)
            {
                JsonObject row = FindRow(Get(name), id);
                return row == null ? null : (JsonObject)row.DeepClone();
            }
        }

        // Adds the row and answers it with its id; null when a row with the given id exists already.
        public JsonObject Insert(string name, JsonObject item)
        {
            lock (sync)
            {
                Table table = Get(name);
                JsonObject row = new JsonObject();
                JsonNode givenId = null;
                foreach (KeyValuePair<string, JsonNode> property in item)
                {
                    if (property.Key.Equals("id", StringComparison.OrdinalIgnoreCase))
                    {
                        givenId = property.Value;
                        continue;
                    }
                    row[Column(table, property.Key)] = property.Value == null ? null : property.Value.DeepClone();
                }
                string givenIdText = givenId == null ? null : Convert.ToString(ODataQuery.FromNode(givenId), CultureInfo.InvariantCulture);
                JsonNode id;
                if (!string.IsNullOrEmpty(givenIdText))
                {
                    if (FindRow(table, givenIdText) != null)
                    {
                        return null;
                    }
                    id = givenId.DeepClone();
                }
                else if (table.IntegerIds)
                {
                    id = JsonValue.Create(table.NextId++);
                }
                else
                {
                    id = JsonValue.Create(Guid.NewGuid().ToString());
                }
                JsonObject stored = new JsonObject();
                stored["id"] = id;
                foreach (KeyValuePair<string, JsonNode> property in row.ToList())
                {
                    row.Remove(property.Key);
                    stored[property.Key] = property.Value;
                }
                table.Rows.Add(stored);
                return (JsonObject)stored.DeepClone();
            }
        }

        // Merges the fields into the row (PATCH); null when there is no such row.
        public JsonObject Update(string name, string id, JsonObject changes)
        {
            lock (sync)
            {
                Table table = Get(name);
                JsonObject row = FindRow(table, id);
                if (row == null)
                {
                    return null;
                }
                foreach (KeyValuePair<string, JsonNode> property in changes)
                {
                    if (property.Key.Equals("id", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    row[Column(table, property.Key)] = property.Value == null ? null : property.Value.DeepClone();
                }
                return (JsonObject)row.DeepClone();
            }
        }

        public bool Delete(string name, string id)
        {
            lock (sync)
            {
                Table table = Get(name);
                JsonObject row = FindRow(table, id);
                return row != null && table.Rows.Remove(row);
            }
        }

        private static JsonObject FindRow(Table table, string id)
        {
            foreach (JsonObject row in table.Rows)
            {
                if (ODataQuery.Compare(ODataQuery.Member(row, "id"), id) == 0)
                {
                    return row;
                }
            }
            return null;
        }

        private static string Column(Table table, string name)
        {
            string column;
            if (!table.Columns.TryGetValue(name, out column))
            {
                column = name;
                table.Columns[name] = column;
            }
            return column;
        }
    }
}
