// Stand-in for the game's server (the original was PHP on port 8988): HTTP, the form the client
// posts, the reply pieces, the config tables under /res/, the avatar upload and the saved state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Server
{
    public partial class GameServer
    {
        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly HttpListener listener;
        readonly string dataDir, resDir, statePath;
        State state;

        GameServer(HttpListener listener, string dataDir, string resDir)
        {
            this.listener = listener;
            this.dataDir = Path.GetFullPath(dataDir);
            this.resDir = Path.GetFullPath(resDir);
            Directory.CreateDirectory(this.dataDir);
            statePath = Path.Combine(this.dataDir, "state.json");
            state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), Opts) : new State();
        }

        /// <summary>
        /// Listens on every interface of the port, and falls back to the wildcard form of the prefix.
        /// </summary>
        public static GameServer Start(int port, string dataDir, string resDir)
        {
            HttpListener l = new HttpListener();
            l.Prefixes.Add("http://+:" + port + "/");
            try { l.Start(); }
            catch (HttpListenerException)
            {
                l = new HttpListener();
                l.Prefixes.Add("http://*:" + port + "/");
                l.Start();
            }
            GameServer s = new GameServer(l, dataDir, resDir);
            Task.Run(s.Loop);
            return s;
        }

        public void Stop()
        {
            listener.Close();
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            HttpListenerResponse res = ctx.Response;
            try
            {
                byte[] body = Answer(ctx.Request, out int status);
                res.StatusCode = status;
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("server: " + e);
                res.StatusCode = 500;
            }
            res.Close();
        }

        byte[] Answer(HttpListenerRequest req, out int status)
        {
            status = 200;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            if (req.HttpMethod == "GET")
            {
                byte[] file = path.StartsWith("/res/") ? Res(path.Substring(5)) : Upload(path.TrimStart('/'));
                if (file == null) status = 404;
                return file ?? new byte[0];
            }
            Dictionary<string, string> form = new Dictionary<string, string>();
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            ReadForm(req, form, files);
            string text;
            lock (state)
            {
                if (form.TryGetValue("op", out string op) && int.TryParse(op, out int code))
                {
                    int.TryParse(req.Headers["UUID"], out int uid);
                    text = Reply(Handle(code, uid, form));
                }
                else if (files.TryGetValue("avatar", out byte[] avatar))
                {
                    text = StoreUpload(avatar);
                }
                else
                {
                    status = 400;
                    return new byte[0];
                }
                File.WriteAllText(statePath, JsonSerializer.Serialize(state, Opts));
            }
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Pieces joined by '|'; a '|' inside the JSON (only possible within strings) is written \u007c.
        /// </summary>
        static string Reply(List<KeyValuePair<int, JsonNode>> pieces)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            List<string> parts = new List<string>();
            foreach (KeyValuePair<int, JsonNode> p in pieces)
            {
                JsonObject o = new JsonObject { ["ret"] = 0, ["op"] = p.Key, ["version"] = "1", ["unixtime"] = now, ["msg"] = p.Value };
                parts.Add(o.ToJsonString(Opts).Replace("|", "\\u007c"));
            }
            return string.Join("|", parts);
        }

        // ---- form: application/x-www-form-urlencoded or multipart/form-data, as WWWForm sends ----

        static void ReadForm(HttpListenerRequest req, Dictionary<string, string> form, Dictionary<string, byte[]> files)
        {
            MemoryStream ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            byte[] body = ms.ToArray();
            foreach (string pair in (req.Url.Query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
                AddPair(form, pair);
            string type = req.ContentType ?? "";
            Match m = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
            if (!type.StartsWith("multipart/") || !m.Success)
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                    AddPair(form, pair);
                return;
            }
            byte[] sep = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
            int at = IndexOf(body, sep, 0);
            while (at >= 0)
            {
                int start = at + sep.Length + 2;
                int next = IndexOf(body, sep, start);
                if (next < 0) break;
                int head = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (head < 0 || head > next) break;
                string headers = Encoding.UTF8.GetString(body, start, head - start);
                byte[] value = new byte[Math.Max(0, next - 2 - (head + 4))];
                Array.Copy(body, head + 4, value, 0, value.Length);
                string name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                if (headers.Contains("filename=")) files[name] = value;
                else form[name] = Encoding.UTF8.GetString(value);
                at = next;
            }
        }

        static void AddPair(Dictionary<string, string> form, string pair)
        {
            int eq = pair.IndexOf('=');
            string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// A request the client writes by hand (not through Json.encode) may hold a raw '"' that breaks the
        /// JSON: such a flat object is then read key by key.
        /// </summary>
        static JsonObject Data(Dictionary<string, string> form)
        {
            string text = form.TryGetValue("data", out string d) ? d.Trim() : "{}";
            try
            {
                if (JsonNode.Parse(text) is JsonObject o) return o;
            }
            catch (JsonException) { }
            JsonObject r = new JsonObject();
            MatchCollection keys = Regex.Matches(text, "(?<=^\\{|,)\\s*\"(\\w+)\"\\s*:\\s*");
            for (int i = 0; i < keys.Count; i++)
            {
                int from = keys[i].Index + keys[i].Length;
                int to = i + 1 < keys.Count ? keys[i + 1].Index - 1 : text.LastIndexOf('}');
                string v = to > from ? text.Substring(from, to - from).Trim() : "";
                if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"') v = v.Substring(1, v.Length - 2);
                r[keys[i].Groups[1].Value] = v;
            }
            return r;
        }

        // ---- JSON helpers ----

        static string Str(JsonNode n)
        {
            if (n == null) return "";
            if (n is JsonValue v && v.TryGetValue(out string s)) return s;
            return n.ToJsonString();
        }

        static int Int(JsonNode n)
        {
            int.TryParse(Str(n).Trim(), out int i);
            return i;
        }

        static JsonNode Parse(string json, JsonNode fallback)
        {
            try { return JsonNode.Parse(json) ?? fallback; }
            catch (JsonException) { return fallback; }
        }

        // ---- /res/: the config tables and version.dy ----

        /// <summary>
        /// version.dy goes out as it is; a table (id line, then one JSON object a line) is written in
        /// the layout Util.load reads.
        /// </summary>
        byte[] Res(string name)
        {
            string path = Path.GetFullPath(Path.Combine(resDir, name));
            if (!path.StartsWith(resDir + Path.DirectorySeparatorChar) || !File.Exists(path)) return null;
            byte[] raw = File.ReadAllBytes(path);
            if (name == "version.dy") return raw;
            byte[] b64 = Encoding.ASCII.GetBytes(Convert.ToBase64String(raw));
            int k = Random.Shared.Next(160, 200);
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(b64.Length);
            bw.Write(k);
            foreach (byte c in b64) bw.Write((byte)(c + k + 2));
            bw.Flush();
            return ms.ToArray();
        }

        readonly Dictionary<string, KeyValuePair<DateTime, Dictionary<int, JsonObject>>> tables = new Dictionary<string, KeyValuePair<DateTime, Dictionary<int, JsonObject>>>();

        /// <summary>
        /// A config table's rows by id, read from res/.
        /// </summary>
        Dictionary<int, JsonObject> Table(string name)
        {
            string path = Path.Combine(resDir, name + ".json");
            if (!File.Exists(path)) return new Dictionary<int, JsonObject>();
            DateTime t = File.GetLastWriteTimeUtc(path);
            if (tables.TryGetValue(name, out var c) && c.Key == t) return c.Value;
            string text = File.ReadAllText(path);
            Dictionary<int, JsonObject> rows = new Dictionary<int, JsonObject>();
            string[] lines = text.Split('\n');
            for (int i = 1; i < lines.Length; i++)
            {
                if (Parse(lines[i], null) is JsonObject o) rows[Int(o["id"])] = o;
            }
            tables[name] = new KeyValuePair<DateTime, Dictionary<int, JsonObject>>(t, rows);
            return rows;
        }

        JsonObject Row(string table, int id)
        {
            return Table(table).TryGetValue(id, out JsonObject o) ? o : null;
        }

        // ---- the avatar upload (UploadFile.cs posts the field "avatar"; its reply is not read) ----

        string StoreUpload(byte[] bytes)
        {
            string dir = Path.Combine(dataDir, "upload");
            Directory.CreateDirectory(dir);
            string name = "avatar" + state.NextId++ + ".png";
            File.WriteAllBytes(Path.Combine(dir, name), bytes);
            return name;
        }

        /// <summary>
        /// An uploaded file by name (UploadFile.NetworkTexture fetches host:8988/name).
        /// </summary>
        byte[] Upload(string name)
        {
            string dir = Path.Combine(dataDir, "upload");
            string path = Path.GetFullPath(Path.Combine(dir, name));
            return path.StartsWith(dir + Path.DirectorySeparatorChar) && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        // ---- operator data: notice, gift codes, system mail ----

        JsonObject Operator()
        {
            string path = Path.Combine(dataDir, "operator.json");
            if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, "operator.json");
            return File.Exists(path) && Parse(File.ReadAllText(path), null) is JsonObject o ? o : new JsonObject();
        }
    }
}
