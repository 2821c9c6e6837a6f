// Stand-in for the game's servers (the maker's API at the address the game names apidev/api.gameapi.example, its
// cloud save server and its content server), which are not to be had: one small HTTP server on 127.0.0.1 only that
// answers each request from what it was sent and what it has stored. The Android plug-in's stand-in
// (stubs/renleria/RenleRiaAndroidPlugin.cs) sends the game's requests here when the setting GAME_SERVER names it.
//   Start(port) listens on http://127.0.0.1:port/ (0 = a free port, see Url); Stop() closes it. What it stores (accounts,
//   sessions, cloud saves, scores, sweepstakes entries) is kept in state.json in the data folder given, so a second
//   start on the same folder knows it; the folder's content/ files are the bundles it serves, config.json (an object of
//   setting name to value) the game settings it hands out. ClockOffset moves its clock (a test can pass a drawing's end).
// The API requests are signed as RenleRia's GCBaseApiRequestAction signs them: a JSON body {"<action>": {...}} and the
// query appid, nonce and key; the key is checked (a request that does not match is refused), and every answer is
//   {"data": {...}, "key": "<13 characters>"}, the key that GCBaseApiRequestAction checks, or {"err": {"code": ...}}.
// Routes: /game (config; score: putScore/getScore), /accounts, /V1/cloudsave.php, /sweepstakes, /prediction, /store
// (receipt verification: it always refuses), GET/HEAD /content/<file> (manifest.json lists the stored bundles) and GET
// /sweepstakes/verify (a verification email's link).
// The start (host/Program.cs) runs it for its run; tests start it themselves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class GameServer : IDisposable
{
    private const string STATE_FILE = "state.json";
    private const string CONFIG_FILE = "config.json";
    private const string CONTENT_FOLDER = "content";
    private const string KEY_SALT_CHARACTERS = "F0E1D2C3B4A59687";

    private readonly string m_folder;
    private HttpListener m_listener;
    private Thread m_thread;
    private volatile bool m_running;
    private long m_offset_ticks;
    private int m_answered;
    private JsonObject m_state;

    /// A server whose stored data lives in the folder (made if missing).
    public GameServer(string data_folder)
    {
        m_folder = data_folder;
        Directory.CreateDirectory(m_folder);
        Directory.CreateDirectory(ContentFolder);
        string state_file = Path.Combine(m_folder, STATE_FILE);
        m_state = File.Exists(state_file) ? JsonNode.Parse(File.ReadAllText(state_file)) as JsonObject : null;
        m_state = m_state ?? new JsonObject();
    }

    /// The port it listens on (known after Start).
    public int Port { get; private set; }

    /// Its address, for the setting GAME_SERVER.
    public string Url { get { return "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture); } }

    /// The folder of the files it serves under /content/.
    public string ContentFolder { get { return Path.Combine(m_folder, CONTENT_FOLDER); } }

    /// Added to this machine's clock wherever the server tells the time.
    public TimeSpan ClockOffset
    {
        get { return TimeSpan.FromTicks(Interlocked.Read(ref m_offset_ticks)); }
        set { Interlocked.Exchange(ref m_offset_ticks, value.Ticks); }
    }

    /// How many requests it has answered.
    public int AnsweredCount { get { return Volatile.Read(ref m_answered); } }

    private DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }

    /// Starts answering on 127.0.0.1:port (0 picks a free port); returns the port.
    public int Start(int port)
    {
        if (m_running) throw new InvalidOperationException("GameServer is already running");
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        m_listener = new HttpListener();
        m_listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
        m_listener.Start();
        Port = port;
        m_running = true;
        m_thread = new Thread(serve) { IsBackground = true, Name = "GameServer" };
        m_thread.Start();
        return Port;
    }

    /// Stops answering and frees the port.
    public void Stop()
    {
        m_running = false;
        try { m_listener?.Close(); } catch (Exception) { }
        m_listener = null;
        if (m_thread != null && m_thread != Thread.CurrentThread) m_thread.Join(2000);
        m_thread = null;
    }

    public void Dispose() { Stop(); }

    private void serve()
    {
        HttpListener listener = m_listener;
        while (m_running)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { if (!m_running) return; continue; }
            try
            {
                if (!IPAddress.IsLoopback(context.Request.RemoteEndPoint.Address))
                {
                    context.Response.StatusCode = 403;
                }
                else
                {
                    handle(context);
                }
            }
            catch (Exception e)
            {
                try { context.Response.StatusCode = 500; write(context.Response, error("server_error", e.Message)); } catch (Exception) { }
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
                Interlocked.Increment(ref m_answered);
            }
        }
    }

    private void handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        if (path.StartsWith("/" + CONTENT_FOLDER + "/", StringComparison.Ordinal))
        {
            serve_content(context, path.Substring(CONTENT_FOLDER.Length + 2));
            return;
        }
        if (path == "/sweepstakes/verify")
        {
            string code;
            read_query(context.Request.Url.Query).TryGetValue("code", out code);
            write(context.Response, verify_email(code));
            return;
        }

        string body;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        Dictionary<string, string> query = read_query(context.Request.Url.Query);
        JsonObject request = string.IsNullOrEmpty(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject;
        if (request == null)
        {
            write(context.Response, error("malformed_request", "the body is no JSON object"));
            return;
        }
        if (!is_signed(body, request, query))
        {
            write(context.Response, error("forged_request", "the request key does not match"));
            return;
        }

        // The body is {"<action>": {...}}.
        string action = request.Select(p => p.Key).FirstOrDefault() ?? string.Empty;
        JsonObject fields = request[action] as JsonObject ?? new JsonObject();
        string answer;
        switch (path)
        {
            case "/game":
                answer = action == "config" ? config() : action == "score" ? scores(fields) : error("unknown_action", action);
                break;
            case "/accounts": answer = accounts(action, fields); break;
            case "/V1/cloudsave.php": answer = cloud_save(action, fields); break;
            case "/sweepstakes": answer = sweepstakes(action, fields); break;
            case "/prediction": answer = prediction(action, fields); break;
            case "/store": answer = store(action, fields); break;
            default:
                context.Response.StatusCode = 404;
                answer = error("not_found", path);
                break;
        }
        write(context.Response, answer);
    }

    // ---- signing (as RenleRia's GCBaseApiRequestAction and the native renleria library do it) ----

    private static string md5(string text)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    /// The keyed hash in crypt(3) form: the salt's two characters, then 11 hex digits of the MD5 of the salt and the
    /// items sorted bytewise.
    private static string crypt(string salt, IEnumerable<string> items)
    {
        var sorted = items.Distinct().ToList();
        sorted.Sort(string.CompareOrdinal);
        return salt.Substring(0, 2) + md5(salt.Substring(0, 2) + string.Concat(sorted)).Substring(0, 11);
    }

    /// Whether the query's key is the hash of the body's fields, the body's MD5 and the query's values.
    private static bool is_signed(string body, JsonObject request, Dictionary<string, string> query)
    {
        string key;
        if (!query.TryGetValue("key", out key) || key.Length < 2) return false;
        var items = new List<string>();
        if (request.Count > 0)
        {
            items.AddRange(request.Select(p => p.Key));
            items.Add(md5(body));
        }
        items.AddRange(query.Where(p => p.Key != "key").Select(p => p.Value));
        return crypt(key, items) == key;
    }

    private static Dictionary<string, string> read_query(string query)
    {
        var values = new Dictionary<string, string>();
        foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int assign = pair.IndexOf('=');
            if (assign > 0) values[pair.Substring(0, assign)] = Uri.UnescapeDataString(pair.Substring(assign + 1));
        }
        return values;
    }

    /// A signed answer with the data.
    private static string answer(JsonObject data)
    {
        string without_key = "{\"data\":" + data.ToJsonString() + "}";
        var items = data.Select(p => p.Key).ToList();
        items.Add(md5(without_key));
        string salt = new string(new[] { KEY_SALT_CHARACTERS[RandomNumberGenerator.GetInt32(16)], KEY_SALT_CHARACTERS[RandomNumberGenerator.GetInt32(16)] });
        return without_key.Substring(0, without_key.Length - 1) + ",\"key\":\"" + crypt(salt, items) + "\"}";
    }

    /// An error answer (no key: the client reads "err" before it checks one); extra fields go beside the code.
    private static string error(string code, string message, JsonObject extra = null)
    {
        JsonObject err = extra ?? new JsonObject();
        err["code"] = code;
        err["message"] = message;
        return new JsonObject { ["err"] = err }.ToJsonString();
    }

    private static void write(HttpListenerResponse response, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        response.ContentType = "application/json";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    // ---- what it stores ----

    /// The stored table of that name (made on first use).
    private JsonObject table(string name)
    {
        JsonObject found = m_state[name] as JsonObject;
        if (found == null)
        {
            found = new JsonObject();
            m_state[name] = found;
        }
        return found;
    }

    private void save()
    {
        string file = Path.Combine(m_folder, STATE_FILE);
        File.WriteAllText(file + ".new", m_state.ToJsonString());
        File.Move(file + ".new", file, true);
    }

    private static string text(JsonObject fields, string name)
    {
        JsonNode value = fields[name];
        if (value == null) return string.Empty;
        return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
    }

    /// A whole number given as a number or as text; 0 for anything else.
    private static long number(JsonNode value)
    {
        if (value == null) return 0;
        string raw = value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
        double parsed;
        return double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? (long)parsed : 0;
    }

    private static string iso(DateTime time)
    {
        return time.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
    }

    private static long unix_seconds(DateTime time)
    {
        return (long)(time - DateTime.UnixEpoch).TotalSeconds;
    }

    // ---- game settings (/game config) ----

    /// {"config": {"settings": [{name: value}, ...]}} from the settings file of the data folder (none without one).
    private string config()
    {
        var settings = new JsonArray();
        string file = Path.Combine(m_folder, CONFIG_FILE);
        if (File.Exists(file) && JsonNode.Parse(File.ReadAllText(file)) is JsonObject stored)
        {
            foreach (var setting in stored) settings.Add(new JsonObject { [setting.Key] = setting.Value?.DeepClone() });
        }
        return answer(new JsonObject { ["config"] = new JsonObject { ["settings"] = settings } });
    }

    // ---- receipt verification (/store): always refused ----

    /// No receipt is ever taken: an error answer that holds nothing of the request.
    private string store(string action, JsonObject fields)
    {
        if (action != "verify") return error("unknown_action", action);
        return error("RECEIPT_REFUSED", "no receipt is taken");
    }

    // ---- real-time prediction (/prediction) ----

    /// {"result": {model_id: p}}: the stand-in's model gives the share of the input values sent that are zero, empty
    /// or false (a player with nothing going on is the likeliest to leave).
    private string prediction(string action, JsonObject fields)
    {
        if (action != "model_result") return error("unknown_action", action);
        string model_id = text(fields, "model_id");
        JsonObject inputs = fields["input_values"] as JsonObject;
        if (string.IsNullOrEmpty(model_id) || inputs == null) return error("invalid_data", "model_id and input_values are needed");
        int idle = inputs.Count(p => p.Value == null || p.Value.ToJsonString() is "0" or "0.0" or "false" or "\"\"" or "\"0\"");
        double share = inputs.Count == 0 ? 1.0 : (double)idle / inputs.Count;
        return answer(new JsonObject { ["result"] = new JsonObject { [model_id] = Math.Round(share, 4) } });
    }

    // ---- content (/content/<file>) ----

    /// The files of the content folder, with Last-Modified; manifest.json lists the bundles there (id, version = the
    /// file's time in seconds since 1970) and its own version is the newest of them.
    private void serve_content(HttpListenerContext context, string name)
    {
        string method = context.Request.HttpMethod;
        if (method != "GET" && method != "HEAD")
        {
            context.Response.StatusCode = 405;
            return;
        }
        byte[] bytes;
        DateTime modified;
        if (name == "manifest.json")
        {
            var bundles = new JsonObject();
            modified = DateTime.UnixEpoch;
            foreach (string file in Directory.GetFiles(ContentFolder, "*.bundle").OrderBy(f => f, StringComparer.Ordinal))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                if (written > modified) modified = written;
                bundles[Path.GetFileNameWithoutExtension(file)] = new JsonObject { ["version"] = unix_seconds(written) };
            }
            bytes = Encoding.UTF8.GetBytes(new JsonObject { ["version"] = unix_seconds(modified), ["bundles"] = bundles }.ToJsonString());
        }
        else
        {
            string file = Path.Combine(ContentFolder, Path.GetFileName(name));
            if (!File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            bytes = File.ReadAllBytes(file);
            modified = File.GetLastWriteTimeUtc(file);
        }
        context.Response.ContentType = "application/octet-stream";
        context.Response.Headers["Last-Modified"] = modified.ToString("R", CultureInfo.InvariantCulture);
        if (method == "GET")
        {
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
