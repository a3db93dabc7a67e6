// Stands in for the staffing agency's servers: jobs (per-diem, contract and direct-hire orders):
// searches filtered by the app's criteria, saved searches and their filter options, submittals,
// applying to a contract or direct-hire order and booking a per-diem shift.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StaffingApiServer
{
    public static class OrderApi
    {
        static readonly string[] PostOrPut = { "POST", "PUT" };
        static readonly string[] TypeNames = { "", "Per Diem", "Contract", "Direct Hire" };
        static readonly string[] ListKeys = { "Areas", "Classes", "DaysOfTheWeek", "Facilities", "WorkSites", "Shifts" };

        public static void Map(WebApplication app, Store s)
        {
            const string emp = "employee/api/";

            app.MapGet(emp + "orderproposals", (HttpContext ctx) =>
            {
                var proposed = s.All("Proposals").Select(p => s.Order(p.Int("OrderId"))).Where(o => o != null).ToList();
                return Reply.Json(new JsonObject
                {
                    ["ContractOrders"] = proposed.Where(o => o.Int("OrderTypeId") == 2).Select(o => ContractItem(s, o)).Arr(),
                    ["DirectHireOrders"] = proposed.Where(o => o.Int("OrderTypeId") == 3).Select(o => DirectHireItem(s, o)).Arr(),
                    ["PerDiemMatchOrders"] = s.All("Orders").Where(o => o.Int("OrderTypeId") == 1 && o.Int("AssignedProfileId") == ctx.Pid() && o.Date("Start") >= DateTime.Today)
                        .OrderBy(o => o.Date("Start")).Select(o => PerDiemItem(s, o)).Arr()
                });
            });

            app.MapGet(emp + "savedsearches", () => Reply.Json(new JsonObject
            {
                ["SavedSearches"] = s.All("SavedSearches").Select(x => new JsonObject
                {
                    ["SavedSearchId"] = x.Int("Id"), ["Name"] = x.Str("Name"),
                    ["OrderIds"] = Search(s, x.Int("OrderTypeId") ?? 1, x).Select(o => (JsonNode)o.Int("OrderId")).Arr(),
                    ["OrderType"] = TypeNames[x.Int("OrderTypeId") ?? 1], ["Alert"] = (x.Int("Frequency") ?? 0) > 0
                }).Arr()
            }));

            app.MapPost(emp + "savedsearches", async Task<IResult> (HttpContext ctx) => SaveSearch(s, await ctx.Body() as JsonObject, null));
            app.MapPut(emp + "savedsearches", async (HttpContext ctx) =>
            {
                var body = await ctx.Body() as JsonObject;
                var id = body?.Int("Id") ?? body?.Int("SavedOrderSearchId") ?? body?.Int("SavedSearchId");
                var existing = s.Find("SavedSearches", "Id", id);
                return existing == null ? Reply.Error(404, "The saved search was not found.") : SaveSearch(s, body, existing);
            });
            app.MapDelete(emp + "savedsearches/{id:int}", (int id) =>
            {
                var existing = s.Find("SavedSearches", "Id", id);
                if (existing == null) return Reply.Error(404, "The saved search was not found.");
                s.A("SavedSearches").Remove(existing);
                return Reply.Ok();
            });

            app.MapGet(emp + "perdiemfilters", () => Reply.Json(new JsonObject { ["PerDiemFilter"] = Filter(s, 1, null) }));
            app.MapGet(emp + "contractfilter", () => Reply.Json(new JsonObject { ["ContractFilter"] = Filter(s, 2, null) }));
            app.MapGet(emp + "directhirefilter", () => Reply.Json(new JsonObject { ["DirectHireFilter"] = Filter(s, 3, null) }));
            foreach (var (path, key, type) in new[] { ("perdiemsavedsearches", "PerDiemSavedSearches", 1), ("contractsavedsearches", "ContractSavedSearches", 2), ("directhiresavedsearches", "DirectHireSavedSearches", 3) })
                app.MapGet(emp + path + "/{id:int}", (int id) => s.Find("SavedSearches", "Id", id) is { } saved && saved.Int("OrderTypeId") == type
                    ? Reply.Json(new JsonObject { [key] = Filter(s, type, saved) }) : Reply.Error(404, "The saved search was not found."));

            // Per diem: grouped by availability when AvailabilityRequired, else one group without an id.
            app.MapGet(emp + "perdiem", (HttpContext ctx) =>
            {
                var filter = Criteria(s, Query(ctx));
                if (filter.Bool("AvailabilityRequired") == true)
                {
                    var ids = filter.Ints("AvailabilityIds");
                    return Reply.Json(s.All("Availabilities").Where(a => a.Bool("Negative") != true && ScheduleApi.Span(a).end > DateTime.Now && (ids.Count == 0 || ids.Contains(a.Int("AvailabilityId") ?? 0)))
                        .OrderBy(a => a.Date("Start")).Select(a => (a, m: MatchesFor(s, a, filter))).Where(x => x.m.Count > 0)
                        .Select(x => new JsonObject
                        {
                            ["AllDayInd"] = x.a.Bool("AllDay") ?? false, ["AvailabilityId"] = x.a.Int("AvailabilityId"), ["StartDateTime"] = x.a.Str("Start"),
                            ["EndDateTime"] = x.a.Str("End"), ["NegativeInd"] = false, ["Note"] = x.a.Str("Note"), ["Matches"] = x.m
                        }).Arr());
                }
                var matches = Ranked(s, Search(s, 1, filter));
                return Reply.Json(new JsonArray(new JsonObject
                {
                    ["AllDayInd"] = false, ["AvailabilityId"] = null, ["StartDateTime"] = Store.Local(DateTime.Today),
                    ["EndDateTime"] = Store.Local(DateTime.Today.AddDays(60)), ["NegativeInd"] = false, ["Note"] = null, ["Matches"] = matches
                }));
            });
            app.MapGet(emp + "contract", (HttpContext ctx) => Reply.Json(Search(s, 2, Criteria(s, Query(ctx))).Select(o => ContractItem(s, o)).Arr()));
            app.MapGet(emp + "directHire", (HttpContext ctx) => Reply.Json(Search(s, 3, Criteria(s, Query(ctx))).Select(o => DirectHireItem(s, o)).Arr()));

            app.MapMethods(emp + "orders/{orderId:int}/propose", PostOrPut, async (HttpContext ctx, int orderId) => Attach(s, ctx, orderId, await ctx.Body()));
            app.MapMethods(emp + "orders/{orderId:int}/match", PostOrPut, async (HttpContext ctx, int orderId) => Attach(s, ctx, orderId, await ctx.Body()));
        }

        /// <summary>Applies to a contract or direct-hire order, or books a per-diem shift (which
        /// then shows on the calendar).</summary>
        static IResult Attach(Store s, HttpContext ctx, int orderId, JsonNode body)
        {
            var order = s.Order(orderId);
            if (order == null) return Reply.Error(404, "The job was not found.");
            if (order.Int("OrderTypeId") != 1)
            {
                if (s.Find("Proposals", "OrderId", orderId) != null) return Reply.Error(409, "You have already applied for this job.");
                if (order.Int("Status") != 1) return Reply.Error(409, "This job is no longer open.");
                s.A("Proposals").Add(new JsonObject { ["OrderId"] = orderId, ["Status"] = 2, ["ProposedOn"] = Store.Local(DateTime.Now), ["Comment"] = body.Str("Comment") });
                return Reply.Json(new JsonObject { ["Success"] = true });
            }
            var start = order.Date("Start").Value;
            var end = start.AddHours((double)(order.Dec("Hours") ?? 8));
            if (order.Int("Status") != 1 || start <= DateTime.Now) return Reply.Error(409, "This shift is no longer available.");
            if (s.Overlapping(start, end) != null) return Reply.Error(409, "You already have a shift at that time.");
            order["Status"] = 3;
            order["AssignedProfileId"] = ctx.Pid();
            var schedule = s.AddSchedule(orderId, order.Int("WorksiteId").Value, order.Ints("AreaIds").FirstOrDefault(), order.Ints("ClassIds").FirstOrDefault(),
                order.Int("CostCenterId"), start, order.Dec("Hours") ?? 8);
            return Reply.Json(new JsonObject { ["Success"] = true, ["ScheduleId"] = schedule.Int("ScheduleId") });
        }

        /// <summary>The raw JSON after q= (the app does not URL-encode it): percent-decoded only,
        /// a '+' stays a '+'.</summary>
        static JsonNode Query(HttpContext ctx)
        {
            var raw = ctx.Request.QueryString.Value ?? "";
            var at = raw.IndexOf("?q=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) at = raw.IndexOf("&q=", StringComparison.OrdinalIgnoreCase);
            return at < 0 ? new JsonObject() : JsonNode.Parse(Uri.UnescapeDataString(raw.Substring(at + 3)));
        }

        /// <summary>The search criteria: a saved search's own criteria fill whatever the request
        /// leaves empty.</summary>
        static JsonObject Criteria(Store s, JsonNode q)
        {
            var c = q as JsonObject ?? new JsonObject();
            var saved = s.Find("SavedSearches", "Id", c.Int("SavedSearchID") ?? c.Int("SavedSearchId"));
            if (saved == null) return c;
            var merged = (JsonObject)c.DeepClone();
            foreach (var k in ListKeys.Append("States")) if (c.Strs(k).Count == 0) merged[k] = saved.Get(k)?.DeepClone();
            foreach (var k in new[] { "DistanceInMiles", "City" }) if (c.Get(k) == null || c.Str(k) == "") merged[k] = saved.Get(k)?.DeepClone();
            return merged;
        }

        /// <summary>Open orders of one type that meet the criteria; per-diem ones only if they
        /// start later and fit around the nurse's shifts.</summary>
        public static List<JsonObject> Search(Store s, int type, JsonNode c)
        {
            var orderIds = c.Strs("OrderIds");
            var classes = c.Ints("Classes").Count > 0 ? c.Ints("Classes") : s.Profile.Ints("ClassIds");
            var city = c.Str("City")?.Split(',')[0].Trim();
            DateTime? from = c.Date("StartDate") ?? c.Date("FromDate"), to = c.Date("EndDate") ?? c.Date("ToDate");
            return s.All("Orders").Where(o =>
            {
                if (o.Int("OrderTypeId") != type) return false;
                var w = s.Worksite(o.Int("WorksiteId"));
                var start = o.Date("Start") ?? DateTime.MinValue;
                var shifts = type == 1 ? new List<int> { Store.ShiftIdAt(start) } : o.Ints("ShiftIds");
                bool any(string key, IEnumerable<int> have) => c.Ints(key).Count == 0 || c.Ints(key).Intersect(have).Any();
                return w != null
                    && (type != 1 ? o.Int("Status") == 1 : o.Int("Status") == 1 && start > DateTime.Now && s.Overlapping(start, start.AddHours((double)(o.Dec("Hours") ?? 8))) == null)
                    && (orderIds.Count == 0 || orderIds.Contains(o.Int("OrderId").ToString()))
                    && o.Ints("ClassIds").Intersect(classes).Any()
                    && any("Areas", o.Ints("AreaIds")) && any("Facilities", new[] { w.Int("ClientId") ?? 0 }) && any("WorkSites", new[] { w.Int("WorksiteId") ?? 0 })
                    && any("Shifts", shifts) && (type != 1 || any("DaysOfTheWeek", new[] { (int)start.DayOfWeek }))
                    && (c.Int("DistanceInMiles") is not { } miles || s.MilesFromHome(w) <= miles)
                    && (string.IsNullOrEmpty(city) || string.Equals(w.Str("City"), city, StringComparison.OrdinalIgnoreCase))
                    && (c.Strs("States").Count == 0 || c.Strs("States").Contains(w.Str("State"), StringComparer.OrdinalIgnoreCase))
                    && (from == null || start.Date >= from.Value.Date) && (to == null || start.Date <= to.Value.Date);
            }).OrderBy(o => o.Date("Start")).ToList();
        }

        /// <summary>Open per-diem shifts inside an availability (none for "not available").</summary>
        public static JsonArray MatchesFor(Store s, JsonObject availability, JsonNode filter)
        {
            if (availability.Bool("Negative") == true) return new JsonArray();
            var (start, end) = ScheduleApi.Span(availability);
            return Ranked(s, Search(s, 1, filter ?? new JsonObject()).Where(o =>
                o.Date("Start") >= start && o.Date("Start").Value.AddHours((double)(o.Dec("Hours") ?? 8)) <= end), availability.Int("AvailabilityId"));
        }

        /// <summary>Per-diem result items, the best one (preferred unit, then nearest, then best
        /// paid) flagged.</summary>
        static JsonArray Ranked(Store s, IEnumerable<JsonObject> orders, int? availabilityId = null)
        {
            var items = orders.Select(o => PerDiemItem(s, o, availabilityId)).ToList();
            var best = items.OrderByDescending(i => i.Bool("IsMatchPreference")).ThenBy(i => i.Dbl("WorksiteDistance")).ThenByDescending(i => i.Dec("HourlyRate")).FirstOrDefault();
            if (best != null) best["IsBestMatchingOrder"] = true;
            return items.Arr();
        }

        static JsonObject PerDiemItem(Store s, JsonObject o, int? availabilityId = null)
        {
            var w = s.Worksite(o.Int("WorksiteId"));
            var start = o.Date("Start").Value;
            var area = s.Area(o.Ints("AreaIds").FirstOrDefault());
            var cls = s.Class(o.Ints("ClassIds").FirstOrDefault());
            var lastWorked = s.All("Schedules").Where(x => x.Int("WorksiteId") == w.Int("WorksiteId") && x.Date("Start") < DateTime.Now).Select(x => x.Date("Start")).Max();
            return new JsonObject
            {
                ["OrderId"] = o.Int("OrderId"), ["BranchId"] = w.Int("BranchId"), ["ClientId"] = w.Int("ClientId"), ["ClientName"] = s.Client(w.Int("ClientId"))?.Str("ClientName"),
                ["WorksiteId"] = w.Int("WorksiteId"), ["WorksiteName"] = w.Str("WorksiteName"), ["WorksiteAddress"] = w.Str("AddressLine1"),
                ["City"] = w.Str("City"), ["State"] = w.Str("State"), ["WorksiteDistance"] = s.MilesFromHome(w),
                ["WorksiteLatitude"] = w.Dbl("GeoLatitude"), ["WorksiteLongitude"] = w.Dbl("GeoLongitude"),
                ["AreaId"] = area?.Int("AreaId"), ["AreaName"] = area?.Str("AreaName"), ["ClassId"] = cls?.Int("Id"), ["ClassName"] = cls?.Str("Code"),
                ["StartDateTime"] = Store.Local(start), ["EndDateTime"] = Store.Local(start.AddHours((double)(o.Dec("Hours") ?? 8))),
                ["AvailabilityId"] = availabilityId, ["SelectedMatch"] = false, ["HourlyRate"] = o.Dec("HourlyRate"), ["Comment"] = o.Str("Comment") ?? "",
                ["CurrentOrderStatus"] = o.Int("Status"), ["LastWorkedDate"] = lastWorked is { } lw ? Store.Local(lw.Date) : null,
                ["IsMatchPreference"] = s.Profile.Ints("AreaIds").Contains(area?.Int("AreaId") ?? 0), ["IsBestMatchingOrder"] = false
            };
        }

        static JsonObject ContractItem(Store s, JsonObject o)
        {
            var item = CommonItem(s, o);
            item["WorksiteName"] = s.Worksite(o.Int("WorksiteId"))?.Str("WorksiteName") ?? "";
            item["Weeks"] = o.Int("Weeks");
            item["ShiftLength"] = o.Str("ShiftLength");
            return item;
        }

        static JsonObject DirectHireItem(Store s, JsonObject o)
        {
            var item = CommonItem(s, o);
            item["PositionType"] = o.Str("PositionType");
            return item;
        }

        static JsonObject CommonItem(Store s, JsonObject o)
        {
            var w = s.Worksite(o.Int("WorksiteId"));
            return new JsonObject
            {
                ["OrderId"] = o.Int("OrderId"), ["CurrentOrderStatus"] = s.Find("Proposals", "OrderId", o.Int("OrderId"))?.Int("Status"),
                ["ClientId"] = w?.Int("ClientId"), ["WorksiteId"] = o.Int("WorksiteId"), ["City"] = w?.Str("City"), ["State"] = w?.Str("State"),
                ["Classes"] = o.Ints("ClassIds").Select(id => (JsonNode)s.Class(id)?.Str("Code")).Arr(),
                ["Areas"] = o.Ints("AreaIds").Select(id => (JsonNode)s.Area(id)?.Str("AreaName")).Arr(),
                ["StartDateTime"] = o.Str("Start"),
                ["Shifts"] = string.Join(", ", o.Ints("ShiftIds").Select(id => s.Find("Shifts", "Id", id)?.Str("Name"))),
                ["Comment"] = o.Str("Comment") ?? "", ["SelectedMatch"] = null
            };
        }

        /// <summary>Adds or updates a saved search from ModifyOrderSavedSearchDto fields.</summary>
        static IResult SaveSearch(Store s, JsonObject body, JsonObject existing)
        {
            if (body == null) return Reply.Error(400, "The saved search is missing.");
            var name = body.Str("Name")?.Trim();
            var type = body.Int("DVSavedOrderSearchTypeID") ?? body.Int("OrderTypeId") ?? existing?.Int("OrderTypeId");
            if (string.IsNullOrEmpty(name)) return Reply.Error(400, "A saved search needs a name.");
            if (type is not (1 or 2 or 3)) return Reply.Error(400, "A saved search needs an order type.");
            if (s.All("SavedSearches").Any(x => x != existing && string.Equals(x.Str("Name"), name, StringComparison.OrdinalIgnoreCase)))
                return Reply.Error(409, "A saved search with that name already exists.");
            var max = s.O("ApplicationSettings").Int("SavedSearchMaximum") ?? 10;
            if (existing == null && s.All("SavedSearches").Count() >= max) return Reply.Error(409, $"You can save up to {max} searches.");
            var record = existing ?? new JsonObject { ["Id"] = s.NextId() };
            record["Name"] = name;
            record["OrderTypeId"] = type;
            record["Frequency"] = body.Int("Frequency");
            foreach (var k in ListKeys) record[k] = body.Ints(k).Select(i => (JsonNode)i).Arr();
            record["DistanceInMiles"] = body.Int("DistanceInMiles");
            record["City"] = body.Str("City") ?? body.Str("CityName");
            record["States"] = (body.Strs("States").Count > 0 ? body.Strs("States") : body.Strs("StateProvinceCds")).Select(x => (JsonNode)x).Arr();
            if (existing == null) s.A("SavedSearches").Add(record);
            return Reply.Json(new JsonObject { ["Id"] = record.Int("Id") });
        }

        /// <summary>The search options of one order type as lookups, with a saved search's
        /// choices marked Selected.</summary>
        static JsonObject Filter(Store s, int type, JsonObject saved)
        {
            JsonObject lookup(IEnumerable<(string id, string name)> items, IEnumerable<string> selected) => new()
            {
                ["Items"] = items.Select((x, i) => (JsonNode)new JsonObject
                {
                    ["Name"] = x.name, ["Id"] = x.id, ["SortOrder"] = i + 1, ["Selected"] = selected.Contains(x.id, StringComparer.OrdinalIgnoreCase)
                }).Arr()
            };
            IEnumerable<string> sel(string key) => saved == null ? Enumerable.Empty<string>() : saved.Strs(key);
            var f = new JsonObject
            {
                ["Id"] = saved?.Int("Id"), ["Name"] = saved?.Str("Name"), ["OrderType"] = new JsonObject { ["Id"] = type, ["Name"] = TypeNames[type] },
                ["Areas"] = lookup(s.All("Areas").Select(a => (a.Int("AreaId").ToString(), a.Str("AreaName"))), sel("Areas")),
                ["Classes"] = lookup(s.All("Classes").Select(c => (c.Int("Id").ToString(), c.Str("Name"))), sel("Classes")),
                ["Frequency"] = lookup(s.All("Frequencies").Select(x => (x.Int("Id").ToString(), x.Str("Name"))), saved?.Int("Frequency") is { } fq ? new[] { fq.ToString() } : new string[0]),
                ["Facilities"] = lookup(s.All("Clients").Select(c => (c.Int("ClientId").ToString(), c.Str("ClientName"))), sel("Facilities")),
                ["WorkSites"] = lookup(s.All("Worksites").Select(w => (w.Int("WorksiteId").ToString(), w.Str("WorksiteName"))), sel("WorkSites"))
            };
            if (type == 1)
            {
                f["DaysOfTheWeek"] = lookup(Enum.GetValues<DayOfWeek>().Select(d => (((int)d).ToString(), d.ToString())), sel("DaysOfTheWeek"));
                f["DistanceInMiles"] = lookup(s.Root.Ints("DistanceChoices").Select(m => (m.ToString(), $"{m} miles")), saved?.Int("DistanceInMiles") is { } dm ? new[] { dm.ToString() } : new string[0]);
                f["Shifts"] = lookup(s.All("Shifts").Select(x => (x.Int("Id").ToString(), x.Str("Name"))), sel("Shifts"));
            }
            else
            {
                f["City"] = saved?.Str("City");
                f["CityName"] = saved?.Str("City");
                f["States"] = lookup(s.All("States").Select(x => (x.Str("Id"), x.Str("Name"))), sel("States"));
            }
            return f;
        }
    }
}
