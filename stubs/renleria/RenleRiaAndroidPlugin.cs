// Stand-in for the Java side of the maker's Android plug-in (the classes com.dalratec.renleria.RenleRiaManagerBindings
// and com.dalratec.renleria.GCUnityHttpCall, which the plug-in layer reaches through AndroidJavaClass.CallStatic in
// RenleRia/RenleRiaBindings.cs and RenleRia/Net/GCHttpCall.cs). The plug-in is outside code that is not here; this
// does what its callers expect of it:
//   - renleria_init(unity_object, api_url, activity, path): the plug-in is ready at once; it tells the game object named
//     unity_object "init_finished" on the next frame, and answers that object's HTTP calls from then on.
//   - renleria_get_vendor_id(): this device's id, as the plug-in reports one: made once (a new GUID) and kept in the
//     file renleria_vendor_id in the data folder (Application.persistentDataPath), so each data folder is one device.
//   - _renleria_start_http_call(method, url, body, timeout_seconds, call_id, headers_json, thread): makes the request
//     for real (HttpClient) on a worker thread. On the main thread (Engine.Post, as UnitySendMessage is) it hands the
//     answer to the native library (_renleria_set_http_call_result in librenleria, which the game reads back through
//     _renleria_get_http_call_data/status/headers/error) and tells the game object "http_call_finished" with the call
//     id; a request that got no answer gets an error {"code","domain"} and "connection_failed" ("-1001" when it timed
//     out), one that could not be made "connect_create_failed". Header names come back in lower case.
// Where requests go: the setting (environment variable) GAME_SERVER, the base address of the server stand-in on this
// machine (e.g. http://127.0.0.1:8123): every request keeps its path and query and goes there instead of the host the
// code names. Without the setting, or when it is not a loopback address, nothing is sent and every request fails as an
// unreachable host does. No request ever leaves this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

internal static class RenleRiaAndroidPlugin
{
    public const string MANAGER_BINDINGS_CLASS = "com.dalratec.renleria.RenleRiaManagerBindings";
    public const string HTTP_CALL_CLASS = "com.dalratec.renleria.GCUnityHttpCall";
    public const string SERVER_SETTING = "GAME_SERVER";

    private const string ERROR_DOMAIN = "com.dalratec.renleria.GCUnityHttpCall";
    private const string TIMED_OUT_CODE = "-1001";
    private const string CANNOT_CONNECT_CODE = "-1004";
    private const string BAD_REQUEST_CODE = "-1000";

