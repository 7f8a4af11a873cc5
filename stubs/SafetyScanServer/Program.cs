// Stand-in for the vendor's ASMX web service (SafetyScan.asmx, SafetyDocs.asmx) and the sign-in service (/common/oauth2): host and handlers.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using static SafetyScanServer.Store;

namespace SafetyScanServer;

public static class ServerHost
{
    /// <summary>Loads a fresh copy of seed.json (beside this assembly), binds 127.0.0.1 at the url's port and starts.</summary>
    public static async Task<WebApplication> StartAsync(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, new Uri(url).Port));
        var app = builder.Build();
        new Service(new Store(Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "seed.json"))).Map(app);
        await app.StartAsync();
        return app;
    }
}

public static class Program
{
    public static async Task Main(string[] args)
    {
        var i = Array.IndexOf(args, "--urls");
        var env = Environment.GetEnvironmentVariable("SAFETYSCAN_SERVER");
        var url = i >= 0 && i + 1 < args.Length ? args[i + 1] : string.IsNullOrEmpty(env) ? "http://127.0.0.1:5080" : env;
        var app = await ServerHost.StartAsync(url);
        Console.WriteLine("SafetyScan web service stand-in listening on " + url);
        await app.WaitForShutdownAsync();
    }
}

class Req
{
    public Dictionary<string, string> F = new();
    public Dictionary<string, byte[]> Files = new();
    public JsonObject User;
    public string this[string key] => F.TryGetValue(key, out var v) ? v ?? "" : "";
    public int Int(string key) => int.TryParse(this[key], out var v) ? v : 0;
}

