// Stand-in for the game's servers (see GameServer.cs): the sweepstakes server (/sweepstakes). It runs, on its own
// clock (UTC), a daily drawing each day and a weekly one each week from Monday, for players of at least level 1 with an
// account session. Each day a player can claim one general entry to the daily drawing (the video multiplier's worth
// when doubled, up to the drawing's maximum), listed with the next day's entry, which opens at its start; every fifth daily claim adds an entry to the weekly drawing. Once a
// drawing has ended it is drawn (at the first ask): winners are picked at random, weighted by their entries, tier by
// tier; a player's results name the prize tier won. A winner's name and email make the claim and get a verification
// email, whose link (GET /sweepstakes/verify?code=...) verifies them; the prize of a claim with verified details is
// paid once, by an email naming the prize and its payment. The server's mail goes to its data folder's mail/ as .eml
// files. Prizes: Dozer Dollars (PremiumCurrency) for the daily, gift cards (amounts in cents) for the weekly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    private const int REQUIRED_LEVEL = 1;
    private const int DAILY_CLAIMS_PER_WEEKLY_ENTRY = 5;
    private const int CLAIM_DAYS = 7;
    private const double TAX_INFO_LIMIT_DOLLARS = 600;
    private static readonly string[] TIER_NAMES = { "Grand Prize", "2nd Place", "3rd Place", "Honorable Mention", "Consolation" };
    private static readonly int[] TIER_WINNERS = { 1, 1, 1, 3, 5 };
    private static readonly int[] DAILY_PRIZES = { 1000, 500, 250, 50, 5 };
    private static readonly int[] WEEKLY_PRIZES = { 10000, 5000, 2000, 500, 100 };

    /// A drawing of the calendar: "daily-yyyyMMdd" or "weekly-yyyyMMdd" (its first day).
    private sealed class Drawing
    {
        public string Guid;
        public string Type;
        public DateTime Start;
        public DateTime End;
        public int MaxEntries { get { return Type == "daily" ? 10 : 50; } }
        public int VideoMultiplier { get { return Type == "daily" ? 2 : 1; } }
        public int[] Prizes { get { return Type == "daily" ? DAILY_PRIZES : WEEKLY_PRIZES; } }
        public string RewardType { get { return Type == "daily" ? "PremiumCurrency" : "AmazonGiftCard"; } }

        public static Drawing Daily(DateTime time)
        {
            DateTime day = time.Date;
            return new Drawing { Guid = "daily-" + day.ToString("yyyyMMdd", CultureInfo.InvariantCulture), Type = "daily", Start = day, End = day.AddDays(1) };
        }

        public static Drawing Weekly(DateTime time)
        {
            DateTime monday = time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7));
            return new Drawing { Guid = "weekly-" + monday.ToString("yyyyMMdd", CultureInfo.InvariantCulture), Type = "weekly", Start = monday, End = monday.AddDays(7) };
        }

        public static Drawing Parse(string guid)
        {
            DateTime first;
            string[] parts = (guid ?? string.Empty).Split('-');
            if (parts.Length != 2 || !DateTime.TryParseExact(parts[1], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out first)) return null;
            if (parts[0] == "daily") return Daily(first);
            if (parts[0] == "weekly") return Weekly(first);
            return null;
        }
    }

    private string sweepstakes(string action, JsonObject fields)
    {
        string gc_id = session_account(fields);
        if (gc_id == null) return error("NOT_LOGGED_IN", "no such session");
        JsonObject player = player_of(gc_id);
        DateTime now = Now;
        Drawing daily = Drawing.Daily(now);
        Drawing weekly = Drawing.Weekly(now);
        switch (action)
        {
            case "get_active_sweepstakes":
                return answer(new JsonObject { ["system_enabled"] = true, ["sweepstakes"] = new JsonArray(describe(daily, null), describe(weekly, null)) });
            case "get_promotion_info":
                return answer(new JsonObject
                {
                    ["promotion"] = new JsonObject
                    {
                        ["type"] = "VirtualCurrency",
                        ["disclosure_text"] = "NO PURCHASE NECESSARY. Void where prohibited.",
                        ["rules_url"] = string.Empty,
                        ["player_requirements"] = new JsonObject { ["Level"] = REQUIRED_LEVEL }
                    }
                });
            case "get_user_info":
                return answer(new JsonObject
                {
                    ["entries"] = new JsonArray(
                        new JsonObject { ["sweepstakes_guid"] = daily.Guid, ["entry_count"] = entries_of(player, daily.Guid) },
                        new JsonObject { ["sweepstakes_guid"] = weekly.Guid, ["entry_count"] = entries_of(player, weekly.Guid) })
                });
            case "get_available_entries":
                return answer(new JsonObject { ["available_entries"] = available_entries(player, gc_id, fields, daily, weekly) });
            case "claim_entry":
            {
                string entry_guid = text(fields, "entry_guid");
                if (!is_eligible(fields) || entry_guid != entry_of(daily, gc_id) || claimed(player).Any(c => c.GetValue<string>() == entry_guid))
                {
                    return error("ENTRY_NOT_AVAILABLE", "this entry cannot be claimed");
                }
                claimed(player).Add(entry_guid);
                bool doubled = fields["double_entries"]?.ToJsonString() == "true";
                int awarded = Math.Min(doubled ? daily.VideoMultiplier : 1, daily.MaxEntries - entries_of(player, daily.Guid));
                add_entries(player, daily.Guid, awarded);
                var results = new JsonArray(new JsonObject { ["sweepstakes_guid"] = daily.Guid, ["entries_awarded"] = awarded });
                JsonObject progress = table_in(player, "auto_progress");
                long done = number(progress[weekly.Guid]) + 1;
                if (done >= DAILY_CLAIMS_PER_WEEKLY_ENTRY && entries_of(player, weekly.Guid) < weekly.MaxEntries)
                {
                    done = 0;
                    add_entries(player, weekly.Guid, 1);
                    results.Add(new JsonObject { ["sweepstakes_guid"] = weekly.Guid, ["entries_awarded"] = 1 });
                }
                progress[weekly.Guid] = done;
                save();
                return answer(new JsonObject { ["claim_results"] = results, ["available_entries"] = available_entries(player, gc_id, fields, daily, weekly) });
            }
            case "get_results":
            {
                var results = new JsonArray();
                JsonArray acknowledged = list_in(player, "acknowledged");
                foreach (var entered in table_in(player, "entries"))
                {
                    Drawing drawing = Drawing.Parse(entered.Key);
                    if (drawing == null || drawing.End > now || acknowledged.Any(a => a.GetValue<string>() == drawing.Guid)) continue;
                    JsonArray tiers = draw(drawing);
                    JsonObject result = new JsonObject
                    {
                        ["sweepstakes_guid"] = drawing.Guid,
                        ["type"] = drawing.Type,
                        ["end_date"] = iso(drawing.End),
                        ["expire_date"] = iso(drawing.End.AddDays(CLAIM_DAYS)),
                        ["user_entry_count"] = number(entered.Value),
                        ["is_calculated"] = true,
                        ["reward_tiers"] = describe_tiers(drawing, tiers)
                    };
                    int won = tier_won(tiers, gc_id);
                    if (won >= 0) result["user_reward"] = describe_tier(drawing, tiers, won);
                    results.Add(result);
                }
                save();
                return answer(new JsonObject { ["results"] = results });
            }
            case "acknowledge_results":
            {
                JsonArray acknowledged = list_in(player, "acknowledged");
                foreach (JsonNode guid in fields["sweepstakes_guids"] as JsonArray ?? new JsonArray())
                {
                    if (guid != null && !acknowledged.Any(a => a.GetValue<string>() == guid.GetValue<string>())) acknowledged.Add(guid.GetValue<string>());
                }
                save();
                return answer(new JsonObject { ["acknowledged"] = acknowledged.Count });
            }
            case "get_user_history":
            {
                var won_list = new JsonArray();
                foreach (Drawing drawing in won_drawings(player, gc_id))
                {
                    JsonObject claim = table_in(table_in(player, "claims"), drawing.Guid);
                    int tier = tier_won((JsonArray)table("drawings")[drawing.Guid]["tiers"], gc_id);
                    foreach (string state in claim_states(player, claim, drawing.End.AddDays(CLAIM_DAYS) <= now))
                    {
                        won_list.Add(new JsonObject
                        {
                            ["sweepstakes_guid"] = drawing.Guid,
                            ["drawing_date"] = iso(drawing.End),
                            ["expire_date"] = iso(drawing.End.AddDays(CLAIM_DAYS)),
                            ["claim_state"] = state,
                            ["claimed_email"] = text(claim, "email"),
                            ["claimed_full_name"] = text(claim, "full_name"),
                            ["awards"] = new JsonArray(new JsonObject { ["reward_type"] = drawing.RewardType, ["reward_amount"] = drawing.Prizes[tier] })
                        });
                    }
                }
                return answer(new JsonObject
                {
                    ["current_year_winnings"] = new JsonObject { ["year"] = now.Year, ["current_winnings"] = year_winnings(player, gc_id, now.Year) },
                    ["sweepstakes"] = won_list
                });
            }
            case "verify_personal_info":
                return answer(new JsonObject
                {
                    ["emails"] = table_in(player, "emails").DeepClone(),
                    ["names"] = table_in(player, "names").DeepClone(),
                    ["need_tax_info"] = year_winnings(player, gc_id, now.Year) >= TAX_INFO_LIMIT_DOLLARS
                });
            case "submit_personal_info":
            case "claim_reward":
            case "request_tax_info":
            {
                Drawing drawing = won_drawings(player, gc_id).FirstOrDefault(d => d.Guid == text(fields, "sweepstakes_guid"));
                if (drawing == null) return error("NOT_A_WINNER", "the player won no prize in this drawing");
                if (action == "request_tax_info") return answer(new JsonObject { ["email_sent"] = true });
                string email = text(fields, "email").Trim();
                string full_name = name_key(text(fields, "full_name"));
                if (!email.Contains("@") || full_name.Length == 0) return error("INVALID_PERSONAL_INFO", "a name and an email are needed");
                JsonObject claim = table_in(table_in(player, "claims"), drawing.Guid);
                if (action == "claim_reward" && !is_verified(player, email, full_name)) return error("NOT_VERIFIED", "the name and email are not verified");
                if (claim["paid"] == null)
                {
                    claim["email"] = email;
                    claim["full_name"] = text(fields, "full_name").Trim();
                }
                if (action == "submit_personal_info")
                {
                    // The details make the claim; the verification email's link verifies them.
                    table_in(player, "emails")[email_hash(email)] ??= false;
                    table_in(player, "names")[full_name] ??= false;
                    string code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                    table("verifications")[code] = new JsonObject { ["gc_id"] = gc_id, ["email"] = email_hash(email), ["name"] = full_name };
                    send_mail(email, "Verify your email", "Confirm your email for your sweepstakes prize: " + Url + "/sweepstakes/verify?code=" + code);
                    save();
                    return answer(new JsonObject { ["email_sent"] = true });
                }
                // The prize is paid at the first claim; a later one sends its email again.
                claim["paid"] ??= Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                int prize = drawing.Prizes[tier_won((JsonArray)table("drawings")[drawing.Guid]["tiers"], gc_id)];
                send_mail(text(claim, "email"), "Your sweepstakes prize", (drawing.RewardType == "PremiumCurrency" ? prize + " Dozer Dollars" : "$" + prize / 100 + " gift card")
                    + ", payment " + text(claim, "paid"));
                save();
                return answer(new JsonObject { ["claim_state"] = "Sent" });
            }
            default:
                return error("unknown_action", action);
        }
    }

    /// The link of a verification email, followed: the email and name it was sent for are verified.
    private string verify_email(string code)
    {
        if (!(table("verifications")[code ?? string.Empty] is JsonObject verification)) return error("UNKNOWN_CODE", "no such verification");
        table("verifications").Remove(code);
        JsonObject player = player_of(text(verification, "gc_id"));
        table_in(player, "emails")[text(verification, "email")] = true;
        table_in(player, "names")[text(verification, "name")] = true;
        save();
        return answer(new JsonObject { ["verified"] = true });
    }

    /// Where a won prize's claim stands, under each of the two sets of names that the game reads from a history's
    /// "claim_state": the prize's (Pending, Processing, Sent, Expired), which its prize flags read, and the claim's
    /// steps, which the winnings dialog makes its rows of; the history lists the drawing once under each.
    private static string[] claim_states(JsonObject player, JsonObject claim, bool expired)
    {
        if (claim["paid"] != null) return new[] { "Sent", "PaymentConfirmationPending" };
        if (claim["email"] != null)
        {
            return new[] { "Processing", is_verified(player, text(claim, "email"), name_key(text(claim, "full_name"))) ? "ClaimedAndValidatedPendingRewardChoice" : "ClaimedButNotValidated" };
        }
        if (expired) return new[] { "Expired" };
        return new[] { "Pending", table_in(player, "emails").Any(e => e.Value.GetValue<bool>()) ? "ReadyToClaimSweepstakes" : "NotValidatedButReadyToClaim" };
    }

    /// Whether the player's email and name (as name_key gives it) are verified.
    private static bool is_verified(JsonObject player, string email, string name)
    {
        return table_in(player, "emails")[email_hash(email)]?.GetValue<bool>() == true && table_in(player, "names")[name]?.GetValue<bool>() == true;
    }

    /// A full name as the server keeps it: trimmed, single spaces, lower case.
    private static string name_key(string full_name)
    {
        return string.Join(" ", full_name.Trim().ToLowerInvariant().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// Sends the player a mail: into the data folder's mail/, as a .eml file (no mail leaves this machine).
    private void send_mail(string to, string subject, string body)
    {
        string folder = Path.Combine(m_folder, "mail");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff", CultureInfo.InvariantCulture) + ".eml"),
            "From: sweepstakes@127.0.0.1\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n\r\n" + body + "\r\n");
    }

    private JsonObject player_of(string gc_id)
    {
        return table_in(table("sweepstakes_players"), gc_id);
    }

    private static JsonObject table_in(JsonObject parent, string name)
    {
        JsonObject found = parent[name] as JsonObject;
        if (found == null)
        {
            found = new JsonObject();
            parent[name] = found;
        }
        return found;
    }

    private static JsonArray list_in(JsonObject parent, string name)
    {
        JsonArray found = parent[name] as JsonArray;
        if (found == null)
        {
            found = new JsonArray();
            parent[name] = found;
        }
        return found;
    }

    private static JsonArray claimed(JsonObject player) { return list_in(player, "claimed"); }

    private static int entries_of(JsonObject player, string guid) { return (int)number(table_in(player, "entries")[guid]); }

    private static void add_entries(JsonObject player, string guid, int count) { table_in(player, "entries")[guid] = entries_of(player, guid) + count; }

    /// The player's general entry of the daily drawing.
    private static string entry_of(Drawing daily, string gc_id) { return "entry-" + daily.Guid + "-" + gc_id; }

    /// Whether the player's values (sent with every request) meet the promotion's requirements.
    private static bool is_eligible(JsonObject fields)
    {
        return number((fields["player_values"] as JsonObject)?["Level"]) >= REQUIRED_LEVEL;
    }

    private static string email_hash(string email)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()))).ToLowerInvariant();
    }

    private JsonArray available_entries(JsonObject player, string gc_id, JsonObject fields, Drawing daily, Drawing weekly)
    {
        var entries = new JsonArray();
        // The day's entry, then the next day's (of the next daily drawing, claimed once its start has come).
        foreach (Drawing drawing in new[] { daily, Drawing.Daily(daily.End) })
        {
            string entry_guid = entry_of(drawing, gc_id);
            if (is_eligible(fields) && !claimed(player).Any(c => c.GetValue<string>() == entry_guid) && entries_of(player, drawing.Guid) < drawing.MaxEntries)
            {
                entries.Add(new JsonObject
                {
                    ["entry_guid"] = entry_guid,
                    ["entry_type"] = "general",
                    ["start_date"] = iso(drawing.Start),
                    ["end_date"] = iso(drawing.End),
                    ["num_entries_awarded"] = 1
                });
            }
        }
        var auto = new JsonObject
        {
            ["sweepstakes_guid"] = weekly.Guid,
            ["required_entry_count"] = DAILY_CLAIMS_PER_WEEKLY_ENTRY,
            ["current_entry_progress"] = number(table_in(player, "auto_progress")[weekly.Guid]),
            ["num_entries_awarded"] = 1
        };
        return new JsonArray(
            new JsonObject { ["sweepstakes_guid"] = daily.Guid, ["entries"] = entries, ["auto_entries"] = new JsonArray(auto) },
            new JsonObject { ["sweepstakes_guid"] = weekly.Guid, ["entries"] = new JsonArray(), ["auto_entries"] = new JsonArray() });
    }

    private JsonObject describe(Drawing drawing, JsonArray tiers)
    {
        return new JsonObject
        {
            ["sweepstakes_guid"] = drawing.Guid,
            ["name"] = drawing.Type == "daily" ? "Daily Drawing" : "Weekly Drawing",
            ["type"] = drawing.Type,
            ["start_date"] = iso(drawing.Start),
            ["end_date"] = iso(drawing.End),
            ["max_entries"] = drawing.MaxEntries,
            ["entry_claim_video_multiplier"] = drawing.VideoMultiplier,
            ["reward_tiers"] = describe_tiers(drawing, tiers)
        };
    }

    /// The prize tiers; once drawn, only those with a winner (the game shows each listed tier's first winner).
    private JsonArray describe_tiers(Drawing drawing, JsonArray tiers)
    {
        var described = new JsonArray();
        for (int tier = 0; tier < TIER_NAMES.Length; tier++)
        {
            if (tiers == null || ((JsonArray)tiers[tier]).Count > 0) described.Add(describe_tier(drawing, tiers, tier));
        }
        return described;
    }

    /// A prize tier, with its winners' display names once drawn.
    private JsonObject describe_tier(Drawing drawing, JsonArray tiers, int tier)
    {
        var winners = new JsonArray();
        foreach (JsonNode winner in tiers?[tier] as JsonArray ?? new JsonArray()) winners.Add(display_name(winner.GetValue<string>()));
        return new JsonObject
        {
            ["tier"] = tier + 1,
            ["tier_identifier"] = TIER_NAMES[tier],
            ["num_winners"] = TIER_WINNERS[tier],
            ["winners"] = winners,
            ["rewards"] = new JsonArray(new JsonObject { ["reward_type"] = drawing.RewardType, ["reward_amount"] = drawing.Prizes[tier] })
        };
    }

    /// The winners of an ended drawing by tier (account ids), drawn at the first ask: at random, weighted by entries.
    private JsonArray draw(Drawing drawing)
    {
        JsonObject drawings = table("drawings");
        if (drawings[drawing.Guid] is JsonObject done) return (JsonArray)done["tiers"];
        var pool = new List<KeyValuePair<string, int>>();
        foreach (var player in table("sweepstakes_players"))
        {
            int entries = entries_of((JsonObject)player.Value, drawing.Guid);
            if (entries > 0) pool.Add(new KeyValuePair<string, int>(player.Key, entries));
        }
        var tiers = new JsonArray();
        for (int tier = 0; tier < TIER_NAMES.Length; tier++)
        {
            var winners = new JsonArray();
            for (int n = 0; n < TIER_WINNERS[tier] && pool.Count > 0; n++)
            {
                int pick = RandomNumberGenerator.GetInt32(pool.Sum(p => p.Value));
                int index = 0;
                while (pick >= pool[index].Value) pick -= pool[index++].Value;
                winners.Add(pool[index].Key);
                pool.RemoveAt(index);
            }
            tiers.Add(winners);
        }
        drawings[drawing.Guid] = new JsonObject { ["tiers"] = tiers };
        return tiers;
    }

    private static int tier_won(JsonArray tiers, string gc_id)
    {
        for (int tier = 0; tier < tiers.Count; tier++)
        {
            if (((JsonArray)tiers[tier]).Any(w => w.GetValue<string>() == gc_id)) return tier;
        }
        return -1;
    }

    /// The drawn drawings the player won a prize in.
    private IEnumerable<Drawing> won_drawings(JsonObject player, string gc_id)
    {
        DateTime now = Now;
        foreach (var entered in table_in(player, "entries").ToList())
        {
            // A drawing that has ended is drawn at the first ask, whichever ask comes first.
            Drawing drawing = Drawing.Parse(entered.Key);
            if (drawing != null && drawing.End <= now && tier_won(draw(drawing), gc_id) >= 0) yield return drawing;
        }
    }

    /// The year's gift card winnings in dollars.
    private double year_winnings(JsonObject player, string gc_id, int year)
    {
        double dollars = 0;
        foreach (Drawing drawing in won_drawings(player, gc_id).Where(d => d.End.Year == year && d.RewardType == "AmazonGiftCard"))
        {
            dollars += drawing.Prizes[tier_won((JsonArray)table("drawings")[drawing.Guid]["tiers"], gc_id)] / 100.0;
        }
        return dollars;
    }
}
