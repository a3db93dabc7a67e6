// Stands in for the staffing agency's servers: the in-memory state of the replacement back end,
// seeded from seed.json beside the program, plus the JSON helpers and the wire shapes that several
// API areas share (worksites, schedules, names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace StaffingApiServer
{
    public sealed class Store
    {
        public readonly JsonObject Root;
        public readonly SemaphoreSlim Gate = new(1, 1);

        /// <summary>Seed dates are written relative to today: "@3 07:00" is 07:00 three days
        /// from now, "@-2" is midnight two days ago, "@-2 date" is the bare yyyy-MM-dd.</summary>
        static readonly Regex DayToken = new(@"^@([+-]?\d+)(?: (\d{1,2}):(\d{2}))?( date)?$");

        public Store(string seedPath)
        {
            Root = (JsonObject)Expand(JsonNode.Parse(File.ReadAllText(seedPath)));
            foreach (var tc in A("Timecards").OfType<JsonObject>().ToList())
                A("Timecards")[A("Timecards").IndexOf(tc)] = ScheduleApi.BuildTimecard(this, tc, null);
        }

        static JsonNode Expand(JsonNode n)
        {
            switch (n)
            {
                case JsonObject o:
                    foreach (var k in o.Select(p => p.Key).ToList()) o[k] = Expand(o[k]?.DeepClone());
                    return o;
                case JsonArray a:
                    for (int i = 0; i < a.Count; i++) a[i] = Expand(a[i]?.DeepClone());
                    return a;
                case JsonValue v when v.TryGetValue(out string s) && DayToken.Match(s) is { Success: true } m:
                    var d = DateTime.Today.AddDays(int.Parse(m.Groups[1].Value));
                    if (m.Groups[4].Success) return Day(d);
                    if (m.Groups[2].Success) d = d.AddHours(int.Parse(m.Groups[2].Value)).AddMinutes(int.Parse(m.Groups[3].Value));
                    return Local(d);
                default:
                    return n;
            }
        }

        public JsonArray A(string name) => (Root[name] as JsonArray) ?? (JsonArray)(Root[name] = new JsonArray());
        public JsonObject O(string name) => (Root[name] as JsonObject) ?? (JsonObject)(Root[name] = new JsonObject());
        public IEnumerable<JsonObject> All(string name) => A(name).OfType<JsonObject>();
        public JsonObject Find(string name, string key, int? id) => id == null ? null : All(name).FirstOrDefault(o => o.Int(key) == id);

        public int NextId()
        {
            var id = Root.Int("NextId") ?? 20000;
            Root["NextId"] = id + 1;
            return id;
        }

        /// <summary>File contents (photos, documents) kept base64 under a key in "Blobs".</summary>
        public byte[] Blob(string key) => key != null && O("Blobs").Str(key) is { } b ? Convert.FromBase64String(b) : null;
        public string PutBlob(string key, byte[] bytes) { O("Blobs")[key] = Convert.ToBase64String(bytes); return key; }

        public JsonObject Profile => O("Profile");
        public int ProfileId => Profile.Int("ProfileId") ?? 0;
        public JsonObject Worksite(int? id) => Find("Worksites", "WorksiteId", id);
        public JsonObject Client(int? id) => Find("Clients", "ClientId", id);
        public JsonObject Branch(int? id) => Find("Branches", "BranchId", id);
        public JsonObject Area(int? id) => Find("Areas", "AreaId", id);
        public JsonObject Class(int? id) => Find("Classes", "Id", id);
        public JsonObject Order(int? id) => Find("Orders", "OrderId", id);
        public int? ClientIdOf(JsonObject order) => Worksite(order.Int("WorksiteId"))?.Int("ClientId");
        public string NurseName => $"{Profile["Name"].Str("First")} {Profile["Name"].Str("Last")}";

        // ---- wire dates: wall-clock values without an offset, UTC ones with Z, pay dates bare ----
        public static string Local(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        public static string Utc(DateTime local) => DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        public static string Day(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>Reads a date the client sent (UTC with Z, with an offset, or no zone at all)
        /// as local wall-clock time.</summary>
        public static DateTime? ParseDate(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var o)
                && (s.EndsWith("Z", StringComparison.OrdinalIgnoreCase) || Regex.IsMatch(s, @"[+-]\d{2}:?\d{2}$")))
                return o.LocalDateTime;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
        }

        /// <summary>Straight-line miles between two points (haversine).</summary>
        public static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double r(double x) => x * Math.PI / 180;
            var a = Math.Pow(Math.Sin(r(lat2 - lat1) / 2), 2) + Math.Cos(r(lat1)) * Math.Cos(r(lat2)) * Math.Pow(Math.Sin(r(lon2 - lon1) / 2), 2);
            return Math.Round(3958.8 * 2 * Math.Asin(Math.Sqrt(a)), 1);
        }

        public double MilesFromHome(JsonObject worksite) => Miles(Profile.Dbl("HomeLatitude") ?? 0, Profile.Dbl("HomeLongitude") ?? 0,
            worksite.Dbl("GeoLatitude") ?? 0, worksite.Dbl("GeoLongitude") ?? 0);

        // ---- shared wire shapes ----

        public JsonObject AreaDto(int? id) => Area(id) is { } a ? new JsonObject { ["AreaName"] = a.Str("AreaName"), ["AreaId"] = a.Int("AreaId"), ["AreaCode"] = a.Str("AreaCode") } : null;

        public JsonObject ClassificationDto(int? id) => Class(id) is { } c ? new JsonObject
        {
            ["ProfessionalClassificationName"] = c.Str("Name"),
            ["ProfessionalClassificationId"] = c.Int("Id"),
            ["ProfessionalClassificationCode"] = c.Str("Code")
        } : null;

        /// <summary>WorksiteDto: address, geo point, account and the timecard options of a site.</summary>
        public JsonObject WorksiteDto(JsonObject w)
        {
            var dto = (JsonObject)w.DeepClone();
            dto.Remove("RequiredDocuments");
            dto["ClientName"] = Client(w.Int("ClientId"))?.Str("ClientName");
            return dto;
        }

        /// <summary>The Worksite model as the app caches it inside a timecard.</summary>
        public JsonObject WorksiteModel(JsonObject w) => new JsonObject
        {
            ["WorksiteId"] = w.Int("WorksiteId"),
            ["WorksiteName"] = w.Str("WorksiteName"),
            ["Address"] = new JsonObject
            {
                ["Address1"] = w.Str("AddressLine1"), ["Address2"] = w.Str("AddressLine2"), ["City"] = w.Str("City"),
                ["State"] = w.Str("State"), ["Zip"] = w.Str("Zip"), ["GeoLatitude"] = w.Dec("GeoLatitude"), ["GeoLongitude"] = w.Dec("GeoLongitude")
            },
            ["AccountNumber"] = w.Int("AccountNumber"),
            ["AltTimecardFlag"] = w.Bool("AltTimecardFlag") ?? false,
            ["AltTimecardMessage"] = w.Str("AltTimecardMessage"),
            ["CostCenters"] = new JsonArray(w.Get("CostCenters")?.AsArray().OfType<JsonObject>().Select(c => (JsonNode)new JsonObject
            {
                ["Name"] = c.Str("CostCenterName"), ["Id"] = c.Int("CostCenterId"), ["Code"] = c.Str("CostCenterCode")
            }).ToArray() ?? Array.Empty<JsonNode>()),
            ["DisclosureID"] = w.Int("DisclosureID"),
            ["TimeEntryMealBreakPolicyID"] = w.Int("TimeEntryMealBreakPolicyID"),
            ["EnableClockInOut"] = w.Bool("EnableClockInOut"),
            ["MaxClockInDistanceMiles"] = w.Dec("MaxClockInDistanceMiles")
        };

        public static int ShiftIdAt(DateTime start) => start.Hour >= 5 && start.Hour < 12 ? 1 : start.Hour >= 12 && start.Hour < 18 ? 2 : 3;

        /// <summary>ScheduleDto from a stored schedule: the shift with its worksite, client, branch,
        /// unit and classification, in local and UTC time.</summary>
        public JsonObject ScheduleDto(JsonObject s)
        {
            var w = Worksite(s.Int("WorksiteId")) ?? new JsonObject();
            var c = Client(w.Int("ClientId")) ?? new JsonObject();
            var b = Branch(w.Int("BranchId")) ?? new JsonObject();
            var start = s.Date("Start").Value;
            var end = start.AddHours((double)(s.Dec("Hours") ?? 8));
            var shiftId = ShiftIdAt(start);
            var cc = w.Get("CostCenters")?.AsArray().OfType<JsonObject>().FirstOrDefault(x => x.Int("CostCenterId") == s.Int("CostCenterId"));
            return new JsonObject
            {
                ["Area"] = new JsonArray(AreaDto(s.Int("AreaId")) ?? new JsonObject { ["AreaName"] = "", ["AreaId"] = 0, ["AreaCode"] = "" }),
                ["BranchId"] = b.Int("BranchId") ?? 0,
                ["BranchNumber"] = b.Str("BranchNumber"),
                ["BranchType"] = b.Str("BranchType"),
                ["BranchPhone"] = b.Str("BranchPhone"),
                ["BranchLocalPhone"] = b.Str("BranchLocalPhone"),
                ["BypassSupervisorSignatureInd"] = w.Bool("BypassSupervisorSignatureInd"),
                ["Classifications"] = new JsonArray(ClassificationDto(s.Int("ClassId"))),
                ["ClientId"] = c.Int("ClientId") ?? 0,
                ["ClientName"] = c.Str("ClientName"),
                ["MspClientInd"] = c.Bool("MspClientInd"),
                ["Guid"] = new Guid(s.Int("ScheduleId").Value, 0, 0, new byte[8]).ToString(),
                ["ProfileId"] = ProfileId,
                ["ScheduleId"] = s.Int("ScheduleId"),
                ["OrderId"] = s.Int("OrderId"),
                ["ShiftId"] = shiftId,
                ["ShiftCode"] = All("Shifts").FirstOrDefault(x => x.Int("Id") == shiftId)?.Str("Code"),
                ["StartDateTime"] = Local(start),
                ["StartDateTimeUtc"] = Utc(start),
                ["EndDateTime"] = Local(end),
                ["EndDateTimeUtc"] = Utc(end),
                ["TimecardRecievedDateTime"] = s.Str("TimecardReceived"),
                ["TimeZoneCode"] = b.Str("TimeZoneCode"),
                ["WorksiteId"] = w.Int("WorksiteId") ?? 0,
                ["CostCenterCd"] = cc?.Str("CostCenterCode"),
                ["MainAccountNumber"] = w.Int("AccountNumber"),
                ["WinningAreaID"] = s.Int("AreaId"),
                ["WinningClassID"] = s.Int("ClassId"),
                ["ClockIn"] = s.Str("ClockIn"),
                ["ClockInDistance"] = s.Dec("ClockInDistance"),
                ["ClockOut"] = s.Str("ClockOut")
            };
        }

        public static (DateTime start, DateTime end) Span(JsonObject s)
        {
            var start = s.Date("Start").Value;
            return (start, start.AddHours((double)(s.Dec("Hours") ?? 8)));
        }

        /// <summary>The nurse's schedule that overlaps the given time, if any.</summary>
        public JsonObject Overlapping(DateTime start, DateTime end) =>
            All("Schedules").FirstOrDefault(s => { var (a, b) = Span(s); return a < end && start < b; });

        /// <summary>Adds a schedule to the nurse's calendar and returns it.</summary>
        public JsonObject AddSchedule(int? orderId, int worksiteId, int? areaId, int? classId, int? costCenterId, DateTime start, decimal hours)
        {
            var s = new JsonObject
            {
                ["ScheduleId"] = NextId(), ["OrderId"] = orderId, ["WorksiteId"] = worksiteId, ["AreaId"] = areaId,
                ["ClassId"] = classId, ["CostCenterId"] = costCenterId, ["Start"] = Local(start), ["Hours"] = hours
            };
            A("Schedules").Add(s);
            return s;
        }
    }

    /// <summary>Case-insensitive reads of the JSON the app sends (Json.NET writes PascalCase, the
    /// server must not depend on the case) and of the stored records.</summary>
    public static class J
    {
        public static JsonNode Get(this JsonNode n, string key)
        {
            if (n is not JsonObject o) return null;
            if (o.TryGetPropertyValue(key, out var v)) return v;
            return o.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
        }

        public static string Str(this JsonNode n, string key) => n.Get(key) is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;

        public static int? Int(this JsonNode n, string key) => n.Get(key) is JsonValue v
            ? (v.TryGetValue(out int i) ? i : v.TryGetValue(out long l) ? (int)l : v.TryGetValue(out double d) ? (int)d
               : v.TryGetValue(out string s) && int.TryParse(s, out var p) ? p : null) : null;

        public static decimal? Dec(this JsonNode n, string key) => n.Get(key) is JsonValue v
            ? (v.TryGetValue(out decimal m) ? m : v.TryGetValue(out string s) && decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var p) ? p : null) : null;

        public static double? Dbl(this JsonNode n, string key) => n.Dec(key) is { } d ? (double)d : null;

        public static bool? Bool(this JsonNode n, string key) => n.Get(key) is JsonValue v
            ? (v.TryGetValue(out bool b) ? b : v.TryGetValue(out string s) && bool.TryParse(s, out var p) ? p : null) : null;

        public static DateTime? Date(this JsonNode n, string key) => Store.ParseDate(n.Str(key));

        public static List<int> Ints(this JsonNode n, string key) => n.Get(key) is JsonArray a
            ? a.Select(x => x is JsonValue v ? (v.TryGetValue(out int i) ? i : v.TryGetValue(out string s) && int.TryParse(s, out var p) ? p : (int?)null) : null)
               .Where(x => x != null).Select(x => x.Value).ToList()
            : new List<int>();

        public static List<string> Strs(this JsonNode n, string key) => n.Get(key) is JsonArray a
            ? a.OfType<JsonValue>().Select(v => v.TryGetValue(out string s) ? s : v.ToJsonString()).ToList() : new List<string>();

        /// <summary>The first object, at the top or nested under any key but Metadata, that holds the
        /// key: the app's wrapper DTOs put their payload flat or one level down.</summary>
        public static JsonObject Holder(this JsonNode n, string key)
        {
            if (n is not JsonObject o) return null;
            if (o.Get(key) != null) return o;
            foreach (var p in o.Where(p => !string.Equals(p.Key, "Metadata", StringComparison.OrdinalIgnoreCase)))
                if (Holder(p.Value, key) is { } h) return h;
            return null;
        }

        public static JsonArray Arr(this IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
    }
}