class Service
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    // Sign-in calls: a stale Bearer token from an earlier run must not stop a new sign-in.
    static readonly HashSet<string> Open = new(StringComparer.OrdinalIgnoreCase) { "UserLoginStepOne", "UserLoginStepTwo", "VerifyUUIDWithSettings", "processloginToken", "ResetPassword", "LoginHelp" };
    static readonly string[] Lists = { "Conditions", "AssetTypes", "Locations", "Buildings", "Floors", "Areas", "Zones", "Categories", "Divisions", "Statuses" };
    // Asset field filled from a pick list: (field, list, value field, text field, id field).
    static readonly (string, string, string, string, string)[] Names =
    {
        ("AssetTypeDescription", "AssetTypes", "a", "n", "AssetTypeId"), ("LocationDescription", "Locations", "l", "ln", "LocationId"),
        ("BuildingName", "Buildings", "b", "bn", "BuildingId"), ("FloorName", "Floors", "f", "fn", "FloorId"),
        ("AreaName", "Areas", "a", "an", "AreaId"), ("ZoneDescription", "Zones", "z", "zn", "ZoneId"),
        ("CategoryName", "Categories", "c", "cn", "CategoryId"), ("DivisionDescription", "Divisions", "d", "dn", "DivisionId"),
        ("ConditionName", "Conditions", "c", "cn", "Condition"), ("AssetStatusName", "Statuses", "s", "sn", "AssetStatus"),
    };
    // UpdateAssetNew form field for each asset field; the ints are the ids.
    static readonly (string, string, bool)[] AssetForm =
    {
        ("Name", "assetName", false), ("TagId", "assetTagId", false), ("Manufacturer", "assetMfg", false), ("Model", "assetModel", false),
        ("Vendor", "assetVendor", false), ("Size", "assetSize", false), ("SerialNumber", "assetSerialNumber", false), ("AssetStatus", "status", false),
        ("MonitorFlag", "monitorFlag", false), ("FailedFlag", "failedFlag", false), ("MaintenanceDate", "maintDate", false), ("MaintenanceName", "maintName", false),
        ("AssetTypeId", "assetTypeId", true), ("LocationId", "locationId", true), ("BuildingId", "buildingId", true), ("FloorId", "floorId", true),
        ("AreaId", "areaId", true), ("ZoneId", "zoneId", true), ("CategoryId", "categoryId", true), ("DivisionId", "divisionId", true), ("Condition", "condition", true),
    };
    static readonly Dictionary<string, (int Days, string Name)> Freq = new()
    {
        ["D"] = (1, "Daily"), ["W"] = (7, "Weekly"), ["M"] = (30, "Monthly"), ["Q"] = (91, "Quarterly"), ["B"] = (182, "Biannually"), ["A"] = (365, "Annually"),
    };

    readonly Store _Store;
    readonly Dictionary<string, Func<Req, object>> _Methods;

    public Service(Store store)
    {
        _Store = store;
        _Methods = new(StringComparer.OrdinalIgnoreCase)
        {
            ["UserLoginStepOne"] = r => J(UserByName(r["username"]) is not { } u ? "Invalid" : S(u, "_Login") switch
            {
                "sso" => "Valid Account - Use SSO",
                "nousername" => "Valid Account - No Username",
                _ => "Valid Username",
            }),
            ["UserLoginStepTwo"] = StepTwo,
            ["VerifyUUIDWithSettings"] = r =>
            {
                var u = UserByName(r["username"]);
                if (u == null) return Reply("Invalid");
                if (S(u, "_Status") != "") return Reply(S(u, "_Status"));
                return Known(u, r["uuid"]) ? Arr(SignedIn(u, r["uuid"])) : Reply("Invalid UUID", r["uuid"]);
            },
            ["processloginToken"] = r =>
            {
                JsonObject u;
                try
                {
                    // The whole id token: its claims count only when the signature is the sign-in stand-in's.
                    var parts = r["token"].Split('.');
                    if (parts.Length != 3 || parts[2] != Sign(parts[0] + "." + parts[1])) return new JsonArray();
                    var claims = JsonNode.Parse(FromB64(parts[1]));
                    u = UserByName(new[] { "email", "upn", "preferred_username" }.Select(k => S(claims, k)).FirstOrDefault(x => x != "") ?? "");
                }
                catch { return new JsonArray(); }
                if (u == null) return new JsonArray();
                if (S(u, "_Status") != "") return Reply(S(u, "_Status"));
                if (Devices(u).Count == 0) Devices(u).Add(NewUuid());
                return Arr(SignedIn(u, Devices(u)[0].ToString()));
            },
            ["ResetPassword"] = r => J(UserByName(r["username"]) == null ? "error" : "Success"),
            ["LoginHelp"] = r => J(UserByName(r["email"]) is not { } u ? "error" : S(u, "_Status") != "" ? "Success-Verification" : "Sent"),
            ["GetMenu"] = r => Arr(_Store.List("menu").Select(Public)),
            ["GetScanSummaryWithDate"] = r =>
            {
                var today = (DateTime.TryParse(r["currentDateTime"], out var now) ? now : DateTime.Now).Date;
                var dates = Done().Where(i => S(i, "UserId") == Uid(r)).Select(Date).Where(d => d.Date <= today).ToList();
                return Arr(new JsonObject
                {
                    ["Today"] = dates.Count(d => d.Date == today),
                    ["Week"] = dates.Count(d => d.Date >= today.AddDays(-(int)today.DayOfWeek)),
                    ["Month"] = dates.Count(d => d.Year == today.Year && d.Month == today.Month),
                });
            },
            ["LoadAsset"] = r => Arr(_Store.List("assets").Where(a => Same(S(a, "TagId"), r["equipmentId"])).Take(1).Select(AssetView)),
            ["LoadInspectionHistory"] = r => Arr(Done().Where(i => S(i, "AssetId") == r["assetId"]).OrderByDescending(Date).Select(i => new JsonObject
            {
                ["InspectionId"] = I(i, "InspectionId"),
                ["InspectionDate"] = Fmt(Date(i)),
                ["Inspector"] = Inspector(i),
                ["Monitor"] = YesNo(Answers(i).Any(a => S(a, "MonitorItem") == "Y")),
                ["Failed"] = YesNo(Answers(i).Any(a => S(a, "Fail") == "Y")),
            })),
            ["LoadInspectionDetail"] = r =>
            {
                var i = _Store.Find("inspections", "InspectionId", r["inspectionId"]);
                if (i == null) return new JsonArray();
                var cl = _Store.Find("checklists", "c", S(i, "ChecklistId"));
                var answered = Answers(i).Where(a => S(a, "ItemOptionValue") != "" || S(a, "ItemValue") is not ("" or "0"));
                return Arr(answered.OrderBy(a => I(a, "CheckListItemId")).Select(a => new JsonObject
                {
                    ["Checklist"] = S(cl, "cn"),
                    ["InspectionDate"] = Fmt(Date(i)),
                    ["Inspector"] = Inspector(i),
                    ["Question"] = S(Item(cl, a), "Question"),
                    ["Response"] = Response(Item(cl, a), a),
                    ["Monitor"] = YesNo(S(a, "MonitorItem") == "Y"),
                    ["CorrectedImmediately"] = YesNo(S(a, "ImmediatelyCorrected") == "Y"),
                    ["Failed"] = YesNo(S(a, "Fail") == "Y"),
                }));
            },
            ["LoadChecklists"] = r => Arr(_Store.List("checklists")
                .Where(c => S(c, "_AssetTypeId") == r["assetTypeId"] && (r["routeFreq"] == "" || S(c, "_Frequency") == r["routeFreq"])).Select(Public)),
            ["LoadInspectionV1"] = LoadInspection,
            ["AddInspectionV1"] = AddInspection,
            ["LoadPhotos"] = r => Arr(_Store.List("photos")
                .Where(p => S(p, "_InspectionId") == r["inspectionId"] && S(p, "_InspectionItemId") == r["inspectionItemId"]).Select(Public)),
            ["FileUpload"] = r =>
            {
                var p = _Store.Find("photos", "InspectionItemPicId", r["inspectionItemPicId"]);
                if (p == null) _Store.Root["photos"].AsArray().Add(p = new JsonObject
                {
                    ["InspectionItemPicId"] = _Store.NextId(), ["_InspectionId"] = r["inspectionId"], ["_InspectionItemId"] = r["inspectionItemId"],
                });
                p["Description"] = r["desc"];
                if (r.Files.TryGetValue("img", out var img)) p["File"] = SaveFile(img, $"photo-{p["InspectionItemPicId"]}-{_Store.NextId()}.jpg");
                return J("Success");
            },
            ["DeletePhoto"] = r => J(_Store.Root["photos"].AsArray().Remove(_Store.Find("photos", "InspectionItemPicId", r["inspectionItemPicId"])) ? "Success" : "Not found"),
            ["UpdateAssetNew"] = UpdateAsset,
            ["AssetPhotoUpload"] = r =>
            {
                var a = _Store.Find("assets", "AssetId", r["assetId"]);
                if (a == null || !r.Files.TryGetValue("img", out var img)) return J("Asset not found");
                a["PictureFileName"] = SaveFile(img, $"asset-{r["assetId"]}-{_Store.NextId()}.jpg");
                return J("Success");
            },
            ["ReplaceAsset"] = r =>
            {
                int from = r.Int("assetId"), to = r.Int("replacementAssetId");
                JsonObject old = _Store.Find("assets", "AssetId", from), rep = _Store.Find("assets", "AssetId", to);
                if (old == null || rep == null || from == to) return J("Asset not found");
                // The replacement takes the old asset's place, routes and tasks.
                foreach (var f in new[] { "LocationId", "BuildingId", "FloorId", "AreaId", "ZoneId", "DivisionId" }) rep[f] = old[f]?.DeepClone();
                old["AssetStatus"] = "R";
                rep["AssetStatus"] = "A";
                foreach (var ids in _Store.List("routes").Select(x => x["_Assets"].AsArray()))
                    for (var k = 0; k < ids.Count; k++) if ((int)ids[k] == from) ids[k] = to;
                foreach (var t in _Store.List("tasks").Where(t => I(t, "_AssetId") == from)) t["_AssetId"] = to;
                return J("Success");
            },
            ["LoadTasks"] = r => Arr(_Store.List("tasks").Where(t => r["freq"] == "" || S(t, "_Frequency") == r["freq"]).Select(t =>
            {
                var a = AssetView(_Store.Find("assets", "AssetId", I(t, "_AssetId")));
                var (days, name) = Freq[S(t, "_Frequency")];
                var due = Day(I(t, "_Due"));
                var o = Pick(a, "AssetTypeDescription", "LocationDescription", "BuildingName", "FloorName", "AreaName");
                o["AssetTagId"] = S(a, "TagId");
                o["TaskFrequencyName"] = name;
                o["StatusName"] = LastDone(I(a, "AssetId")) > due.AddDays(-days) ? "Complete" : due < DateTime.Today ? "Overdue" : "Not Started";
                o["DueDate"] = due.ToString("MM/dd/yyyy", Inv);
                return o;
            })),
            ["LoadRouteSchedules"] = r => Arr(_Store.List("routes").Select(rt =>
            {
                var ids = RouteAssets(rt);
                var done = ids.Count(id => LastDone(id) >= Day(I(rt, "_Start")));
                var o = Public(rt);
                o["RouteStartDate"] = Day(I(rt, "_Start")).ToString("s");
                o["RouteEndDate"] = Day(I(rt, "_End")).ToString("s");
                o["TotalAssetsToInspect"] = ids.Count;
                o["TotalAssetsInspected"] = done;
                o["Status"] = done == ids.Count ? "Complete" : Day(I(rt, "_End")) < DateTime.Today ? "Overdue" : done > 0 ? "In Progress" : "Not Started";
                return o;
            })),
            ["LoadRouteScheduleInspections"] = r =>
            {
                var rt = _Store.Find("routes", "RouteScheduleId", r["routeScheduleId"]);
                if (rt == null) return new JsonArray();
                return Arr(RouteAssets(rt).Select(id =>
                {
                    var a = AssetView(_Store.Find("assets", "AssetId", id));
                    var last = LastDone(id);
                    var done = last >= Day(I(rt, "_Start"));
                    var draft = _Store.List("inspections").Any(i => I(i, "AssetId") == id && S(i, "Complete") != "Y");
                    var o = Pick(a, "LocationDescription", "BuildingName", "FloorName", "AreaName");
                    o["AssetTagId"] = S(a, "TagId");
                    o["AssetName"] = S(a, "Name");
                    o["IsCompleted"] = done;
                    o["Status"] = done ? "Complete" : Day(I(rt, "_End")) < DateTime.Today ? "Overdue" : draft ? "In Progress" : "Not Started";
                    o["LastInspection"] = last == DateTime.MinValue ? "" : Fmt(last);
                    return o;
                }));
            },
            // The only reply that is plain text rather than JSON.
            ["LoadAssetInRoute"] = r =>
            {
                var rt = _Store.Find("routes", "RouteScheduleId", r["routeScheduleId"]);
                var a = _Store.List("assets").FirstOrDefault(x => Same(S(x, "TagId"), r["equipmentId"]));
                return rt != null && a != null && RouteAssets(rt).Contains(I(a, "AssetId")) ? "Yes" : "No";
            },
            ["GetActiveSafetyDocs"] = r => Arr(_Store.List("docs").Select(Public)),
        };
        foreach (var list in Lists) _Methods["Load" + list] = r => Arr(_Store.List(list).Select(Public));
    }

    public void Map(WebApplication app)
    {
        app.MapGet("/", () => "SafetyScan web service stand-in");
        app.MapMethods("/SafetyScan.asmx/{method}", new[] { "GET", "POST" }, Asmx);
        app.MapMethods("/SafetyDocs.asmx/{method}", new[] { "GET", "POST" }, Asmx);
        app.MapGet("/files/{name}", (string name) => _Store.Files.TryGetValue(name, out var b)
            ? Results.Bytes(b, name.EndsWith(".pdf") ? "application/pdf" : name.EndsWith(".png") ? "image/png" : "image/jpeg")
            : Results.NotFound());
        // Sign-in stand-in: the seed's single-sign-on user is signed in at once.
        app.MapGet("/common/oauth2/authorize", (string redirect_uri, string state) =>
        {
            // Only an empty redirect_uri is refused. The client id and the redirect address are
            // not checked against any registration, as an OAuth 2.0 authorization server would
            // check them.
            if (string.IsNullOrEmpty(redirect_uri)) return Results.BadRequest();
            var code = Guid.NewGuid().ToString("N");
            lock (_Store) _Store.Codes[code] = _Store.List("users").First(u => S(u, "_Login") == "sso");
            return Results.Redirect($"{redirect_uri}?code={code}&state={Uri.EscapeDataString(state ?? "")}");
        });
        app.MapPost("/common/oauth2/token", async (HttpContext c) =>
        {
            var f = await c.Request.ReadFormAsync();
            JsonObject u = null;
            lock (_Store)
            {
                // Only the code is checked here. Unlike an OAuth 2.0 token endpoint, this one
                // ignores client_id, redirect_uri and any code verifier, so a mismatch in them is
                // not rejected.
                if (f["grant_type"] == "authorization_code") _Store.Codes.Remove(f["code"].ToString(), out u);
                else if (f["grant_type"] == "refresh_token" && f["refresh_token"].ToString().StartsWith("rt."))
                    u = _Store.List("users").FirstOrDefault(x => S(x, "_Login") == "sso" && B64(S(x, "Email")) == f["refresh_token"].ToString()[3..]);
            }
            if (u == null) return Results.Text("{\"error\":\"invalid_grant\"}", "application/json", statusCode: 400);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new JsonObject
            {
                ["aud"] = f["client_id"].ToString(), ["iss"] = "https://sts.signin.example/", ["iat"] = now, ["exp"] = now + 3600,
                ["email"] = S(u, "Email"), ["upn"] = S(u, "Email"), ["preferred_username"] = S(u, "Email"), ["name"] = S(u, "FirstName") + " " + S(u, "LastName"),
            };
            // Signed with HS256 under a key held only by this process, whereas the real sign-in
            // service signs id tokens with RS256 keys it publishes. Because the key is new at each
            // start, id tokens from an earlier run fail the check in processloginToken.
            var signed = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + B64(claims.ToJsonString());
            return Results.Text(new JsonObject
            {
                ["token_type"] = "Bearer", ["expires_in"] = 3600,
                ["id_token"] = signed + "." + Sign(signed),
                ["access_token"] = Guid.NewGuid().ToString("N"),
                // A refresh token names its user, so it still works after the stand-in restarts.
                ["refresh_token"] = "rt." + B64(S(u, "Email")),
            }.ToJsonString(), "application/json");
        });
    }

    async Task Asmx(HttpContext c)
    {
        if (!_Methods.TryGetValue((string)c.Request.RouteValues["method"], out var handler))
        {
            c.Response.StatusCode = 404;
            return;
        }
        var r = new Req();
        foreach (var q in c.Request.Query) r.F[q.Key] = q.Value;
        if (c.Request.HasFormContentType)
        {
            var form = await c.Request.ReadFormAsync();
            foreach (var p in form) r.F[p.Key] = p.Value;
            foreach (var file in form.Files)
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                r.Files[file.Name] = ms.ToArray();
            }
        }
        string auth = c.Request.Headers.Authorization;
        object result;
        lock (_Store)
        {
            if (auth?.StartsWith("Bearer ") == true && !_Store.Sessions.TryGetValue(auth[7..].Trim(), out r.User)
                && !Open.Contains((string)c.Request.RouteValues["method"]))
            {
                c.Response.StatusCode = 401;
                return;
            }
            result = handler(r);
        }
        var text = result is JsonNode n ? n.ToJsonString().Replace("\"~/", $"\"{c.Request.Scheme}://{c.Request.Host}/") : (string)result;
        c.Response.ContentType = "text/xml; charset=utf-8";
        await c.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">"
            + text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</string>");
    }

    object StepTwo(Req r)
    {
        var u = UserByName(r["username"]);
        if (u == null || S(u, "_Login") != "" || S(u, "Password") != r["password"]) return Reply("Invalid");
        if (S(u, "_Status") != "") return Reply(S(u, "_Status"));
        var uuid = r["uuid"];
        if (!Known(u, uuid))
        {
            // A device without an id yet gets one; an unknown device keeps its own. The access code registers it
            // under an id that names its user, so it still works after the stand-in restarts.
            var fresh = uuid == "" || uuid == "xxxxxx";
            if (r["accessCode"] == "") return Reply(fresh ? "New Device" : "Invalid UUID", fresh ? NewUuid() : uuid);
            if (r["accessCode"] != S(u, "_AccessCode")) return Reply("Invalid Access Code");
            uuid = "dev." + B64(S(u, "Email"));
        }
        return Arr(SignedIn(u, uuid));
    }

    object LoadInspection(Req r)
    {
        var cl = _Store.Find("checklists", "c", r["checklistId"]);
        if (cl == null) return new JsonArray();
        // An unfinished inspection of this asset and checklist by this user is continued.
        var i = _Store.List("inspections").FirstOrDefault(x => S(x, "AssetId") == r["assetId"] && S(x, "ChecklistId") == r["checklistId"]
            && S(x, "UserId") == Uid(r) && S(x, "Complete") != "Y");
        if (i == null) _Store.Root["inspections"].AsArray().Add(i = new JsonObject
        {
            ["InspectionId"] = _Store.NextId(), ["AssetId"] = r.Int("assetId"), ["ChecklistId"] = r.Int("checklistId"), ["UserId"] = Uid(r),
            ["Date"] = DateTime.Now.ToString("s"), ["Complete"] = "N", ["Answers"] = new JsonArray(),
        });
        return Arr(cl["_Items"].AsArray().Select(q =>
        {
            var o = Public(q.AsObject());
            var a = Answers(i).FirstOrDefault(x => I(x, "CheckListItemId") == I(q, "CheckListItemId"));
            o["AssetId"] = I(i, "AssetId");
            o["InspectionId"] = I(i, "InspectionId");
            o["ChecklistName"] = S(cl, "cn");
            o["InspectionItemId"] = a == null ? "0" : S(a, "InspectionItemId");
            if (a != null)
            {
                o["ItemOptionValue"] = S(a, "ItemOptionValue");
                o["ItemValue"] = S(a, "ItemValue");
                o["FailedFlag"] = S(a, "Fail");
                o["MonitorFlag"] = S(a, "MonitorItem");
                o["CorrectedImmediately"] = S(a, "ImmediatelyCorrected");
                o["Notes"] = S(a, "Notes");
            }
            return o;
        }));
    }

    object AddInspection(Req r)
    {
        var i = _Store.Find("inspections", "InspectionId", r["inspectionId"]);
        if (i == null) return J("");
        var answers = i["Answers"].AsArray();
        var id = "";
        foreach (var sent in JsonNode.Parse(r["json"]).AsArray())
        {
            // One answer per checklist item: a resend replaces it and keeps its id.
            var a = sent.DeepClone().AsObject();
            var old = answers.FirstOrDefault(x => I(x, "CheckListItemId") == I(a, "CheckListItemId"));
            a["InspectionItemId"] = id = old == null ? _Store.NextId().ToString() : S(old, "InspectionItemId");
            answers.Remove(old);
            answers.Add(a);
        }
        if (r["complete"] == "Y")
        {
            i["Complete"] = "Y";
            i["Date"] = DateTime.Now.ToString("s");
        }
        return J(id);
    }

    object UpdateAsset(Req r)
    {
        var id = r.Int("assetId");
        if (r["assetName"].Trim() == "" || r["assetTagId"].Trim() == "") return J("Name and Tag ID are required.");
        if (_Store.List("assets").Any(x => Same(S(x, "TagId"), r["assetTagId"]) && I(x, "AssetId") != id)) return J($"Tag ID {r["assetTagId"].Trim()} is already in use.");
        var a = id == 0 ? new JsonObject { ["AssetId"] = _Store.NextId(), ["PictureFileName"] = "" } : _Store.Find("assets", "AssetId", id);
        if (a == null) return J("Asset not found");
        if (id == 0) _Store.Root["assets"].AsArray().Add(a);
        foreach (var (field, key, isInt) in AssetForm) a[field] = isInt ? r.Int(key) : key == "assetTagId" ? r[key].Trim() : r[key];
        a["Latitude"] = Dbl(r["lat"]);
        a["Longitude"] = Dbl(r["lon"]);
        return J("Success");
    }

    // Helpers
    JsonObject UserByName(string name) =>
        name.Trim() == "" ? null : _Store.List("users").FirstOrDefault(u => Same(S(u, "UserName"), name) || Same(S(u, "Email"), name));

    static JsonArray Devices(JsonObject u) => (u["_Devices"] ??= new JsonArray()).AsArray();

    static bool Known(JsonObject u, string uuid) => uuid == "dev." + B64(S(u, "Email")) || Devices(u).Any(d => d.ToString() == uuid);

    JsonObject SignedIn(JsonObject u, string uuid)
    {
        var o = Public(u);
        o["UserId"] = S(u, "ScanUserId");
        o["UUID"] = uuid;
        o["TabletUUID"] = uuid;
        o["SessionToken"] = _Store.NewSession(u);
        return o;
    }

    static JsonArray Reply(string userId, string uuid = null) =>
        Arr(new JsonObject { ["UserId"] = userId, ["UUID"] = uuid, ["TabletUUID"] = uuid });

    string Uid(Req r) => r.User != null ? S(r.User, "ScanUserId") : r["userId"];

    JsonObject AssetView(JsonObject a)
    {
        var o = Public(a);
        foreach (var (field, list, v, t, idField) in Names) o[field] = S(_Store.Find(list, v, S(a, idField)), t);
        return o;
    }

    IEnumerable<JsonObject> Done() => _Store.List("inspections").Where(i => S(i, "Complete") == "Y");

    DateTime LastDone(int assetId) => Done().Where(i => I(i, "AssetId") == assetId).Select(Date).DefaultIfEmpty(DateTime.MinValue).Max();

    string Inspector(JsonObject i) => _Store.Find("users", "ScanUserId", S(i, "UserId")) is { } u ? S(u, "FirstName") + " " + S(u, "LastName") : "";

    static List<int> RouteAssets(JsonObject rt) => rt["_Assets"].AsArray().Select(x => (int)x).ToList();

    static JsonArray Answers(JsonObject i) => i["Answers"].AsArray();

    static JsonObject Item(JsonObject cl, JsonNode a) => cl?["_Items"].AsArray().FirstOrDefault(q => I(q, "CheckListItemId") == I(a, "CheckListItemId"))?.AsObject();

    static string Response(JsonObject q, JsonNode a) => I(q, "QuestionTypeId") switch
    {
        1 => S(a, "ItemOptionValue") switch { "P" => "Yes", "F" => "No", _ => "" },
        4 => S(a, "ItemValue") == "" ? "" : (S(a, "ItemValue") + " " + S(q, "ItemUnitOfMeasure")).Trim(),
        _ => S(a, "ItemOptionValue"),
    };

    static JsonObject Pick(JsonObject o, params string[] keys) => new(keys.Select(k => KeyValuePair.Create(k, o[k]?.DeepClone())));

    static DateTime Date(JsonObject i) => DateTime.Parse(S(i, "Date"), Inv);

    static string Fmt(DateTime d) => d.ToString("MM/dd/yyyy h:mm tt", Inv);

    static string YesNo(bool b) => b ? "Yes" : "No";

    static int I(JsonNode n, string key) => int.TryParse(S(n, key), out var v) ? v : 0;

    static double Dbl(string s) => double.TryParse(s.Replace(',', '.'), NumberStyles.Float, Inv, out var v) ? v : 0;

    static bool Same(string a, string b) => string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

    static JsonNode J(string s) => JsonValue.Create(s);

    static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());

    static JsonArray Arr(JsonNode one) => new(one);

    static string NewUuid() => Guid.NewGuid().ToString();

    string SaveFile(byte[] bytes, string name)
    {
        _Store.Files[name] = bytes;
        return "~/files/" + name;
    }

    static string B64(string s) => B64(Encoding.UTF8.GetBytes(s));

    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    // The sign-in stand-in's key for its id tokens, new at each start of the process.
    static readonly byte[] SigningKey = RandomNumberGenerator.GetBytes(32);

    static string Sign(string headerAndClaims) => B64(HMACSHA256.HashData(SigningKey, Encoding.UTF8.GetBytes(headerAndClaims)));

    static string FromB64(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Encoding.UTF8.GetString(Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')));
    }
}
