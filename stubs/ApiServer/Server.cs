// Stand-in for the remote API server, which commands the sites' controllers and cannot be had here.
// It serves the REST calls of LANVINOR.Backend's Controller (see docs/api.md) and the app's own
// (reports, events, timeline), and the snapshots of the cameras behind the sites' remote units, on
// 127.0.0.1, from memory, seeded from data.json beside it.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using BigGustave;

namespace LANVINOR.ApiServer
{
    public static class Server
    {
        private static readonly (string Name, long Seconds)[] Resolutions = { ("hour", 3600), ("day", 86400), ("week", 604800), ("month", 2592000), ("year", 31536000) };

        private class Session
        {
            public JsonObject User;
            public bool Locked;
        }

        /// <summary>Usage: ApiServer [--port N] (default 5080).</summary>
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--port");
            int port = i >= 0 ? int.Parse(args[i + 1]) : 5080;
            WebApplication app = Build(port);
            Console.WriteLine("API stand-in listening on http://127.0.0.1:" + port);
            app.Run();
        }

        /// <summary>
        /// Builds the server on 127.0.0.1:port with its state read from dataFile (data.json beside
        /// the assembly by default). Start it with Start() or Run(), end it with StopAsync().
        /// </summary>
        public static WebApplication Build(int port, string dataFile = null)
        {
            JsonNode data = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            var tokens = new Dictionary<string, JsonObject>(); // request token -> user it was validated for (null before)
            var sessions = new Dictionary<string, Session>();
            var writes = new Dictionary<string, string>();     // write request id -> when it was written
            var refused = new Dictionary<string, string>();    // write request id -> why the controller refused it
            var gate = new SemaphoreSlim(1);

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();

            JsonArray List(int s, string key) => data["site_data"]?[s.ToString()]?[key] as JsonArray ?? new JsonArray();
            JsonNode Find(int s, string key, int id) => List(s, key).FirstOrDefault(x => (int)x["id"] == id);
            JsonNode Widgets(int s, string category, string identifier) => data["site_data"]?[s.ToString()]?["widgets"]?[category + "-" + identifier];
            // The points or transformed values a page shows are the elements its widgets name.
            IEnumerable<JsonNode> OnPage(int s, string key, string element, string category, string identifier) =>
                Regex.Matches(Widgets(s, category, identifier)?.ToJsonString() ?? "", "\"" + element + ":(\\d+)\"")
                    .Select(m => Find(s, key, int.Parse(m.Groups[1].Value))).Where(x => x != null).Distinct();
            Session Current(HttpContext c) => (Session)c.Items["session"];

            // One request at a time; every call but the login steps and the remote units' camera
            // snapshots (they take the camera's API key) needs a session that is not locked (the
            // session calls themselves excepted).
            app.Use(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    string path = ctx.Request.Path.Value;
                    if (!path.Contains("/authentication/token/") && !path.EndsWith("/authentication/session/new") && !path.StartsWith("/api/2.0/snapshot/"))
                    {
                        string reason = !sessions.TryGetValue(ctx.Request.Query["session_id"].ToString(), out Session session) ? "InvalidSession"
                            : session.Locked && !Regex.IsMatch(path, "/session/(activate|deactivate|destroy)$") ? "SessionLocked" : null;
                        if (reason != null)
                        {
                            await Refuse(reason).ExecuteAsync(ctx);
                            return;
                        }
                        ctx.Items["session"] = session;
                    }
                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });

            RouteGroupBuilder api = app.MapGroup("/api/3.0");

            api.MapGet("authentication/token/new", (string api_key) =>
            {
                if (!data["api_keys"].AsArray().Any(k => (string)k == api_key)) return Refuse("InvalidApiKey");
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = null;
                return Ok(new JsonObject { ["request_token"] = token });
            });
            api.MapPost("authentication/token/validate", (string request_token, JsonObject body) =>
            {
                if (!tokens.Remove(request_token, out JsonObject validated) || validated != null) return Refuse("InvalidRequestToken");
                JsonObject user = data["users"].AsArray().Select(u => u.AsObject()).FirstOrDefault(u =>
                    string.Equals((string)u["email"], (string)body["email"], StringComparison.OrdinalIgnoreCase) && (string)u["password"] == (string)body["password"]);
                if (user == null) return Refuse("IncorrectLogin");
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = user;
                return Ok(new JsonObject { ["request_token"] = token });
            });
            api.MapGet("authentication/session/new", (string request_token) =>
            {
                if (!tokens.Remove(request_token, out JsonObject user) || user == null) return Refuse("InvalidRequestToken");
                string id = Guid.NewGuid().ToString("N");
                sessions[id] = new Session { User = user };
                return Ok(new JsonObject { ["session_id"] = id });
            });
            api.MapPost("authentication/session/activate", (HttpContext c, JsonObject body) =>
            {
                Session session = Current(c);
                if (session.User["pin_code"] == null || (string)session.User["pin_code"] != (string)body["pin_code"]) return Refuse("IncorrectPin");
                session.Locked = false;
                return Ok(new JsonObject { ["pin_code"] = (string)body["pin_code"] });
            });
            api.MapGet("authentication/session/deactivate", (HttpContext c) =>
            {
                Current(c).Locked = true;
                return Ok();
            });
            api.MapGet("authentication/session/destroy", (string session_id) =>
            {
                sessions.Remove(session_id);
                return Ok();
            });

