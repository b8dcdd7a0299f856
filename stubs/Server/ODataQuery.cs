// Stand-in for Azure Mobile Services' OData query handling of table reads: $filter (eq ne gt ge lt le, and or not,
// parentheses, strings, numbers, true/false/null, datetime'...', guid'...', and the functions substringof, startswith,
// endswith, tolower, toupper, trim, length), $orderby, $top, $skip, $select. Column names and string comparisons are
// case-insensitive, as in the service's SQL database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ServerStandIn
{
    public class ODataException : Exception
    {
        public ODataException(string message) : base(message) { }
    }

    public static class ODataQuery
    {
        // A parsed $filter: a predicate over a row.
        public static Func<JsonObject, bool> ParseFilter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return row => true;
            }
            Parser parser = new Parser(Tokenize(filter));
            Func<JsonObject, object> expression = parser.ParseOr();
            parser.ExpectEnd();
            return row => expression(row) is bool b && b;
        }

        public static List<JsonObject> OrderBy(List<JsonObject> rows, string orderby)
        {
            if (string.IsNullOrWhiteSpace(orderby))
            {
                return rows;
            }
            IOrderedEnumerable<JsonObject> ordered = null;
            foreach (string part in orderby.Split(','))
            {
                string[] words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words.Length > 2)
                {
                    throw new ODataException("Invalid $orderby: " + orderby);
                }
                string column = words[0];
                bool descending = words.Length == 2 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                if (words.Length == 2 && !descending && !words[1].Equals("asc", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ODataException("Invalid $orderby: " + orderby);
                }
                Func<JsonObject, object> key = row => Member(row, column);
                IComparer<object> comparer = Comparer<object>.Create(CompareForOrder);
                if (ordered == null)
                {
                    ordered = descending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer);
                }
                else
                {
                    ordered = descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
                }
            }
            return ordered.ToList();
        }

        public static JsonObject Select(JsonObject row, string select)
        {
            if (string.IsNullOrWhiteSpace(select) || select.Trim() == "*")
            {
                return (JsonObject)row.DeepClone();
            }
            JsonObject selected = new JsonObject();
            foreach (string column in select.Split(','))
            {
                string name = column.Trim();
                foreach (KeyValuePair<string, JsonNode> property in row)
                {
                    if (property.Key.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        selected[property.Key] = property.Value == null ? null : property.Value.DeepClone();
                    }
                }
            }
            return selected;
        }

        // The row's value of a column (case-insensitive) as string / double / bool / null.
        public static object Member(JsonObject row, string column)
        {
            foreach (KeyValuePair<string, JsonNode> property in row)
            {
                if (property.Key.Equals(column, StringComparison.OrdinalIgnoreCase))
                {
                    return FromNode(property.Value);
                }
            }
            // A column the row does not have reads as null here, so a filter such as nosuchcolumn
            // eq null matches every row, unlike the service's SQL database, which rejects a query
            // that names a column the table lacks.
            return null;
        }

        public static object FromNode(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            JsonValueKind kind = node.GetValueKind();
            switch (kind)
            {
                case JsonValueKind.String: return node.GetValue<string>();
                case JsonValueKind.Number: return double.Parse(node.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null: return null;
                default: return node.ToJsonString();
            }
        }

        // Equality / order of two values as the database compares them; null when they cannot be compared.
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            if (a is DateTimeOffset || b is DateTimeOffset)
            {
                DateTimeOffset da, db;
                if (TryDate(a, out da) && TryDate(b, out db))
                {
                    return da.CompareTo(db);
                }
                return null;
            }
            if (a is double || b is double)
            {
                double na, nb;
                if (TryNumber(a, out na) && TryNumber(b, out nb))
                {
                    return na.CompareTo(nb);
                }
                return null;
            }
            if (a is bool && b is bool)
            {
                return ((bool)a).CompareTo((bool)b);
            }
            if (a is string && b is string)
            {
                return string.Compare((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
            }
            return null;
        }

        private static int CompareForOrder(object a, object b)
        {
            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            int? result = Compare(a, b);
            return result ?? string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryDate(object value, out DateTimeOffset date)
        {
            if (value is DateTimeOffset)
            {
                date = (DateTimeOffset)value;
                return true;
            }
            return DateTimeOffset.TryParse(value as string, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date);
        }

        private static bool TryNumber(object value, out double number)
        {
            if (value is double)
            {
                number = (double)value;
                return true;
            }
            return double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private enum TokenKind { Name, String, Number, Typed, Open, Close, Comma, End }

        private struct Token
        {
            public TokenKind Kind;
            public string Text;
            public string Type;
        }

        private static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')' || c == ',')
                {
                    tokens.Add(new Token { Kind = c == '(' ? TokenKind.Open : c == ')' ? TokenKind.Close : TokenKind.Comma, Text = c.ToString() });
                    i++;
                }
                else if (c == '\'')
                {
                    tokens.Add(new Token { Kind = TokenKind.String, Text = ReadQuoted(text, ref i) });
                }
                else if (char.IsDigit(c) || ((c == '-' || c == '.') && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    int start = i;
                    i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == 'e' || text[i] == 'E'
                        || ((text[i] == '-' || text[i] == '+') && (text[i - 1] == 'e' || text[i - 1] == 'E'))))
                    {
                        i++;
                    }
                    string number = text.Substring(start, i - start);
                    if (i < text.Length && "LlMmDdFf".IndexOf(text[i]) >= 0)
                    {
                        i++;
                    }
                    tokens.Add(new Token { Kind = TokenKind.Number, Text = number });
                }
                else if (char.IsLetter(c) || c == '_' || c == '$')
                {
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.' || text[i] == '/' || text[i] == '$'))
                    {
                        i++;
                    }
                    string name = text.Substring(start, i - start);
                    if (i < text.Length && text[i] == '\'')
                    {
                        tokens.Add(new Token { Kind = TokenKind.Typed, Type = name.ToLowerInvariant(), Text = ReadQuoted(text, ref i) });
                    }
                    else
                    {
                        tokens.Add(new Token { Kind = TokenKind.Name, Text = name });
                    }
                }
                else
                {
                    throw new ODataException("Unexpected character '" + c + "' in $filter.");
                }
            }
            tokens.Add(new Token { Kind = TokenKind.End, Text = string.Empty });
            return tokens;
        }

        private static string ReadQuoted(string text, ref int i)
        {
            StringBuilder value = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= text.Length)
                {
                    throw new ODataException("Unterminated string in $filter.");
                }
                if (text[i] == '\'')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        value.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    return value.ToString();
                }
                value.Append(text[i]);
                i++;
            }
        }

        private class Parser
        {
            private readonly List<Token> tokens;
            private int position;

            public Parser(List<Token> tokens)
            {
                this.tokens = tokens;
            }

            private Token Peek { get { return tokens[position]; } }

            private bool IsWord(string word)
            {
                return Peek.Kind == TokenKind.Name && Peek.Text.Equals(word, StringComparison.OrdinalIgnoreCase);
            }

            public void ExpectEnd()
            {
                if (Peek.Kind != TokenKind.End)
                {
                    throw new ODataException("Unexpected '" + Peek.Text + "' in $filter.");
                }
            }

            private void Expect(TokenKind kind)
            {
                if (Peek.Kind != kind)
                {
                    throw new ODataException("Expected " + kind + " but found '" + Peek.Text + "' in $filter.");
                }
                position++;
            }

            public Func<JsonObject, object> ParseOr()
            {
                Func<JsonObject, object> left = ParseAnd();
                while (IsWord("or"))
                {
                    position++;
                    Func<JsonObject, object> l = left, right = ParseAnd();
                    left = row => (l(row) is bool a && a) || (right(row) is bool b && b);
                }
                return left;
            }

            private Func<JsonObject, object> ParseAnd()
            {
                Func<JsonObject, object> left = ParseNot();
                while (IsWord("and"))
                {
                    position++;
                    Func<JsonObject, object> l = left, right = ParseNot();
                    left = row => (l(row) is bool a && a) && (right(row) is bool b && b);
                }
                return left;
            }

            private Func<JsonObject, object> ParseNot()
            {
                if (IsWord("not"))
                {
                    position++;
                    Func<JsonObject, object> operand = ParseNot();
                    return row => operand(row) is bool b ? (object)!b : null;
                }
                return ParseComparison();
            }

            private Func<JsonObject, object> ParseComparison()
            {
                Func<JsonObject, object> left = ParsePrimary();
                if (Peek.Kind != TokenKind.Name)
                {
                    return left;
                }
                string op = Peek.Text.ToLowerInvariant();
                // Only the six comparison operators are read here. OData's arithmetic operators
                // (add, sub, mul, div, mod), which the service accepts, end the comparison
                // instead. For example, in price add 1 gt 5 the parse stops at add, and ExpectEnd
                // then throws "Unexpected 'add'".
                if (op != "eq" && op != "ne" && op != "gt" && op != "ge" && op != "lt" && op != "le")
                {
                    return left;
                }
                position++;
                Func<JsonObject, object> right = ParsePrimary();
                return row =>
                {
                    object a = left(row), b = right(row);
                    if (op == "eq" || op == "ne")
                    {
                        bool equal = (a == null && b == null) || Compare(a, b) == 0;
                        return op == "eq" ? equal : !equal;
                    }
                    int? c = Compare(a, b);
                    if (c == null)
                    {
                        return false;
                    }
                    switch (op)
                    {
                        case "gt": return c > 0;
                        case "ge": return c >= 0;
                        case "lt": return c < 0;
                        default: return c <= 0;
                    }
                };
            }

            private Func<JsonObject, object> ParsePrimary()
            {
                Token token = Peek;
                position++;
                switch (token.Kind)
                {
                    case TokenKind.Open:
                        Func<JsonObject, object> inner = ParseOr();
                        Expect(TokenKind.Close);
                        return inner;
                    case TokenKind.String:
                        string text = token.Text;
                        return row => text;
                    case TokenKind.Number:
                        double number = double.Parse(token.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
                        return row => number;
                    case TokenKind.Typed:
                        return Typed(token);
                    case TokenKind.Name:
                        string name = token.Text;
                        string lower = name.ToLowerInvariant();
                        if (lower == "true" || lower == "false")
                        {
                            bool value = lower == "true";
                            return row => value;
                        }
                        if (lower == "null")
                        {
                            return row => null;
                        }
                        if (Peek.Kind == TokenKind.Open)
                        {
                            return Function(lower);
                        }
                        return row => Member(row, name);
                    default:
                        throw new ODataException("Unexpected '" + token.Text + "' in $filter.");
                }
            }

            private static Func<JsonObject, object> Typed(Token token)
            {
                switch (token.Type)
                {
                    case "datetime":
                    case "datetimeoffset":
                        DateTimeOffset date;
                        if (!DateTimeOffset.TryParse(token.Text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
                        {
                            throw new ODataException("Invalid date in $filter: " + token.Text);
                        }
                        return row => date;
                    case "guid":
                        string guid = token.Text;
                        return row => guid;
                    default:
                        throw new ODataException("Unsupported literal " + token.Type + "'" + token.Text + "' in $filter.");
                }
            }

            private Func<JsonObject, object> Function(string name)
            {
                Expect(TokenKind.Open);
                List<Func<JsonObject, object>> args = new List<Func<JsonObject, object>>();
                if (Peek.Kind != TokenKind.Close)
                {
                    args.Add(ParseOr());
                    while (Peek.Kind == TokenKind.Comma)
                    {
                        position++;
                        args.Add(ParseOr());
                    }
                }
                Expect(TokenKind.Close);
                Func<JsonObject, int, string> s = (row, index) => args[index](row) == null ? null : Convert.ToString(args[index](row), CultureInfo.InvariantCulture);
                int count = args.Count;
                switch (name)
                {
                    case "substringof":
                        Need(name, count, 2);
                        return row => s(row, 0) != null && s(row, 1) != null && s(row, 1).IndexOf(s(row, 0), StringComparison.OrdinalIgnoreCase) >= 0;
                    case "startswith":
                        Need(name, count, 2);
                        return row => s(row, 0) != null && s(row, 1) != null && s(row, 0).StartsWith(s(row, 1), StringComparison.OrdinalIgnoreCase);
                    case "endswith":
                        Need(name, count, 2);
                        return row => s(row, 0) != null && s(row, 1) != null && s(row, 0).EndsWith(s(row, 1), StringComparison.OrdinalIgnoreCase);
                    case "tolower":
                        Need(name, count, 1);
                        return row => s(row, 0)?.ToLowerInvariant();
                    case "toupper":
                        Need(name, count, 1);
                        return row => s(row, 0)?.ToUpperInvariant();
                    case "trim":
                        Need(name, count, 1);
                        return row => s(row, 0)?.Trim();
                    case "length":
                        Need(name, count, 1);
                        return row => s(row, 0) == null ? null : (object)(double)s(row, 0).Length;
                    default:
                        // Any other OData function throws here, unlike the service, which also
                        // takes functions such as substring, indexof, concat, year or round.
                        throw new ODataException("Unsupported function " + name + " in $filter.");
                }
            }

            private static void Need(string name, int count, int wanted)
            {
                if (count != wanted)
                {
                    throw new ODataException(name + " takes " + wanted + " arguments.");
                }
            }
        }
    }
}
