// Runs each public job of the library's Controller in turn against the API server named by
// LANVINOR_API_URL (e.g. the stand-in in stubs/ApiServer) and prints what each returns.
// Usage: dotnet run -- EMAIL PASSWORD [PIN]   (PIN: the user's PIN, or the one to create; default 11111)
using System;
using System.Linq;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.WebPoints;

// Runs the library's Controller jobs one after another, and each job takes its inputs from the
// results of earlier ones. The site comes from GetSites, the page from GetWebPages, the writable
// point from GetWebPointSettings, and the packrun from the packhouse's read points. EMAIL and
// PASSWORD must be given as args[0] and args[1], and PIN falls back to "11111" when there is no
// third argument. The run ends early unless Authenticate leaves a session active, and it finishes
// by restoring the starting PIN and logging out.
string pin = args.Length > 2 ? args[2] : "11111";
// Pads the job name to 31 characters and the result to 24, both left-aligned, so the details line
// up in a column; a null detail prints nothing.
void Show(string job, enResult result, object detail = null) => Console.WriteLine($"{job,-31} {result,-24} {detail}");

Controller.Initialize(null, null, enPlatform.TestApp);
// User is read with ?. so a failed login prints an empty name instead of throwing.
Show("Authenticate", Controller.Authenticate(args[0], args[1], out string userId, out string sessionId), $"{Controller.User?.FullName} session {sessionId}");
// Every later job needs the session that Authenticate opened, so a failed login ends the run here.
if (!Controller.IsSessionActive) return;

// Each site's TypeID must be a key in types, or the lookup throws KeyNotFoundException.
Show("GetSites", Controller.GetSites(out var sites, out var types), string.Join(", ", sites.Values.Select(s => $"{s.ID} {s.Name} ({types[s.TypeID].Name})")));
Show("GetSitesConnectionStatus", Controller.GetSitesConnectionStatus(out var statuses), string.Join(", ", statuses.Values.Select(s => $"{s.SiteID}: {(s.Status ? "online" : "offline")}")));
// Takes the first key of sites; First throws InvalidOperationException when there are no sites.
int site = sites.Keys.First();
Show("GetSiteConnectionStatus", Controller.GetSiteConnectionStatus(site, out var status), $"{status.SiteID}: {status.Status} at {status.Timestamp}");

Show("GetWebPages", Controller.GetWebPages(site, out var pages, out var categories), string.Join(", ", pages.Keys));
// Picks the page whose category comes first in navigation, with ties broken by the page's own
// order. For example, with categories A (order 1) and B (order 2), and pages A/x (order 3) and B/y
// (order 0), A/x is chosen.
var first = pages.Values.OrderBy(p => categories[p.Category].NavigationOrder).ThenBy(p => p.NavigationOrder).First();
Show("GetWebPage", Controller.GetWebPage(site, first.Category, first.Identifier, out var page, out var widgets), $"{page.Name}: " + string.Join(", ", widgets.Select(w => $"{w.Type} '{w.Title}'")));
Show("GetWebPointSettings", Controller.GetWebPointSettings(site, out var settings), string.Join(", ", settings.Values.Select(s => $"{s.ID} {s.Type}{(s.WriteEnabled ? " (w)" : "")}")));
Show("GetWebPoints", Controller.GetWebPoints(site, first.Category, first.Identifier, false, out var points), string.Join(", ", points.Values.Select(p => $"{p.ID} {p.Type}")));

// The first setting that is both write-enabled and Integer; First throws if there is none.
var writable = settings.Values.First(s => s.WriteEnabled && s.Type == enWebPointType.Integer);
// The returned request Guid is the handle the next two calls use for this write.
Show("SetWebPointValue", Controller.SetWebPointValue(site, writable.ID, "8", out Guid request), $"point {writable.ID} = 8, request {request}");
// written is read with ?. so a missing write result prints blanks instead of throwing.
Show("GetWebPointWriteResult", Controller.GetWebPointWriteResult(site, writable.ID, request, out var written), $"{written?.Status} result {written?.Result} at {written?.WriteTimestamp}");
Show("DeleteWebPointWriteResult", Controller.DeleteWebPointWriteResult(site, writable.ID, request));

Show("GetWebTransformedValueSettings", Controller.GetWebTransformedValueSettings(site, out var tvSettings), string.Join(", ", tvSettings.Values.Select(t => $"{t.ID} {t.Type}")));
// Needs a page in the "alarms" category; First throws otherwise.
var alarms = pages.Values.First(p => p.Category == "alarms");
Show("GetWebTransformedValues", Controller.GetWebTransformedValues(site, alarms.Category, alarms.Identifier, false, out var tvs), string.Join(", ", tvs.Values.Select(t => $"{t.ID} {t.Type}")));

Show("GetWebQuickGraphSettings", Controller.GetWebQuickGraphSettings(site, out var graphs), string.Join(", ", graphs.Values.Select(g => $"{g.ID} {g.Type} '{g.Title}'")));
int graph = graphs.Keys.First();
// Asks for the day up to now; data.Data[0] throws if no points come back.
Show("GetWebQuickGraphData", Controller.GetWebQuickGraphData(site, graph, 48, DateTime.Now.AddDays(-1), DateTime.Now, out var data),
    $"{data.Resolution}, {data.Data.Count} points, first {data.Data[0].Timestamp}: {string.Join(" / ", data.Data[0].Values)}");

// Contains is case-sensitive, so only a type name with "Packhouse" spelled exactly that way
// matches.
int packhouse = sites.Values.First(s => types[s.TypeID].Name.Contains("Packhouse")).ID;
// Prints at most six read points and always appends ", ...", whatever the count.
Show("GetReadPoints", Controller.GetReadPoints(packhouse, out var readPoints), string.Join(", ", readPoints.Values.Take(6).Select(p => $"{p.ID}={p.Value} ({p.ValueType})")) + ", ...");
Show("GetPackhousePackingLines", Controller.GetPackhousePackingLines(packhouse, out var lines), string.Join(", ", lines.Values.Select(l => $"{l.ID} {l.Name}")));
// CurrentPackrunIdPoint is nullable and .Value throws when it is empty; the value of the point it
// names is the current packrun.
Show("GetReadPoint", Controller.GetReadPoint(packhouse, lines.Values.First().CurrentPackrunIdPoint.Value, false, out var packrun), $"current packrun {packrun.Value}");
Show("GetPackhousePackrunReport", Controller.GetPackhousePackrunReport(packhouse, packrun.Value.ToString(), out var report), $"{report.PackrunCode} {report.State}, {report.TotalWeight} kg, {report.TotalTrays} trays");

// A PIN is created only when the user has none, so ChangePinCode below always starts from pin.
if (!Controller.User.HasPinCode) Show("CreateNewPinCode", Controller.CreateNewPinCode(pin), pin);
Show("ChangePinCode", Controller.ChangePinCode(pin, "24680"), $"{pin} -> 24680");
Show("DeactivateSession", Controller.DeactivateSession(), "locked");
// Unlocking with "24680" confirms that the changed PIN took effect.
Show("ActivateSession", Controller.ActivateSession("24680"), "unlocked with 24680");
// Changing back leaves the account with the PIN it started with, so the next run can use the same
// arguments.
Show("ChangePinCode", Controller.ChangePinCode("24680", pin), $"24680 -> {pin}");
Show("DestroySession", Controller.DestroySession(), "logged out");