            api.MapGet("account", (HttpContext c) =>
            {
                JsonObject user = (JsonObject)Current(c).User.DeepClone();
                user["has_pin_code"] = user["pin_code"] != null;
                user.Remove("pin_code");
                user.Remove("password");
                return Ok(user);
            });
            api.MapPost("account/create_pin_code", (HttpContext c, JsonObject body) =>
            {
                JsonObject user = Current(c).User;
                if (user["pin_code"] != null || !Regex.IsMatch((string)body["pin_code"] ?? "", "^\\d{5}$")) return Refuse("IncorrectPin");
                user["pin_code"] = (string)body["pin_code"];
                return Ok(new JsonObject { ["pin_code"] = (string)body["pin_code"] });
            });
            api.MapPost("account/change_pin_code", (HttpContext c, JsonObject body) =>
            {
                JsonObject user = Current(c).User;
                if (user["pin_code"] == null || (string)user["pin_code"] != (string)body["current_pin_code"] || !Regex.IsMatch((string)body["new_pin_code"] ?? "", "^\\d{5}$")) return Refuse("IncorrectPin");
                user["pin_code"] = (string)body["new_pin_code"];
                return Ok(new JsonObject { ["new_pin_code"] = (string)body["new_pin_code"] });
            });

            api.MapGet("sites_connection_status", () => Json(data["sites_connection_status"].DeepClone()));
            api.MapGet("sites_connection_status/{s}", (int s) =>
                data["sites_connection_status"].AsArray().FirstOrDefault(x => (int)x["siteId"] == s) is JsonNode status ? Json(status.DeepClone()) : Results.NotFound());
            api.MapGet("sites", () => Ok(new JsonObject { ["sites"] = data["sites"].DeepClone(), ["types"] = data["types"].DeepClone() }));

            api.MapGet("site/{s}/web_pages", (int s) => Ok(new JsonObject { ["pages"] = List(s, "pages").DeepClone(), ["categories"] = List(s, "categories").DeepClone() }));
            api.MapGet("site/{s}/web_pages/{category}/{identifier}", (int s, string category, string identifier) =>
            {
                JsonNode page = List(s, "pages").FirstOrDefault(p => (string)p["category"] == category && (string)p["identifier"] == identifier);
                if (page == null) return Results.NotFound();
                return Ok(new JsonObject { ["page"] = page.DeepClone(), ["widgets"] = Widgets(s, category, identifier)?.DeepClone() ?? new JsonArray() });
            });

            api.MapGet("site/{s}/web_points/settings", (int s) => Ok(new JsonObject { ["web_points"] = Pick(List(s, "web_points"), "id", "type", "write_enabled", "settings") }));
            api.MapGet("site/{s}/web_points/data/{category}/{identifier}", (int s, string category, string identifier) =>
                Ok(new JsonObject { ["web_points"] = Pick(OnPage(s, "web_points", "point", category, identifier), "id", "type", "color", "value") }));
            api.MapPost("site/{s}/web_points/writepoints", (int s, JsonObject body) =>
            {
                JsonNode point = Find(s, "web_points", (int)body["point_id"]);
                if (point == null) return Results.NotFound();
                // An offline site's controller cannot be reached: its write stays pending.
                bool online = data["sites_connection_status"].AsArray().Any(c => (int)c["siteId"] == s && (bool)c["status"]);
                // The controller refuses a value its point cannot hold: an integer that is not a whole 32-bit number.
                bool refuse = (string)point["type"] == "integer" && !int.TryParse((string)body["value"], out _);
                if (online && !refuse) point["value"] = Written(point, (string)body["value"]);
                string id = Guid.NewGuid().ToString();
                if (refuse) refused[id] = "The value is out of range for this point.";
                writes[id] = online ? Timestamp(DateTimeOffset.UtcNow.ToUnixTimeSeconds()) : null;
                return Ok(new JsonObject { ["write_request_id"] = id });
            });
            api.MapGet("site/{s}/web_points/writeresults/{p}/{id}", (string id) => !writes.TryGetValue(id, out string written) ? Results.NotFound()
                : written == null ? Ok(new JsonObject { ["write_status"] = "pending" })
                : Ok(new JsonObject { ["write_status"] = "completed", ["write_timestamp"] = written, ["write_result"] = refused.TryGetValue(id, out string why)
                    ? new JsonObject { ["status"] = "failed", ["error_message"] = why } : new JsonObject { ["status"] = "success", ["error_message"] = "" } }));
            api.MapDelete("site/{s}/web_points/writeresults/{p}/{id}", (string id) => writes.Remove(id) ? Ok() : Results.NotFound());

