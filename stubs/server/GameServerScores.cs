// Stand-in for the game's servers (see GameServer.cs): the leaderboards of the maker's API (/game, {"score": {...}}).
// putScore adds each score sent (once per score id and time) to the user's board: lifetime, and the day's total;
// getScore answers, per user asked, the board (or every board for type 0): rolling = the last seven days, lifetime,
// daily = the last seven days' totals, oldest first. Users are "fb_id" of "user_type"; numbers the client parses from
// text come as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    private const int DAYS_KEPT = 7;

    private string scores(JsonObject fields)
    {
        string action = text(fields, "action");
        JsonArray sent = fields["scores"] as JsonArray ?? new JsonArray();
        JsonObject users = table("scores");
        if (action == "putScore")
        {
            var acks = new JsonArray();
            foreach (JsonObject score in sent.OfType<JsonObject>())
            {
                string user = text(score, "user_type") + ":" + text(score, "fb_id");
                string board_type = number(score["type"]).ToString(CultureInfo.InvariantCulture);
                long value = number(score["score"]);
                bool accepted = text(score, "fb_id").Length > 0 && value >= 0;
                if (accepted)
                {
                    JsonObject board = board_of(users, user, board_type);
                    string score_key = number(score["score_id"]) + "@" + text(score, "score_ts");
                    JsonArray seen = (JsonArray)board["seen"];
                    if (!seen.Any(s => s.GetValue<string>() == score_key))
                    {
                        seen.Add(score_key);
                        board["lifetime"] = number(board["lifetime"]) + value;
                        JsonObject daily = (JsonObject)board["daily"];
                        string day = Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        daily[day] = number(daily[day]) + value;
                    }
                }
                acks.Add(new JsonObject
                {
                    ["fb_id"] = text(score, "fb_id"),
                    ["user_type"] = text(score, "user_type"),
                    ["score_id"] = number(score["score_id"]),
                    ["type"] = number(score["type"]),
                    ["success"] = accepted ? "1" : "0"
                });
            }
            save();
            return answer(new JsonObject { ["score"] = new JsonObject { ["scores"] = acks } });
        }
        if (action == "getScore")
        {
            long asked_type = number(fields["type"]);
            var answers = new JsonArray();
            foreach (JsonObject asked in sent.OfType<JsonObject>())
            {
                string user = text(asked, "user_type") + ":" + text(asked, "fb_id");
                JsonObject boards = users[user] as JsonObject;
                var score_data = new JsonArray();
                foreach (var board in boards ?? new JsonObject())
                {
                    if (asked_type != 0 && board.Key != asked_type.ToString(CultureInfo.InvariantCulture)) continue;
                    JsonObject daily = (JsonObject)((JsonObject)board.Value)["daily"];
                    var days = new JsonArray();
                    long rolling = 0;
                    for (int back = DAYS_KEPT - 1; back >= 0; back--)
                    {
                        long total = number(daily[Now.AddDays(-back).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)]);
                        rolling += total;
                        days.Add(total.ToString(CultureInfo.InvariantCulture));
                    }
                    score_data.Add(new JsonObject
                    {
                        ["score_type"] = board.Key,
                        ["rolling"] = rolling.ToString(CultureInfo.InvariantCulture),
                        ["lifetime"] = number(((JsonObject)board.Value)["lifetime"]).ToString(CultureInfo.InvariantCulture),
                        ["daily"] = days
                    });
                }
                answers.Add(new JsonObject
                {
                    ["fb_id"] = text(asked, "fb_id"),
                    ["user_type"] = text(asked, "user_type"),
                    ["success"] = boards == null ? "0" : "1",
                    ["score_data"] = score_data
                });
            }
            return answer(new JsonObject { ["score"] = new JsonObject { ["type"] = asked_type, ["scores"] = answers } });
        }
        return error("unknown_action", action);
    }

    private static JsonObject board_of(JsonObject users, string user, string board_type)
    {
        JsonObject boards = users[user] as JsonObject;
        if (boards == null)
        {
            boards = new JsonObject();
            users[user] = boards;
        }
        JsonObject board = boards[board_type] as JsonObject;
        if (board == null)
        {
            board = new JsonObject { ["lifetime"] = 0, ["daily"] = new JsonObject(), ["seen"] = new JsonArray() };
            boards[board_type] = board;
        }
        return board;
    }
}
