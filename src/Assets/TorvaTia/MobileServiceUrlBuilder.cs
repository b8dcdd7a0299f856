/*
 * Builds the relative strings for mobile service requests: a route prefix is joined to a name with
 * exactly one slash between them, a path is joined to an optional query, and a query is built from
 * name-value pairs. Each name and value in the query is percent-escaped with Uri.EscapeDataString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TorvaTia
{
    /// <summary>
    /// Builds the relative addresses of the mobile service's tables and custom APIs, and their query strings.
    /// </summary>
    public static class MobileServiceUrlBuilder
    {
        /// <summary>
        /// These are the route prefixes: GetApiUriFragment("promo") gives "api/promo" and
        /// GetUriFragment("Maps") gives "tables/Maps".
        /// </summary>
        private const string ApiRoute = "api";
        private const string TablesRoute = "tables";
        private const char Slash = '/';

        public static string CombinePathAndQuery(string path, string query)
        {
            // A null or empty query leaves the path unchanged. Leading "?" characters are trimmed,
            // so "tables/Maps" and "?$top=5" give "tables/Maps?$top=5".
            if (!string.IsNullOrEmpty(query))
            {
                path = string.Format(CultureInfo.InvariantCulture, "{0}?{1}", path, query.TrimStart('?'));
            }
            return path;
        }

        public static string CombinePaths(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }
            if (string.IsNullOrEmpty(path2))
            {
                return path1;
            }
            // All trailing slashes of the first part and all leading slashes of the second are
            // dropped, so "tables//" and "/Maps" give "tables/Maps". When one part is null or
            // empty, the other is returned unchanged.
            return path1.TrimEnd(Slash) + Slash + path2.TrimStart(Slash);
        }

        public static string GetApiUriFragment(string api)
        {
            return CombinePaths(ApiRoute, api);
        }

        /// <summary>
        /// The query string of the parameters, names and values escaped; null when there are none.
        /// </summary>
        public static string GetQueryString(Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return null;
            }

            var query = new StringBuilder();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                if (query.Length > 0)
                {
                    query.Append('&');
                }
                query.Append(Uri.EscapeDataString(parameter.Key));
                query.Append('=');
                // A null value becomes "name=". Pairs follow the dictionary's enumeration order,
                // so {"a b": "x&y"} gives "a%20b=x%26y".
                query.Append(Uri.EscapeDataString(parameter.Value ?? string.Empty));
            }
            return query.ToString();
        }

        public static string GetUriFragment(string tableName)
        {
            return CombinePaths(TablesRoute, tableName);
        }
    }
}
