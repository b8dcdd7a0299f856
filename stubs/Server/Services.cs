// Stand-in for the game's online services on 127.0.0.1, in one HTTP server, written from the game's client code:
// - Azure Mobile Services: tables/<name> (GET with OData query / GET by id / POST / PATCH / DELETE), the custom APIs
//   api/v1_redeem and api/gameduration_v01, login/google; X-ZUMO-APPLICATION checked on every request, X-ZUMO-AUTH
//   tokens issued at login and required by tables and APIs (401 otherwise, as the service answers).
// - The blobBlobs table script (SAS URLs, blob lists, blob deletes) and Azure blob storage at blob/<container>/<name>.
// - Google sign-in for the device bridge: signin/google and signin/google/userinfo for the account named in Settings.
// State is kept in memory. In-process use: new Services(settings).Start(), ServiceUrl, AddPromoCode(), ExpectPurchase(), Stop().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ServerStandIn
{
    /// <summary>
    /// Serves imitations of the Mobile Services tables and custom APIs, blob storage and Google
    /// sign-in from one in-memory loopback HTTP server. Route dispatches on the first path segment.
    /// The login, tables and api routes need the application key. Tables and api also need an
    /// X-ZUMO-AUTH token, which ServiceLogIn issues for an access token from GoogleSignIn, so
    /// clients must call those first. Blob paths skip both headers and are checked against the
    /// signature SasUrl put in the URL. The token maps, promo codes, purchase allowance and blobs
    /// share one lock, and rows live in TableStore.
    /// </summary>
    public class Services
    {
        private const string ApplicationKeyHeader = "X-ZUMO-APPLICATION";
        private const string AuthenticationHeader = "X-ZUMO-AUTH";
        private const string UsersTable = "users";
        private const string SubscriptionsTable = "usersubscriptions";
        private const string GameDurationsTable = "gamedurations";

        private readonly Settings settings;
        private readonly TableStore tables;
        private readonly object sync = new object();
        private readonly Dictionary<string, string> googleAccessTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> zumoTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, int> promoCodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int expectedPurchases;
        private readonly Dictionary<string, Blob> blobs = new Dictionary<string, Blob>();
        private readonly byte[] blobSigningKey = RandomNumberGenerator.GetBytes(32);
        private WebApplication app;

        private class Blob
        {
            public byte[] Content;
            public string ContentType;
        }

        private static readonly JsonSerializerOptions JsonText = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private class Answer
        {
            public int Status;
            public byte[] Body;
            public string ContentType;

            public static Answer Json(int status, JsonNode body)
            {
                return new Answer { Status = status, Body = Encoding.UTF8.GetBytes(body == null ? "null" : body.ToJsonString(JsonText)), ContentType = "application/json; charset=utf-8" };
            }

            // Azure Mobile Services' error shape.
            public static Answer Error(int status, string message)
            {
                return Json(status, new JsonObject { ["code"] = status, ["error"] = "Error: " + message });
            }
        }

        public Services(Settings settings)
        {
            this.settings = settings;
            tables = new TableStore(settings);
        }

        public Settings Settings { get { return settings; } }

        public int Port { get; private set; }

        public string ServiceUrl { get { return "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/"; } }

        public void Start()
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0] });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(options =>
            {
                options.Listen(IPAddress.Loopback, settings.ServicePort);
                options.Limits.MaxRequestBodySize = 512L * 1024 * 1024;
            });
            app = builder.Build();
            app.Run(Handle);
            app.StartAsync().GetAwaiter().GetResult();
            string address = app.Services.GetService(typeof(IServer)) is IServer server
                ? server.Features.Get<IServerAddressesFeature>().Addresses.First()
                : null;
            Port = new Uri(address).Port;
        }

        public void Stop()
        {
            if (app != null)
            {
                app.StopAsync().GetAwaiter().GetResult();
                ((IDisposable)app).Dispose();
                app = null;
            }
        }

        // A promo code that api/v1_redeem accepts once, adding that many subscriptions. None exist otherwise.
        public void AddPromoCode(string code, int subscriptions)
        {
            lock (sync)
            {
                promoCodes[code] = subscriptions;
            }
        }

        // One insert into usersubscriptions (the game recording a store purchase) that is let through. None are otherwise.
        public void ExpectPurchase()
        {
            lock (sync)
            {
                expectedPurchases++;
            }
        }

        // The rows of a table as JSON texts (for tests).
        public List<string> TableRows(string table)
        {
            int total;
            return tables.Query(table, row => true, null, 0, null, null, out total).Select(row => row.ToJsonString()).ToList();
        }

        private async Task Handle(HttpContext context)
        {
            Answer answer;
            try
            {
                byte[] body;
                using (MemoryStream buffer = new MemoryStream())
                {
                    await context.Request.Body.CopyToAsync(buffer);
                    body = buffer.ToArray();
                }
                answer = Route(context.Request, body);
            }
            catch (ODataException ex)
            {
                answer = Answer.Error(400, ex.Message);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Server stand-in: " + ex);
                answer = Answer.Error(500, ex.Message);
            }
            context.Response.StatusCode = answer.Status;
            if (answer.Body != null)
            {
                context.Response.ContentType = answer.ContentType;
                context.Response.ContentLength = answer.Body.Length;
                await context.Response.Body.WriteAsync(answer.Body, 0, answer.Body.Length);
            }
        }

        private Answer Route(HttpRequest request, byte[] body)
        {
            string[] segments = (request.Path.Value ?? "/").Trim('/').Split('/');
            string first = segments[0].ToLowerInvariant();
            string method = request.Method.ToUpperInvariant();
            if (first == "signin" && segments.Length >= 2 && segments[1].Equals("google", StringComparison.OrdinalIgnoreCase))
            {
                if (segments.Length == 2 && method == "POST")
                {
                    return GoogleSignIn();
                }
                if (segments.Length == 3 && segments[2].Equals("userinfo", StringComparison.OrdinalIgnoreCase) && method == "GET")
                {
                    return GoogleUserInfo(request);
                }
                return Answer.Error(404, "Not Found");
            }
            if (first == "blob" && segments.Length >= 3)
            {
                return BlobRequest(request, method, segments[1], string.Join("/", segments.Skip(2)), body);
            }
            if (first != "login" && first != "tables" && first != "api")
            {
                return Answer.Error(404, "Not Found");
            }
            if ((request.Headers[ApplicationKeyHeader].FirstOrDefault() ?? string.Empty) != (settings.ApplicationKey ?? string.Empty))
            {
                return Answer.Error(401, "Unauthorized");
            }
            if (first == "login")
            {
                if (segments.Length == 2 && segments[1].Equals("google", StringComparison.OrdinalIgnoreCase) && method == "POST")
                {
                    return ServiceLogIn(body);
                }
                return Answer.Error(404, "Not Found");
            }
            string userId = UserOf(request);
            if (userId == null)
            {
                return Answer.Error(401, "Unauthorized");
            }
            if (first == "tables" && (segments.Length == 2 || segments.Length == 3) && segments[1].Length > 0)
            {
                string table = segments[1];
                string id = segments.Length == 3 ? segments[2] : null;
                if (table.Equals("blobblobs", StringComparison.OrdinalIgnoreCase))
                {
                    return BlobBlobs(request, method, id, body, userId);
                }
                return TableRequest(request, method, table, id, body);
            }
            if (first == "api" && segments.Length == 2)
            {
                string api = segments[1].ToLowerInvariant();
                if (api == "v1_redeem" && method == "POST")
                {
                    return Redeem(request, userId);
                }
                if (api == "gameduration_v01" && method == "POST")
                {
                    return GameDuration(body, userId);
                }
            }
            return Answer.Error(404, "Not Found");
        }

        // ---- Google sign-in (the device's account) and the service's login/google ----

        private string GoogleId(string account)
        {
            // Derives a stable 21-digit id from a hash of the account name, so the same account
            // always gets the same id; Google assigns these ids rather than computing them.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(account));
            StringBuilder id = new StringBuilder("1");
            for (int i = 0; id.Length < 21; i++)
            {
                id.Append((hash[i] % 10).ToString(CultureInfo.InvariantCulture));
            }
            return id.ToString();
        }

        private static string NewToken(string prefix)
        {
            return prefix + Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        private Answer GoogleSignIn()
        {
            string account = settings.Account;
            if (string.IsNullOrEmpty(account))
            {
                // Issues a token for Settings.Account with no credential check or consent step,
                // where Google's OAuth flow makes the user authenticate first.
                return Answer.Json(403, new JsonObject { ["error"] = "No Google account is signed in on this device." });
            }
            string token = NewToken("ya29.");
            lock (sync)
            {
                googleAccessTokens[token] = account;
            }
            // expires_in says 3600, but nothing removes the token from googleAccessTokens, so it
            // keeps working until the server stops, unlike a real Google access token.
            return Answer.Json(200, new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
        }

        private string AccountOfAccessToken(string token)
        {
            lock (sync)
            {
                string account;
                return token != null && googleAccessTokens.TryGetValue(token, out account) ? account : null;
            }
        }

        private Answer GoogleUserInfo(HttpRequest request)
        {
            string authorization = request.Headers["Authorization"].FirstOrDefault() ?? string.Empty;
            string token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
            string account = AccountOfAccessToken(token);
            if (account == null)
            {
                return Answer.Json(401, new JsonObject { ["error"] = "invalid_token" });
            }
            string id = GoogleId(account);
            return Answer.Json(200, new JsonObject
            {
                ["id"] = id,
                ["name"] = account,
                ["link"] = settings.AccountLink ?? "https://plus.google.com/" + id
            });
        }

        private Answer ServiceLogIn(byte[] body)
        {
            JsonObject request = ParseObject(body);
            string token = null;
            if (request != null && request["access_token"] is JsonValue value && value.TryGetValue(out string text))
            {
                token = text;
            }
            string account = AccountOfAccessToken(token);
            if (account == null)
            {
                return Answer.Error(401, "The Google access token is not valid.");
            }
            string userId = "Google:" + GoogleId(account);
            // An opaque random string kept in memory that never expires, where the real service
            // hands out a signed JSON Web Token with a lifetime.
            string zumoToken = NewToken(string.Empty);
            lock (sync)
            {
                zumoTokens[zumoToken] = userId;
            }
            return Answer.Json(200, new JsonObject
            {
                ["user"] = new JsonObject { ["userId"] = userId },
                ["authenticationToken"] = zumoToken
            });
        }

        private string UserOf(HttpRequest request)
        {
            string token = request.Headers[AuthenticationHeader].FirstOrDefault();
            lock (sync)
            {
                string userId;
                return token != null && zumoTokens.TryGetValue(token, out userId) ? userId : null;
            }
        }

        // ---- Tables ----

        private static JsonObject ParseObject(byte[] body)
        {
            if (body == null || body.Length == 0)
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(body) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private Answer TableRequest(HttpRequest request, string method, string table, string id, byte[] body)
        {
            switch (method)
            {
                case "GET":
                    if (id != null)
                    {
                        JsonObject row = tables.Find(table, id);
                        return row == null ? Answer.Error(404, "An item with id '" + id + "' does not exist.") : Answer.Json(200, row);
                    }
                    return Read(request, table);
                case "POST":
                    {
                        JsonObject item = ParseObject(body);
                        if (item == null || id != null)
                        {
                            return Answer.Error(400, "The request body must be a JSON object.");
                        }
                        if (string.Equals(table, SubscriptionsTable, StringComparison.OrdinalIgnoreCase))
                        {
                            lock (sync)
                            {
                                if (expectedPurchases == 0)
                                {
                                    return Answer.Error(403, "No store purchase is waiting to be recorded.");
                                }
                                expectedPurchases--;
                            }
                        }
                        JsonObject inserted = tables.Insert(table, item);
                        return inserted == null ? Answer.Error(409, "An item with the same id already exists.") : Answer.Json(201, inserted);
                    }
                case "PATCH":
                    {
                        JsonObject changes = ParseObject(body);
                        if (changes == null || id == null)
                        {
                            return Answer.Error(400, "The request must name an item and carry a JSON object.");
                        }
                        JsonObject updated = tables.Update(table, id, changes);
                        return updated == null ? Answer.Error(404, "An item with id '" + id + "' does not exist.") : Answer.Json(200, updated);
                    }
                case "DELETE":
                    if (id == null)
                    {
                        return Answer.Error(400, "The request must name an item.");
                    }
                    return tables.Delete(table, id) ? Answer.Json(200, new JsonObject()) : Answer.Error(404, "An item with id '" + id + "' does not exist.");
                default:
                    return Answer.Error(405, "Method Not Allowed");
            }
        }

        private Answer Read(HttpRequest request, string table)
        {
            Func<JsonObject, bool> filter = ODataQuery.ParseFilter(request.Query["$filter"].FirstOrDefault());
            // Other (non-$) query parameters are equality conditions on the columns they name, e.g. ?id=... or ?name=...
            List<KeyValuePair<string, string>> equalities = request.Query
                .Where(p => !p.Key.StartsWith("$", StringComparison.Ordinal))
                .Select(p => new KeyValuePair<string, string>(p.Key, p.Value.FirstOrDefault()))
                .ToList();
            Func<JsonObject, bool> matches = row => filter(row) && equalities.All(e => ODataQuery.Compare(ODataQuery.Member(row, e.Key), e.Value) == 0);
            int skip = IntParameter(request, "$skip") ?? 0;
            int? top = IntParameter(request, "$top");
            int total;
            List<JsonObject> rows = tables.Query(table, matches, request.Query["$orderby"].FirstOrDefault(), skip, top, request.Query["$select"].FirstOrDefault(), out total);
            JsonArray results = new JsonArray(rows.Cast<JsonNode>().ToArray());
            if (string.Equals(request.Query["$inlinecount"].FirstOrDefault(), "allpages", StringComparison.OrdinalIgnoreCase))
            {
                return Answer.Json(200, new JsonObject { ["results"] = results, ["count"] = total });
            }
            return Answer.Json(200, results);
        }

        private static int? IntParameter(HttpRequest request, string name)
        {
            string text = request.Query[name].FirstOrDefault();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new ODataException("Invalid " + name + ": " + text);
            }
            return value;
        }

        // ---- The blobBlobs table script and blob storage ----

        private string BlobKey(string container, string name)
        {
            return container + "/" + name;
        }

        private string Signature(string permissions, string expiry, string container, string name)
        {
            using (HMACSHA256 hmac = new HMACSHA256(blobSigningKey))
            {
                // Signs only the permissions, expiry and resource with a random key made per
                // instance, so URLs from one instance fail on another or after a restart; Azure
                // Storage signs more fields with the account key.
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(permissions + "\n" + expiry + "\n/" + container + "/" + name)));
            }
        }

        private string SasUrl(string container, string name)
        {
            string expiry = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            const string permissions = "rw";
            string path = string.Join("/", name.Split('/').Select(Uri.EscapeDataString));
            return ServiceUrl + "blob/" + Uri.EscapeDataString(container) + "/" + path
                + "?sv=2014-02-14&sr=b&sp=" + permissions + "&se=" + Uri.EscapeDataString(expiry)
                + "&sig=" + Uri.EscapeDataString(Signature(permissions, expiry, container, name));
        }

        private Answer BlobBlobs(HttpRequest request, string method, string id, byte[] body, string userId)
        {
            JsonObject item = ParseObject(body);
            Func<string, string> parameter = key =>
            {
                string value = request.Query[key].FirstOrDefault();
                if (string.IsNullOrEmpty(value) && item != null && item[key] is JsonValue v && v.TryGetValue(out string s))
                {
                    value = s;
                }
                return value;
            };
            switch (method)
            {
                case "POST":
                    {
                        string blobName = parameter("blobName"), containerName = parameter("containerName");
                        if (string.IsNullOrEmpty(blobName) || string.IsNullOrEmpty(containerName))
                        {
                            return Answer.Error(400, "blobName and containerName are needed.");
                        }
                        return Answer.Json(201, new JsonObject
                        {
                            ["blobName"] = blobName,
                            ["containerName"] = containerName,
                            ["sasUrl"] = SasUrl(containerName, blobName)
                        });
                    }
                case "GET":
                    {
                        string container = parameter("container");
                        string directory = parameter("directory") ?? string.Empty;
                        if (string.IsNullOrEmpty(container))
                        {
                            return Answer.Error(400, "container is needed.");
                        }
                        string prefix = container + "/" + (directory.Length > 0 ? directory + "/" : string.Empty);
                        List<string> names;
                        lock (sync)
                        {
                            names = blobs.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).Select(k => k.Substring(container.Length + 1)).OrderBy(k => k, StringComparer.Ordinal).ToList();
                        }
                        JsonArray list = new JsonArray();
                        foreach (string name in names)
                        {
                            list.Add(new JsonObject { ["name"] = name, ["url"] = SasUrl(container, name) });
                        }
                        return Answer.Json(200, list);
                    }
                case "DELETE":
                    {
                        string blobName = parameter("blobName"), containerName = parameter("containerName");
                        if (string.IsNullOrEmpty(blobName) || string.IsNullOrEmpty(containerName))
                        {
                            return Answer.Error(400, "blobName and containerName are needed.");
                        }
                        List<string> names = new List<string> { blobName };
                        // The client names the blob by the signed-in service user ("Google:.../<asset>") while it
                        // stores blobs under its app user id: the script deletes that user's app-user blob too.
                        int slash = blobName.IndexOf('/');
                        if (slash > 0 && blobName.Substring(0, slash) == userId)
                        {
                            int total;
                            foreach (JsonObject user in tables.Query(UsersTable, row => ODataQuery.Compare(ODataQuery.Member(row, "userid"), userId) == 0, null, 0, null, null, out total))
                            {
                                string appUserId = ODataQuery.Member(user, "appuserid") as string;
                                if (!string.IsNullOrEmpty(appUserId))
                                {
                                    names.Add(appUserId + blobName.Substring(slash));
                                }
                            }
                        }
                        lock (sync)
                        {
                            foreach (string name in names)
                            {
                                blobs.Remove(BlobKey(containerName, name));
                            }
                        }
                        return Answer.Json(200, new JsonObject());
                    }
                default:
                    return Answer.Error(405, "Method Not Allowed");
            }
        }

        private Answer BlobRequest(HttpRequest request, string method, string container, string name, byte[] body)
        {
            string permissions = request.Query["sp"].FirstOrDefault() ?? string.Empty;
            string expiry = request.Query["se"].FirstOrDefault() ?? string.Empty;
            string signature = request.Query["sig"].FirstOrDefault() ?? string.Empty;
            DateTime expiresAt;
            bool valid = signature == Signature(permissions, expiry, container, name)
                && DateTime.TryParse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out expiresAt)
                && expiresAt > DateTime.UtcNow;
            if (!valid)
            {
                return Answer.Error(403, "Server failed to authenticate the request. Make sure the value of Authorization header is formed correctly including the signature.");
            }
            string key = BlobKey(container, name);
            switch (method)
            {
                case "PUT":
                    if (permissions.IndexOf('w') < 0)
                    {
                        return Answer.Error(403, "This request is not authorized to perform this operation.");
                    }
                    lock (sync)
                    {
                        // Any PUT stores the whole body as the blob, without the x-ms-blob-type
                        // header that Azure's Put Blob requires.
                        blobs[key] = new Blob { Content = body, ContentType = request.ContentType ?? "application/octet-stream" };
                    }
                    return new Answer { Status = 201, Body = new byte[0], ContentType = "text/plain" };
                case "GET":
                    {
                        if (permissions.IndexOf('r') < 0)
                        {
                            return Answer.Error(403, "This request is not authorized to perform this operation.");
                        }
                        Blob blob;
                        lock (sync)
                        {
                            blobs.TryGetValue(key, out blob);
                        }
                        if (blob == null)
                        {
                            return Answer.Error(404, "The specified blob does not exist.");
                        }
                        return new Answer { Status = 200, Body = blob.Content, ContentType = blob.ContentType };
                    }
                case "DELETE":
                    {
                        // Accepts 'w' as well as 'd' for deletes, whereas Azure Storage needs the
                        // 'd' permission to delete a blob.
                        if (permissions.IndexOf('w') < 0 && permissions.IndexOf('d') < 0)
                        {
                            return Answer.Error(403, "This request is not authorized to perform this operation.");
                        }
                        bool removed;
                        lock (sync)
                        {
                            removed = blobs.Remove(key);
                        }
                        return removed ? new Answer { Status = 202, Body = new byte[0], ContentType = "text/plain" } : Answer.Error(404, "The specified blob does not exist.");
                    }
                default:
                    return Answer.Error(405, "Method Not Allowed");
            }
        }

        // ---- Custom APIs ----

        private string AppUserOf(string userId)
        {
            int total;
            foreach (JsonObject user in tables.Query(UsersTable, row => ODataQuery.Compare(ODataQuery.Member(row, "userid"), userId) == 0, null, 0, null, null, out total))
            {
                string appUserId = ODataQuery.Member(user, "appuserid") as string;
                if (!string.IsNullOrEmpty(appUserId))
                {
                    return appUserId;
                }
            }
            return null;
        }

        private Answer Redeem(HttpRequest request, string userId)
        {
            string code = request.Query["promo_code"].FirstOrDefault();
            if (string.IsNullOrWhiteSpace(code))
            {
                return Answer.Error(400, "A promo code is needed.");
            }
            string appUserId = AppUserOf(userId);
            if (appUserId == null)
            {
                return Answer.Error(400, "The signed-in user has no app user.");
            }
            int subscriptions;
            lock (sync)
            {
                string known = promoCodes.Keys.FirstOrDefault(k => k.Equals(code.Trim(), StringComparison.OrdinalIgnoreCase));
                if (known == null)
                {
                    return Answer.Error(400, "The promo code is not valid or has been used.");
                }
                subscriptions = promoCodes[known];
                promoCodes.Remove(known);
                code = known;
            }
            for (int i = 0; i < subscriptions; i++)
            {
                tables.Insert(SubscriptionsTable, new JsonObject
                {
                    ["appuserid"] = appUserId,
                    ["subscriptionid"] = Guid.NewGuid().ToString(),
                    ["isguest"] = false,
                    ["iscontinuous"] = false,
                    ["shouldautorenew"] = false,
                    ["source"] = "promo:" + code.Trim()
                });
            }
            return Answer.Json(200, new JsonObject { ["subscriptions"] = subscriptions });
        }

        private Answer GameDuration(byte[] body, string userId)
        {
            JsonObject item = ParseObject(body);
            if (item == null || !(item["gameid"] is JsonValue gameId) || !(item["minutes"] is JsonValue minutes)
                || gameId.GetValueKind() != JsonValueKind.String || minutes.GetValueKind() != JsonValueKind.Number)
            {
                return Answer.Error(400, "gameid and minutes are needed.");
            }
            tables.Insert(GameDurationsTable, new JsonObject
            {
                ["gameid"] = gameId.GetValue<string>(),
                ["minutes"] = minutes.DeepClone(),
                ["userid"] = userId,
                ["recordedat"] = DateTime.UtcNow.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'", CultureInfo.InvariantCulture)
            });
            return Answer.Json(200, new JsonObject());
        }
    }
}
