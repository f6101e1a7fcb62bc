// Stand-in for the online sync service the program's sync client (SyncApiClient over HttpTransport)
// calls, which cannot be had: a small working replacement on 127.0.0.1 for tests and local runs.
// It answers the sign-in token requests (/Authenticate, /Authentication), the user's details,
// licences, labels, snippets, sidebar items, highlights, the change sets to download and any other
// POST (crash reports), storing what clients send and serving it back, and the program's update
// appcast (/appcast.xml, for UpdateSourceService). The program's requests reach
// it through the sync server-address setting (HttpTransport). Several field and header names of the
// client are hidden strings, so the server is lenient: it checks no header or signature, takes the
// first pair of a full-object body as the change time and the first pair of a field edit as the id,
// and reads an id or a change-set number from the first query value. It also serves the add-in
// gallery: the list of published add-ins (/s.distr/{version}) and their zip packages.
//
//   SyncServer.exe [port] [add-in.dll ...]     (default 8770, the program's default server address;
//                                               each add-in is published under its file name)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SyncServer
{
    public sealed class Server : IDisposable
    {
        // Numbers the program gives these names: ApiErrorEnum for errors; ItemKind (obj_type) and
        // QueueOperation (action) for change sets.
        public const int NotAuthenticated = 1, ObjectNotFound = 3;
        public const int KindSnippet = 0, KindSidebarItem = 1, KindLabel = 2, KindHighlight = 3, KindLicense = 4;
        public const int ActionAdd = 0, ActionFieldEdit = 1, ActionDelete = 2;

        // Route -> kind of object and whether it is the list route (GET all, POST full object) or the
        // single-object route (GET one, POST field edit, DELETE).
        private static readonly Dictionary<string, Tuple<int, bool>> Routes = new Dictionary<string, Tuple<int, bool>>
        {
            { "/s.register", Tuple.Create(KindLabel, true) }, { "/s.exists", Tuple.Create(KindLabel, false) },
            { "/s.login", Tuple.Create(KindLicense, true) }, { "/s.u/s.email", Tuple.Create(KindLicense, false) },
            { "/s.u/s.pass", Tuple.Create(KindSnippet, true) }, { "/s.version", Tuple.Create(KindSnippet, false) },
            { "/s.distr", Tuple.Create(KindSidebarItem, true) }, { "/s.color", Tuple.Create(KindSidebarItem, false) },
            { "/s.remote", Tuple.Create(KindHighlight, true) }, { "/s.reminder", Tuple.Create(KindHighlight, false) }
        };

        private static readonly string[] ArrayFields = { "groups", "labels" };
        private static readonly string[] BoolFields = { "expand_exec_output", "is_locked", "is_starred", "copy_with_license", "is_default", "is_hidden", "is_premium" };
        private static readonly string[] NumberFields = { "index", "item_type", "date_added", "date_modified", "date_last_used", "date_removed", "user_id" };

        private readonly object sync = new object();
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<int, Dictionary<string, Dictionary<string, List<string>>>> objects = new Dictionary<int, Dictionary<string, Dictionary<string, List<string>>>>();
        private readonly List<KeyValuePair<int, string>> changeSets = new List<KeyValuePair<int, string>>();
        private readonly List<string> gallery = new List<string>();
        private readonly Dictionary<string, byte[]> packages = new Dictionary<string, byte[]>();

        /// <summary>Starts the server; port 0 picks a free one.</summary>
        public Server(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Address = new Uri(string.Format("http://127.0.0.1:{0}/", port));
            User = new Dictionary<string, string>
            {
                { "user_id", "1" }, { "username", "local" }, { "first_name", "Local" }, { "last_name", "User" },
                { "is_premium", "false" }, { "email", "user@localhost" }, { "avatar_url", "" }
            };
            Reports = new List<string>();
            Appcast = AppcastOf(null);
            listener.Prefixes.Add(Address.ToString());
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public Uri Address { get; private set; }

        /// <summary>Set when an access token is issued; the data routes answer NotAuthenticated without it.</summary>
        public bool SignedIn { get; set; }

        /// <summary>The access token issued last.</summary>
        public string AccessToken { get; private set; }

        /// <summary>The signed-in user's details (wire names of the user info reply).</summary>
        public Dictionary<string, string> User { get; private set; }

        /// <summary>Bodies of POSTs to other addresses (crash reports).</summary>
        public List<string> Reports { get; private set; }

        /// <summary>The update feed served at /appcast.xml; by default it lists no version.</summary>
        public string Appcast { get; set; }

        /// <summary>A Sparkle appcast listing the version with its download address, or no version for null.</summary>
        public string AppcastOf(Version version)
        {
            string item = version == null ? string.Empty : string.Format(
                "<item><title>Snippets {0}</title><enclosure url=\"{1}Snippets-{0}.msi\" sparkle:version=\"{0}\" length=\"0\" type=\"application/octet-stream\" /></item>",
                version, Address);
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\" xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\">"
                + "<channel><title>Snippets</title>" + item + "</channel></rss>";
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 8770))
            {
                foreach (string file in args.Skip(1))
                {
                    string id = Path.GetFileNameWithoutExtension(file);
                    server.PublishAddIn(id, System.Reflection.AssemblyName.GetAssemblyName(file).Version.ToString(), id, Zip(file));
                }

                Console.WriteLine("Sync server on {0}", server.Address);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>Stores an object (wire name -> value pairs) as if a client had uploaded it.</summary>
        public void Put(int kind, IEnumerable<KeyValuePair<string, string>> fields)
        {
            lock (sync)
            {
                var values = Group(fields);
                string key = values["key"].First();
                Store(kind)[key] = values;
                AddChangeSet(kind, key, ActionAdd, values);
            }
        }

        /// <summary>
        /// Lists an add-in in the gallery; its package (a zip, the add-in its first entry) is served at
        /// /addins/{id}.zip on this server.
        /// </summary>
        public void PublishAddIn(string id, string version, string displayName, byte[] package)
        {
            lock (sync)
            {
                string path = "/addins/" + Uri.EscapeDataString(id) + ".zip";
                packages[path] = package;
                gallery.Add(string.Format(
                    "{{\"DownloadURL\":{0},\"Identifier\":{1},\"Version\":{2},\"VersionNumber\":{3},\"DisplayName\":{4},\"IconImageURL\":\"\"}}",
                    Quote(new Uri(Address, path).ToString()), Quote(id), Quote(version), gallery.Count + 1, Quote(displayName)));
            }
        }

        /// <summary>
        /// A zip package holding just the file.
        /// </summary>
        public static byte[] Zip(string file)
        {
            using (var data = new MemoryStream())
            {
                using (var archive = new ZipArchive(data, ZipArchiveMode.Create))
                using (var entry = archive.CreateEntry(Path.GetFileName(file)).Open())
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    entry.Write(bytes, 0, bytes.Length);
                }

                return data.ToArray();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            int status = 200;
            string contentType = "application/json";
            byte[] bytes;
            lock (sync)
            {
                if (!packages.TryGetValue(context.Request.Url.AbsolutePath, out bytes))
                {
                    bytes = Encoding.UTF8.GetBytes(Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath, Pairs(context.Request.Url.Query.TrimStart('?')), body, out status, ref contentType));
                    contentType += "; charset=utf-8";
                }
                else
                {
                    contentType = "application/zip";
                }
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Answer(string method, string path, List<KeyValuePair<string, string>> query, string body, out int status, ref string contentType)
        {
            status = 200;
            var form = Pairs(body);
            if (method == "POST" && (path == "/Authenticate" || path == "/Authentication"))
            {
                // Step 1 hands out a request token, step 2 (after the user's verifier) the access token.
                contentType = "text/plain";
                string token = NewToken();
                if (path == "/Authentication")
                {
                    AccessToken = token;
                    SignedIn = true;
                }

                return string.Format("oauth_token={0}&oauth_token_secret={1}", token, NewToken());
            }

            if (method == "GET" && path == "/appcast.xml")
            {
                contentType = "application/rss+xml";
                return Appcast;
            }

            if (method == "GET" && path.StartsWith("/s.distr/"))
            {
                return "[" + string.Join(",", gallery) + "]";
            }

            Tuple<int, bool> route;
            bool known = Routes.TryGetValue(path, out route) || path == "/s.notifications" || path == "/s.reset";
            if (!known)
            {
                if (method == "POST")
                {
                    Reports.Add(body);
                    return string.Empty;
                }

                status = 404;
                return "{\"error\":\"no such address\"}";
            }

            if (!SignedIn)
            {
                return ApiError(401, NotAuthenticated, "not signed in", out status);
            }

            if (path == "/s.reset")
            {
                return Items(new[] { ToJson(User.ToDictionary(field => field.Key, field => new List<string> { field.Value }), false) });
            }

            string first = query.Select(pair => pair.Value).FirstOrDefault();
            if (path == "/s.notifications")
            {
                // Only the change sets after the number the client names (all when none).
                int from;
                int.TryParse(first, out from);
                return Items(changeSets.Where(set => set.Key > from).Select(set => set.Value));
            }

            var store = Store(route.Item1);
            Dictionary<string, List<string>> item;
            if (route.Item2 && method == "GET")
            {
                return Items(store.Values.Select(value => ToJson(value, false)));
            }

            if (route.Item2 && method == "POST")
            {
                // A full object: the change time first, then the object's fields.
                var values = Group(form.Skip(1));
                if (!values.ContainsKey("key"))
                {
                    status = 400;
                    return "{\"error\":\"key missing\"}";
                }

                store[values["key"].First()] = values;
                AddChangeSet(route.Item1, values["key"].First(), ActionAdd, values);
                return string.Empty;
            }

            if (method == "POST")
            {
                // A field edit: the id, the change time, then the edited fields.
                string id = form.Select(pair => pair.Value).FirstOrDefault();
                if (id == null || !store.TryGetValue(id, out item))
                {
                    return ApiError(404, ObjectNotFound, "no such object", out status);
                }

                var edits = Group(form.Skip(2));
                foreach (var edit in edits)
                {
                    item[edit.Key] = edit.Value;
                }

                AddChangeSet(route.Item1, id, ActionFieldEdit, edits);
                return string.Empty;
            }

            if (method == "DELETE")
            {
                if (first != null && store.Remove(first))
                {
                    AddChangeSet(route.Item1, first, ActionDelete, new Dictionary<string, List<string>>());
                }

                return string.Empty;
            }

            if (first == null || !store.TryGetValue(first, out item))
            {
                return ApiError(404, ObjectNotFound, "no such object", out status);
            }

            return Items(new[] { ToJson(item, false) });
        }

        private Dictionary<string, Dictionary<string, List<string>>> Store(int kind)
        {
            Dictionary<string, Dictionary<string, List<string>>> store;
            if (!objects.TryGetValue(kind, out store))
            {
                objects[kind] = store = new Dictionary<string, Dictionary<string, List<string>>>();
            }

            return store;
        }

        private void AddChangeSet(int kind, string key, int action, Dictionary<string, List<string>> changes)
        {
            int id = changeSets.Count + 1;
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            changeSets.Add(new KeyValuePair<int, string>(id, string.Format(
                "{{\"id\":{0},\"datetime\":{1},\"obj_type\":{2},\"obj_key\":{3},\"action\":{4},\"changes\":{5}}}",
                id, now, kind, Quote(key), action, ToJson(changes, true))));
        }

        private static string ApiError(int httpStatus, int code, string text, out int status)
        {
            status = httpStatus;
            return string.Format("{{\"code\":{0},\"message\":{1}}}", code, Quote(text));
        }

        private static string Items(IEnumerable<string> items)
        {
            return "{\"items\":[" + string.Join(",", items) + "]}";
        }

        /// <summary>
        /// An object as JSON: typed (numbers, booleans, arrays) for the object replies; every
        /// scalar as a string and the key lists as arrays for the "changes" of a change set.
        /// </summary>
        private static string ToJson(Dictionary<string, List<string>> values, bool asText)
        {
            var members = new List<string>();
            foreach (var field in values)
            {
                string value = field.Value.FirstOrDefault() ?? string.Empty;
                string json;
                if (ArrayFields.Contains(field.Key))
                {
                    json = "[" + string.Join(",", field.Value.Where(text => text.Length > 0).Select(Quote)) + "]";
                }
                else if (asText)
                {
                    json = Quote(value);
                }
                else if (BoolFields.Contains(field.Key) || NumberFields.Contains(field.Key))
                {
                    json = value.Length == 0 ? "null" : value.ToLowerInvariant();
                }
                else
                {
                    json = Quote(value);
                }

                members.Add(Quote(field.Key) + ":" + json);
            }

            return "{" + string.Join(",", members) + "}";
        }

        private static Dictionary<string, List<string>> Group(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            var values = new Dictionary<string, List<string>>();
            foreach (var pair in pairs)
            {
                if (!values.ContainsKey(pair.Key))
                {
                    values[pair.Key] = new List<string>();
                }

                values[pair.Key].Add(pair.Value);
            }

            return values;
        }

        private static List<KeyValuePair<string, string>> Pairs(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(parts => new KeyValuePair<string, string>(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty))
                .ToList();
        }

        private static string Quote(string text)
        {
            var result = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    result.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    result.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.Append('"').ToString();
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