    private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false })
    {
        Timeout = Timeout.InfiniteTimeSpan
    };

    /// The game object that the plug-in tells about its work (named at renleria_init).
    private static volatile string s_unity_object;

    [DllImport("renleria")]
    private static extern void _renleria_set_http_call_result(int call_id, int status, string data, string headers, string error);

    [DllImport("renleria")]
    private static extern void _renleria_remove_http_call(int call_id);

    private const string VENDOR_ID_FILE = "renleria_vendor_id";

    /// RenleRiaManagerBindings' static methods.
    public static object call_manager_bindings(string method, object[] args)
    {
        if (method == "renleria_get_vendor_id")
        {
            return vendor_id();
        }
        if (method == "renleria_init" && args.Length > 0)
        {
            string unity_object = args[0] as string;
            s_unity_object = unity_object;
            Engine.Post(() => send_message(unity_object, "init_finished", string.Empty));
        }
        return null;
    }

    /// The device's id kept in the data folder (made there on first use).
    private static string vendor_id()
    {
        string file = System.IO.Path.Combine(Application.persistentDataPath, VENDOR_ID_FILE);
        if (System.IO.File.Exists(file))
        {
            return System.IO.File.ReadAllText(file).Trim();
        }
        string id = Guid.NewGuid().ToString("N");
        System.IO.Directory.CreateDirectory(Application.persistentDataPath);
        System.IO.File.WriteAllText(file, id);
        return id;
    }

    /// GCUnityHttpCall's static methods.
    public static object call_http_call(string method, object[] args)
    {
        if (method != "_renleria_start_http_call" || args.Length < 6)
        {
            return null;
        }
        string unity_object = s_unity_object;
        int call_id = Convert.ToInt32(args[4]);
        HttpRequestMessage request = make_request(args[0] as string, args[1] as string, args[2] as string, args[5] as string);
        if (request == null)
        {
            Engine.Post(() => finish(unity_object, call_id, -1, null, null, error_json(BAD_REQUEST_CODE, "the request could not be made"), "connect_create_failed"));
            return null;
        }
        if (request.RequestUri == null)
        {
            Engine.Post(() => finish(unity_object, call_id, -1, null, null, error_json(CANNOT_CONNECT_CODE, "could not connect to the server"), "connection_failed"));
            return null;
        }
        int timeout_seconds = Convert.ToInt32(args[3]);
        Task.Run(() => send(unity_object, call_id, request, timeout_seconds));
        return null;
    }

    private static async Task send(string unity_object, int call_id, HttpRequestMessage request, int timeout_seconds)
    {
        using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeout_seconds > 0 ? timeout_seconds : 10)))
        {
            try
            {
                using (HttpResponseMessage response = await s_client.SendAsync(request, timeout.Token))
                {
                    string data = response.Content == null ? null : await response.Content.ReadAsStringAsync(timeout.Token);
                    var headers = new Dictionary<string, string>();
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                    {
                        headers[header.Key.ToLowerInvariant()] = string.Join(", ", header.Value);
                    }
                    int status = (int)response.StatusCode;
                    Engine.Post(() => finish(unity_object, call_id, status, data, JsonSerializer.Serialize(headers), null, "http_call_finished"));
                }
            }
            catch (OperationCanceledException)
            {
                Engine.Post(() => finish(unity_object, call_id, -1, null, null, error_json(TIMED_OUT_CODE, "the request timed out"), "connection_failed"));
            }
            catch (Exception e)
            {
                string message = e.Message;
                Engine.Post(() => finish(unity_object, call_id, -1, null, null, error_json(CANNOT_CONNECT_CODE, message), "connection_failed"));
            }
            finally
            {
                request.Dispose();
            }
        }
    }

    /// The request to make, at the server stand-in's address (RequestUri null when there is no such server); null when
    /// the method or address is not usable.
    private static HttpRequestMessage make_request(string method, string url, string body, string headers_json)
    {
        Uri uri;
        if (string.IsNullOrEmpty(method) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
        {
            return null;
        }
        var request = new HttpRequestMessage(new HttpMethod(method), map_to_server(uri));
        string content_type = "application/json";
        if (!string.IsNullOrEmpty(headers_json))
        {
            try
            {
                foreach (JsonProperty header in JsonDocument.Parse(headers_json).RootElement.EnumerateObject())
                {
                    string value = header.Value.ValueKind == JsonValueKind.String ? header.Value.GetString() : header.Value.GetRawText();
                    if (string.Equals(header.Name, "content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        content_type = value;
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Name, value);
                    }
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
        if (!string.IsNullOrEmpty(body) && method != "GET" && method != "HEAD")
        {
            request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
            request.Content.Headers.TryAddWithoutValidation("Content-Type", content_type);
        }
        return request;
    }

    /// The address on the server stand-in (GAME_SERVER) with the request's path and query; null without a loopback
    /// server.
    private static Uri map_to_server(Uri uri)
    {
        Uri server;
        string setting = Environment.GetEnvironmentVariable(SERVER_SETTING);
        if (string.IsNullOrEmpty(setting) || !Uri.TryCreate(setting, UriKind.Absolute, out server) || !server.IsLoopback)
        {
            return null;
        }
        return new Uri(server, uri.PathAndQuery);
    }

    private static string error_json(string code, string message)
    {
        return JsonSerializer.Serialize(new Dictionary<string, string> { { "code", code }, { "domain", ERROR_DOMAIN + ": " + message } });
    }

    /// On the main thread: the answer goes to the native library, then the game object is told.
    private static void finish(string unity_object, int call_id, int status, string data, string headers, string error, string message)
    {
        _renleria_set_http_call_result(call_id, status, data, headers, error);
        if (!send_message(unity_object, message, call_id.ToString(System.Globalization.CultureInfo.InvariantCulture)))
        {
            _renleria_remove_http_call(call_id);
        }
    }

    /// UnityPlayer.UnitySendMessage: the message goes to the active object of that name; false when there is none.
    private static bool send_message(string unity_object, string method, string value)
    {
        GameObject target = string.IsNullOrEmpty(unity_object) ? null : GameObject.Find(unity_object);
        if (target == null)
        {
            Debug.Log("renleria plug-in: no object " + unity_object + " for " + method);
            return false;
        }
        target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