            api.MapGet("site/{s}/web_transformed_values/settings", (int s) => Ok(new JsonObject { ["web_transformed_values"] = Pick(List(s, "web_transformed_values"), "id", "type", "settings") }));
            api.MapGet("site/{s}/web_transformed_values/data/{category}/{identifier}", (int s, string category, string identifier) =>
                Ok(new JsonObject { ["web_transformed_values"] = Pick(OnPage(s, "web_transformed_values", "transformed_value", category, identifier), "id", "type", "color", "value") }));

            api.MapGet("site/{s}/web_quick_graphs/settings", (int s) => Ok(new JsonObject { ["web_quick_graphs"] = List(s, "web_quick_graphs").DeepClone() }));
            api.MapGet("site/{s}/web_quick_graphs/{g}/data", (int s, int g, int? maximum_points) => Graph(Find(s, "web_quick_graphs", g), null, null, maximum_points));
            api.MapGet("site/{s}/web_quick_graphs/{g}/data/{start}/{end}", (int s, int g, long start, long end, int? maximum_points) => Graph(Find(s, "web_quick_graphs", g), start, end, maximum_points));

            api.MapGet("site/{s}/points/{p:int}/data", (int s, int p) => Find(s, "read_points", p) is JsonNode point ? Ok(new JsonObject { ["point"] = point.DeepClone() }) : Results.NotFound());
            api.MapGet("site/{s}/points/data/{ids}", (int s, string ids) => ReadPoints(List(s, "read_points").Where(x => ids.Split(',').Contains(x["id"].ToJsonString()))));
            api.MapGet("site/{s}/points/data", (int s) => ReadPoints(List(s, "read_points")));

            api.MapGet("site/{s}/packhouse/packing_lines", (int s) => Ok(new JsonObject { ["lines"] = List(s, "packing_lines").DeepClone() }));
            api.MapGet("site/{s}/packhouse/packrun_reports/{id}", (int s, Guid id) =>
                List(s, "packrun_reports").FirstOrDefault(r => Guid.Parse((string)r["id"]) == id) is JsonNode report ? Ok(new JsonObject { ["packrun_report"] = report.DeepClone() }) : Results.NotFound());

            // The app's own calls (LANVINOR.Mobile's SharedBackend): reports, events and the timeline.
            api.MapGet("reports", () => Ok(new JsonObject { ["report_types"] = data["report_types"].DeepClone() }));
            api.MapGet("events", () => Ok(new JsonObject { ["events"] = data["events"].DeepClone() }));
            // The newest items at or before `before` (Unix seconds), newest first, at most `max`.
            api.MapGet("timeline", (long before, int max) => Ok(new JsonObject { ["items"] = new JsonArray(data["timeline"].AsArray()
                .Where(t => DateTimeOffset.Parse((string)t["timestamp"]).ToUnixTimeSeconds() <= before)
                .OrderByDescending(t => DateTimeOffset.Parse((string)t["timestamp"]))
                .Take(max)
                .Select(t =>
                {
                    JsonObject item = (JsonObject)t.DeepClone();
                    item["number_of_comments"] = item["comments"]?.AsArray().Count ?? 0;
                    item.Remove("comments");
                    return (JsonNode)item;
                }).ToArray()) }));
            api.MapGet("timeline/{id}/comments", (int id) => data["timeline"].AsArray().FirstOrDefault(t => (int)t["id"] == id) is JsonNode item
                ? Ok(new JsonObject { ["comments"] = item["comments"]?.DeepClone() ?? new JsonArray() })
                : Results.NotFound());

            // A camera behind a site's remote unit (DairyFarmUbiquitiCameraWidget.BuildSnapshotURL):
            // no camera exists, so its snapshot is a plain PNG of the width asked for, in the
            // proportions of the camera's full image.
            app.MapGet("api/2.0/snapshot/camera/{id}", (string id, int width, string apiKey) =>
            {
                JsonNode camera = data["site_data"].AsObject().SelectMany(s => (s.Value["widgets"] as JsonObject ?? new JsonObject()).SelectMany(p => p.Value.AsArray()))
                    .FirstOrDefault(w => (string)w["type"] == "dairy_farm_ubiquiti_camera" && (string)w["settings"]["camera_guid"] == id && (string)w["settings"]["api_key"] == apiKey)?["settings"];
                if (camera == null) return Results.Unauthorized();
                var png = new MemoryStream();
                PngBuilder.Create(width, width * (int)camera["full_image_height"] / (int)camera["full_image_width"], false).Save(png);
                return Results.File(png.ToArray(), "image/png");
            });

