// Stand-in for the game's servers (see GameServer.cs): the account server (/accounts) and the cloud save server
// (/V1/cloudsave.php). Accounts have a user name, a password (kept as its MD5), a display name ("Anonymous" until the
// player names it; a given name gets the account's tag: "name#1234") and the platform services bound to them; a
// device's own account is named by the device's user guid and has no password. Every login or creation opens a session
// (a token); the cloud saves of an account are kept per save type, the last five of each. Errors are the names the
// client's AccountsApiRelay.ErrorCode gives them.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    private const string ANONYMOUS = "Anonymous";
    private const int SAVES_KEPT_PER_TYPE = 5;

    private string accounts(string action, JsonObject fields)
    {
        JsonObject accounts = table("accounts");
        switch (action)
        {
            case "create_account":
            {
                string service = text(fields, "service");
                if (service.Length > 0)
                {
                    string service_id = text(fields, "service_id");
                    if (service_id.Length == 0) return error("INVALID_DATA_ERROR", "service_id is needed");
                    if (find_by_service(service, service_id) != null) return error("USERNAME_IN_USE", "the service is bound to another account");
                    return open_session(new_account(string.Empty, string.Empty, service, service_id));
                }
                string username = account_name(fields);
                if (username.Length == 0) return error("INVALID_DATA_ERROR", "a user name or the device's user guid is needed");
                if (find_by_name(username) != null)
                {
                    // A device's name is a guid: another guid is suggested; a chosen name gets a number added.
                    string suggested = text(fields, "username").Length == 0 ? Guid.NewGuid().ToString() : free_name(username);
                    return error("USERNAME_IN_USE", "the user name is taken", new JsonObject { ["suggested_username"] = suggested });
                }
                return open_session(new_account(username, text(fields, "password"), null, null));
            }
            case "login":
            {
                string service = text(fields, "service");
                string gc_id = service.Length > 0 ? find_by_service(service, text(fields, "service_id")) : find_by_name(account_name(fields));
                // A wrong password is told as no account of that name and password.
                if (gc_id == null || (service.Length == 0 && text(accounts[gc_id] as JsonObject, "password") != password_hash(text(fields, "password"))))
                {
                    return error("ACCOUNT_NOT_FOUND", "no account with this name and password");
                }
                return open_session(gc_id);
            }
            case "renew_token":
            case "start_session":
            {
                string gc_id = session_account(fields);
                if (gc_id == null || gc_id != text(fields, "gc_id")) return error("NOT_LOGGED_IN", "no such session");
                return answer(new JsonObject { ["gc_id"] = gc_id, ["session_token"] = text(fields, "session_token") });
            }
            case "set_display_name":
            {
                string gc_id = session_account(fields);
                if (gc_id == null) return error("NOT_LOGGED_IN", "no such session");
                string name = text(fields, "display_name").Trim();
                if (name.Length == 0) return error("INVALID_NAME_ERROR", "the display name is empty");
                // Display names are told apart by the account's tag: "name#1234".
                name += "#" + gc_id.Substring(gc_id.Length - 4);
                ((JsonObject)accounts[gc_id])["display_name"] = name;
                save();
                return answer(new JsonObject { ["display_name"] = name });
            }
            case "detach_services":
            {
                string gc_id = session_account(fields);
                if (gc_id == null) return error("NOT_LOGGED_IN", "no such session");
                JsonObject services = ((JsonObject)accounts[gc_id])["services"] as JsonObject;
                foreach (JsonNode service in fields["services"] as JsonArray ?? new JsonArray())
                {
                    services?.Remove(service?.GetValue<string>() ?? string.Empty);
                }
                save();
                return answer(new JsonObject { ["gc_id"] = gc_id });
            }
            default:
                return error("INVALID_DATA_ERROR", "unknown action " + action);
        }
    }

    /// The account's name: the user name given, or the device's user guid for the device's own account.
    private static string account_name(JsonObject fields)
    {
        string username = text(fields, "username");
        return username.Length > 0 ? username : text(fields, "user_guid");
    }

    private static string password_hash(string password)
    {
        return password.Length == 0 ? string.Empty : md5(password);
    }

    private string find_by_name(string username)
    {
        if (username.Length == 0) return null;
        return table("accounts").Where(a => text(a.Value as JsonObject, "username") == username).Select(a => a.Key).FirstOrDefault();
    }

    private string find_by_service(string service, string service_id)
    {
        if (service_id.Length == 0) return null;
        return table("accounts").Where(a => ((a.Value as JsonObject)?["services"] as JsonObject)?[service]?.GetValue<string>() == service_id).Select(a => a.Key).FirstOrDefault();
    }

    private string free_name(string username)
    {
        for (int n = 2; ; n++)
        {
            if (find_by_name(username + n) == null) return username + n;
        }
    }

    private string new_account(string username, string password, string service, string service_id)
    {
        string gc_id = (table("accounts").Count + 1000001).ToString(System.Globalization.CultureInfo.InvariantCulture);
        var services = new JsonObject();
        if (service != null) services[service] = service_id;
        table("accounts")[gc_id] = new JsonObject
        {
            ["username"] = username,
            ["password"] = password_hash(password),
            ["display_name"] = ANONYMOUS,
            ["services"] = services
        };
        return gc_id;
    }

    /// A new session of the account: {gc_id, session_token, display_name}.
    private string open_session(string gc_id)
    {
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        table("sessions")[token] = gc_id;
        save();
        return answer(new JsonObject
        {
            ["gc_id"] = gc_id,
            ["session_token"] = token,
            ["display_name"] = text(table("accounts")[gc_id] as JsonObject, "display_name")
        });
    }

    /// The account of the request's session token; null when there is no such session.
    private string session_account(JsonObject fields)
    {
        string token = text(fields, "session_token");
        return token.Length == 0 ? null : table("sessions")[token]?.GetValue<string>();
    }

    private string display_name(string gc_id)
    {
        return text(table("accounts")[gc_id] as JsonObject ?? new JsonObject(), "display_name");
    }

    // ---- cloud save (/V1/cloudsave.php) ----

    private string cloud_save(string action, JsonObject fields)
    {
        string gc_id = session_account(fields);
        if (gc_id == null) return error("NOT_LOGGED_IN", "no such session");
        JsonArray saves = table("saves")[gc_id] as JsonArray;
        if (saves == null)
        {
            saves = new JsonArray();
            table("saves")[gc_id] = saves;
        }
        switch (action)
        {
            case "post_state":
            {
                string save_type = text(fields, "save_type");
                string data = text(fields, "data");
                if (save_type.Length == 0 || data.Length == 0) return error("INVALID_DATA", "save_type and data are needed");
                string save_id = Guid.NewGuid().ToString("N");
                long timestamp = unix_seconds(Now);
                saves.Add(new JsonObject { ["save_id"] = save_id, ["save_type"] = save_type, ["timestamp"] = timestamp, ["data"] = data });
                var of_type = saves.Where(s => text((JsonObject)s, "save_type") == save_type).ToList();
                foreach (JsonNode old in of_type.Take(Math.Max(0, of_type.Count - SAVES_KEPT_PER_TYPE))) saves.Remove(old);
                save();
                return answer(new JsonObject { ["save_id"] = save_id, ["timestamp"] = timestamp });
            }
            case "load_header":
            {
                var header = new JsonArray();
                foreach (JsonObject stored in saves.OfType<JsonObject>())
                {
                    header.Add(new JsonObject { ["save_type"] = text(stored, "save_type"), ["save_id"] = text(stored, "save_id"), ["timestamp"] = number(stored["timestamp"]) });
                }
                return answer(new JsonObject { ["header"] = header });
            }
            case "load_state":
            {
                JsonObject stored = saves.OfType<JsonObject>().FirstOrDefault(s => text(s, "save_id") == text(fields, "save_id"));
                if (stored == null) return error("NOT_FOUND", "no save state with this id");
                return answer(new JsonObject { ["save_type"] = text(stored, "save_type"), ["timestamp"] = number(stored["timestamp"]), ["data"] = text(stored, "data") });
            }
            default:
                return error("INVALID_DATA", "unknown action " + action);
        }
    }
}