            return app;
        }

        /// <summary>
        /// A series per line of the graph over [start, end] (the last day by default), at the finest
        /// resolution that keeps to maximum_points (200 by default); values follow a fixed formula of
        /// time, so the same range always gives the same data.
        /// </summary>
        private static IResult Graph(JsonNode graph, long? start, long? end, int? maximumPoints)
        {
            if (graph == null) return Results.NotFound();
            long to = end ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds(), from = start ?? to - 86400;
            int max = maximumPoints > 0 ? maximumPoints.Value : 200, lines = graph["settings"]["points"].AsArray().Count, id = (int)graph["id"];
            var resolution = Resolutions.FirstOrDefault(r => (to - from) / r.Seconds < max, Resolutions[^1]);
            var points = new JsonArray();
            for (long t = from; t <= to && points.Count < max; t += resolution.Seconds)
            {
                var values = new JsonArray();
                for (int i = 0; i < lines; i++) values.Add(Math.Round(20 + 10 * i + 5 * Math.Sin(t / 21600.0 + id), 2));
                points.Add(new JsonObject { ["x"] = SiteTime(t), ["g"] = values });
            }
            return Ok(new JsonObject { ["min_resolution"] = 3600, ["resolution"] = resolution.Name, ["start_timestamp"] = Timestamp(from), ["end_timestamp"] = Timestamp(to), ["data"] = points });
        }

        /// <summary>What a point reads after a write, in the shape its type is read in: a boolean's
        /// write message gives its read message and colour, a button reads on, a time, date or timer
        /// is taken apart, an integer list's message takes its option's colour; any other value reads as written.</summary>
        private static JsonNode Written(JsonNode point, string value)
        {
            JsonNode settings = point["settings"];
            switch ((string)point["type"])
            {
                case "boolean":
                    string state = value == (string)settings["write_on_message"] ? "on" : "off";
                    point["color"] = settings["read_" + state + "_color"]?.DeepClone();
                    return (string)settings["read_" + state + "_message"];
                case "integer_list":
                    point["color"] = settings.AsObject().FirstOrDefault(o => (string)o.Value["message"] == value).Value?["color"]?.DeepClone();
                    return value;
                case "set_button":
                case "reset_button":
                    point["color"] = settings["read_on_color"]?.DeepClone();
                    return (string)settings["read_on_message"];
                case "time_string":
                    TimeSpan t = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
                    return new JsonObject { ["formatted"] = DateTime.MinValue.Add(t).ToString((string)settings["read_format"], CultureInfo.InvariantCulture), ["standard"] = new JsonObject { ["hour"] = t.Hours, ["minute"] = t.Minutes, ["second"] = t.Seconds } };
                case "date_string":
                    DateTime d = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return new JsonObject { ["formatted"] = d.ToString((string)settings["read_format"], CultureInfo.InvariantCulture), ["standard"] = new JsonObject { ["day"] = d.Day, ["month"] = d.Month, ["year"] = d.Year } };
                case "integer_timer":
                    TimeSpan span = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
                    return new JsonObject { ["hours"] = (int)span.TotalHours, ["minutes"] = span.Minutes, ["seconds"] = span.Seconds, ["milliseconds"] = span.Milliseconds };
                default:
                    return value;
            }
        }

        private static IResult ReadPoints(IEnumerable<JsonNode> points) =>
            Ok(new JsonObject { ["points"] = new JsonObject(points.Select(p => KeyValuePair.Create(p["id"].ToJsonString(), p.DeepClone()))) });

        private static JsonArray Pick(IEnumerable<JsonNode> items, params string[] keys) =>
            new JsonArray(items.Select(i => (JsonNode)new JsonObject(keys.Where(k => i[k] != null).Select(k => KeyValuePair.Create(k, i[k].DeepClone())))).ToArray());

        private static string Timestamp(long unixSeconds) => DateTimeOffset.FromUnixTimeSeconds(unixSeconds).UtcDateTime.ToString("s") + "Z";

        /// <summary>A graph point's time as the sites' controllers keep it: New Zealand time, with no zone.</summary>
        private static string SiteTime(long unixSeconds) => TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTimeOffset.FromUnixTimeSeconds(unixSeconds).UtcDateTime, "NZ").ToString("s");

        private static IResult Json(JsonNode node, int status = 200) => Results.Text(node.ToJsonString(), "application/json", null, status);

        private static IResult Ok(JsonObject body = null)
        {
            body ??= new JsonObject();
            body["success"] = true;
            return Json(body);
        }

        private static IResult Refuse(string reason) => Json(new JsonObject { ["reason"] = reason }, 401);
    }
}
