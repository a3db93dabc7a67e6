// Stands in for the staffing agency's servers: the calendar side (assigned shifts, timecards,
// clock in and out, availability, contract shifts, reported shifts, worksites and cost centres,
// disclosures and meal-break options).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StaffingApiServer
{
    public static class ScheduleApi
    {
        static readonly string[] PostOrPut = { "POST", "PUT" };

        public static void Map(WebApplication app, Store s)
        {
            const string fs = "api/favoriteservices/";

            // Shifts inside the app's schedule window, or those named by scheduleIds[].
            app.MapGet(fs + "ScheduleSearch", (HttpContext ctx) =>
            {
                var ids = Ids(ctx, "scheduleIds");
                var settings = s.O("ApplicationSettings");
                var from = DateTime.Today.AddDays(-(settings.Int("ScheduleSearchWindowDaysBack") ?? 42));
                var to = DateTime.Today.AddDays((settings.Int("ScheduleSearchWindowDaysForward") ?? 42) + 1);
                var schedules = s.All("Schedules").Where(x => ids.Count > 0 ? ids.Contains(x.Int("ScheduleId") ?? 0) : x.Date("Start") >= from && x.Date("Start") < to)
                    .OrderBy(x => x.Date("Start")).ToList();
                return Reply.Fs(new JsonObject
                {
                    ["Schedules"] = schedules.Select(s.ScheduleDto).Arr(),
                    ["Worksites"] = schedules.Select(x => x.Int("WorksiteId")).Distinct().Select(s.Worksite).Where(w => w != null).Select(s.WorksiteDto).Arr()
                });
            });

            app.MapGet(fs + "Timecards", () =>
            {
                var list = s.All("Timecards").ToList();
                return Reply.Fs(new JsonObject
                {
                    ["TimecardsCount"] = list.Count,
                    ["ActivityCount"] = list.Sum(t => (t["Activity"] as JsonArray)?.Count ?? 0),
                    ["Timecards"] = list.Select(t => t.DeepClone()).Arr()
                });
            });

            // A signed timecard: {TimecardPublic, TimecardVerification, Metadata}.
            app.MapPost(fs + "AddTimeCard", async (HttpContext ctx) =>
            {
                var body = await ctx.Body();
                var sent = body.Get("TimecardPublic") as JsonObject ?? body.Holder("ScheduleId");
                var schedule = s.Find("Schedules", "ScheduleId", sent?.Int("ScheduleId"));
                JsonObject none = new() { ["ProfileTimeEntryID"] = 0, ["ProfileTimeEntryActivityIDS"] = new JsonArray() };
                if (schedule == null) return Reply.FsFail("The shift for this timecard was not found.", 404, none);
                var existing = s.Find("Timecards", "ScheduleId", schedule.Int("ScheduleId"));
                if (existing != null) return Reply.Fs(Added(existing)); // already delivered
                var (start, end) = Store.Span(schedule);
                if (start > DateTime.Now) return Reply.FsFail("A timecard can't be submitted before the shift starts.", 409, none);
                var window = s.O("ApplicationSettings").Int("TimecardEditWindow") ?? 14;
                if (end.Date < DateTime.Today.AddDays(-window)) return Reply.FsFail($"Timecards can only be submitted within {window} days of the shift.", 409, none);
                var timecard = BuildTimecard(s, sent, body.Get("TimecardVerification") as JsonObject);
                foreach (var a in ((JsonArray)timecard["Activity"]).OfType<JsonObject>())
                {
                    DateTime? from = Store.ParseDate(a.Str("StartDateTime")), to = Store.ParseDate(a.Str("EndDateTime"));
                    if (from == null || to == null || to <= from) return Reply.FsFail("Each activity needs a start before its end.", 400, none);
                }
                s.A("Timecards").Add(timecard);
                schedule["TimecardReceived"] = Store.Local(DateTime.Now);
                return Reply.Fs(Added(timecard));
            });

            // Clock in / out: the payload's AvailabilityId is the schedule id.
            app.MapMethods(fs + "ClockIn", PostOrPut, async (HttpContext ctx) =>
            {
                var p = (await ctx.Body()).Holder("AvailabilityId");
                var schedule = s.Find("Schedules", "ScheduleId", p?.Int("AvailabilityId"));
                if (schedule == null) return Reply.FsFail("The shift to clock in to was not found.", 404, false);
                if (schedule.Str("ClockIn") != null) return Reply.Fs(true);
                if (s.Worksite(schedule.Int("WorksiteId"))?.Bool("EnableClockInOut") != true) return Reply.FsFail("Clock-in is not used at this worksite.", 409, false);
                var at = p.Date("ClockIn") ?? p.Date("ClockInLocal") ?? DateTime.Now;
                var (start, end) = Store.Span(schedule);
                if (at < start.AddHours(-1) || at > end) return Reply.FsFail("Clock-in opens an hour before the shift and closes when it ends.", 409, false);
                schedule["ClockIn"] = Store.Utc(at);
                schedule["ClockInDistance"] = p.Dec("ClockInDistance");
                schedule["ClockInLatitude"] = p.Dec("ClockInLatitude");
                schedule["ClockInLongitude"] = p.Dec("ClockInLongitude");
                return Reply.Fs(true);
            });

            app.MapMethods(fs + "ClockOut", PostOrPut, async (HttpContext ctx) =>
            {
                var p = (await ctx.Body()).Holder("AvailabilityId");
                var schedule = s.Find("Schedules", "ScheduleId", p?.Int("AvailabilityId"));
                if (schedule == null) return Reply.FsFail("The shift to clock out of was not found.", 404, false);
                var clockIn = schedule.Date("ClockIn");
                if (clockIn == null) return Reply.FsFail("There is no clock-in for this shift.", 409, false);
                var at = p.Date("ClockOut") ?? DateTime.Now;
                if (at <= clockIn) return Reply.FsFail("Clock-out must come after clock-in.", 409, false);
                schedule["ClockOut"] = Store.Utc(at);
                schedule["ClockOutLatitude"] = p.Dec("ClockOutLatitude");
                schedule["ClockOutLongitude"] = p.Dec("ClockOutLongitude");
                return Reply.Fs(true);
            });

            // Availability, each with the open per-diem shifts that fit it.
            app.MapGet(fs + "AvailabilitySearch", (HttpContext ctx) =>
            {
                var ids = Ids(ctx, "availabilityIds");
                return Reply.Fs(new JsonObject
                {
                    ["Availabilities"] = s.All("Availabilities").Where(a => ids.Count == 0 || ids.Contains(a.Int("AvailabilityId") ?? 0))
                        .OrderBy(a => a.Date("Start")).Select(a => AvailabilityDto(s, a, OrderApi.MatchesFor(s, a, null))).Arr()
                });
            });

            // {Availabilities:[...]}, possibly wrapped as {options:{...}, Metadata}.
            app.MapMethods(fs + "AvailabilityAdd", PostOrPut, async (HttpContext ctx) =>
            {
                var list = (await ctx.Body()).Holder("Availabilities")?.Get("Availabilities") as JsonArray ?? new JsonArray();
                JsonArray added = new(), failed = new();
                foreach (var dto in list.OfType<JsonObject>())
                {
                    var record = Availability(s, dto, null, out var error);
                    if (error != null) { failed.Add(dto.DeepClone()); continue; }
                    record["AvailabilityId"] = s.NextId();
                    s.A("Availabilities").Add(record);
                    added.Add(AvailabilityDto(s, record, new JsonArray()));
                }
                return Reply.Fs(new JsonObject { ["Availabilities_Added"] = added, ["Availabilities_Failed"] = failed });
            });

            // {Metadata, Options:{Availability:{...}}}.
            app.MapMethods(fs + "AvailabilityUpdate", PostOrPut, async (HttpContext ctx) =>
            {
                var dto = (await ctx.Body()).Holder("AvailabilityId");
                var current = s.Find("Availabilities", "AvailabilityId", dto?.Int("AvailabilityId"));
                if (current == null) return Reply.FsFail("The availability was not found.", 404);
                var record = Availability(s, dto, current, out var error);
                if (error != null) return Reply.FsFail(error, 409);
                record["AvailabilityId"] = current.Int("AvailabilityId");
                s.A("Availabilities")[s.A("Availabilities").IndexOf(current)] = record;
                return Reply.Fs(new JsonObject { ["Availability"] = AvailabilityDto(s, record, OrderApi.MatchesFor(s, record, null)) });
            });

            app.MapMethods(fs + "AvailabilityCancel", PostOrPut, async (HttpContext ctx) =>
            {
                var current = s.Find("Availabilities", "AvailabilityId", (await ctx.Body()).Holder("AvailabilityId")?.Int("AvailabilityId"));
                if (current == null) return Reply.FsFail("The availability was not found.", 404, false);
                s.A("Availabilities").Remove(current);
                return Reply.Fs(true);
            });

            // The nurse's contract assignments that shifts can be added to.
            app.MapGet(fs + "ContractSearch", (HttpContext ctx) =>
            {
                int? orderId = int.TryParse(ctx.Request.Query["orderId"], out var o) ? o : null;
                var contracts = s.All("Orders").Where(x => x.Int("OrderTypeId") == 2 && x.Int("AssignedProfileId") == ctx.Pid()
                    && x.Date("End") >= DateTime.Today && (orderId == null || x.Int("OrderId") == orderId)).ToList();
                return Reply.Fs(new JsonObject
                {
                    ["Clients"] = contracts.Select(s.ClientIdOf).Distinct().Select(s.Client).Where(c => c != null).Select(c => ClientDto(s, c, null)).Arr(),
                    ["Contracts"] = contracts.Select(x =>
                    {
                        var w = s.Worksite(x.Int("WorksiteId"));
                        return new JsonObject
                        {
                            ["OrderId"] = x.Int("OrderId"), ["ClientName"] = s.Client(s.ClientIdOf(x))?.Str("ClientName"),
                            ["OrderStartDate"] = x.Str("Start"), ["OrderEndDate"] = x.Str("End"), ["ClientId"] = s.ClientIdOf(x),
                            ["BranchId"] = w?.Int("BranchId") ?? 0, ["WorksiteId"] = x.Int("WorksiteId"), ["CostCenterId"] = x.Int("CostCenterId"),
                            ["Classes"] = x.Ints("ClassIds").Select(id => s.ClassificationDto(id)).Arr(), ["Areas"] = x.Ints("AreaIds").Select(id => s.AreaDto(id)).Arr()
                        };
                    }).Arr()
                });
            });

            // {ProfileId, OrderId, AddSchedules:[{AreaId, ClassId, CostCenterId, Hours, StartDateTime, WorksiteId}]}.
            app.MapPost(fs + "ContractScheduleAdd", async (HttpContext ctx) =>
            {
                var body = await ctx.Body();
                var order = s.Order(body.Int("OrderId"));
                if (order == null || order.Int("OrderTypeId") != 2 || order.Int("AssignedProfileId") != ctx.Pid())
                    return Reply.Error(400, "The contract was not found.");
                var settings = s.O("ApplicationSettings");
                var first = DateTime.Today.AddDays(settings.Int("ContractScheduleWindowMinimum") ?? 0);
                var last = DateTime.Today.AddDays(settings.Int("ContractScheduleWindowMaximum") ?? 56);
                JsonArray added = new(), failed = new();
                foreach (var add in (body.Get("AddSchedules") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var start = add.Date("StartDateTime");
                    var hours = add.Dec("Hours") ?? 0;
                    var w = s.Worksite(add.Int("WorksiteId"));
                    string error = start == null ? "The shift has no start."
                        : hours <= 0 || hours > 24 ? "A shift lasts between 0 and 24 hours."
                        : w == null || w.Int("ClientId") != s.ClientIdOf(order) ? "The worksite is not part of this contract."
                        : start.Value.Date < order.Date("Start")?.Date || start.Value.Date > order.Date("End")?.Date ? "The date is outside the contract."
                        : start.Value.Date < first || start.Value.Date > last ? "The date is outside the scheduling window."
                        : s.Overlapping(start.Value, start.Value.AddHours((double)hours)) != null ? "You already have a shift at that time." : null;
                    if (error != null)
                    {
                        var f = (JsonObject)add.DeepClone();
                        f["ErrorMessage"] = error;
                        failed.Add(f);
                        continue;
                    }
                    var schedule = s.AddSchedule(order.Int("OrderId"), w.Int("WorksiteId").Value, add.Int("AreaId"), add.Int("ClassId"), add.Int("CostCenterId"), start.Value, hours);
                    added.Add(s.ScheduleDto(schedule));
                }
                return Reply.Fs(new JsonObject { ["Schedules"] = added, ["FailedAddSchedules"] = failed });
            });

            // A completed shift that was never scheduled; the reply nests a second envelope.
            app.MapPost(fs + "OrderExpress", async (HttpContext ctx) =>
            {
                var shift = (await ctx.Body()).Holder("WorkDate");
                var day = shift?.Date("WorkDate");
                var hours = shift?.Dec("Hours") ?? 0;
                var time = shift?.Int("StartTime") ?? 0;
                var start = day?.Date.AddHours(time / 100).AddMinutes(time % 100);
                var w = s.Worksite(shift?.Int("WorksiteId"));
                string error = start == null ? "The shift has no date."
                    : hours <= 0 || hours > 24 ? "A shift lasts between 0 and 24 hours."
                    : w == null ? "The worksite was not found."
                    : start.Value.AddHours((double)hours) > DateTime.Now ? "Only completed shifts can be added."
                    : s.Overlapping(start.Value, start.Value.AddHours((double)hours)) != null ? "You already have a shift at that time." : null;
                if (error != null) return Reply.Fs(Reply.Envelope(error, 409, null));
                var schedule = s.AddSchedule(null, w.Int("WorksiteId").Value, shift.Int("AreaId"), shift.Int("ClassId"), shift.Int("CostCenterId"), start.Value, hours);
                return Reply.Fs(Reply.Envelope(null, 0, new JsonObject
                {
                    ["OrderModifyResult"] = new JsonObject
                    {
                        ["NewWorksiteID"] = null, ["NewEventID"] = schedule.Int("ScheduleId"), ["ListID"] = null,
                        ["DvShiftID"] = Store.ShiftIdAt(start.Value), ["ModifyResults"] = new JsonArray()
                    },
                    ["FulFillmentResult"] = new JsonObject()
                }));
            });

            app.MapGet(fs + "client/{clientId:int}/branch/{branchId:int}/worksites", (int clientId, int branchId) =>
                s.Client(clientId) is { } c ? Reply.Fs(ClientDto(s, c, branchId)) : Reply.FsFail("The client was not found.", 404));

            app.MapGet(fs + "worksite/{worksiteId:int}/costcenters", (int worksiteId) =>
                s.Worksite(worksiteId) is { } w ? Reply.Fs(s.WorksiteDto(w)) : Reply.FsFail("The worksite was not found.", 404));

            app.MapGet(fs + "ClientCostCenter/{accountNumber:long}", (long accountNumber) => Reply.Fs(new JsonObject
            {
                ["CostCenters"] = s.All("Worksites").Where(w => w.Int("AccountNumber") == accountNumber)
                    .SelectMany(w => (w.Get("CostCenters") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    .Select(c => new JsonObject
                    {
                        ["CostCenterId"] = c.Int("CostCenterId"), ["CostCenterCd"] = c.Str("CostCenterCode"),
                        ["CostCenterDesc"] = c.Str("CostCenterName"), ["ActiveInd"] = c.Bool("ActiveInd") ?? true
                    }).Arr()
            }));

            app.MapGet("api/disclosure", () => Reply.Json(s.A("Disclosures").DeepClone()));
            app.MapGet("api/mealoptions/lookup", () => Reply.Json(s.A("MealOptions").DeepClone()));
        }

        /// <summary>Repeated ids[] parameters (brackets plain or percent-encoded, or none).</summary>
        static List<int> Ids(HttpContext ctx, string name) => ctx.Request.Query
            .Where(q => q.Key.Equals(name + "[]", StringComparison.OrdinalIgnoreCase) || q.Key.Equals(name, StringComparison.OrdinalIgnoreCase))
            .SelectMany(q => q.Value).Select(v => int.TryParse(v, out var i) ? i : (int?)null).Where(i => i != null).Select(i => i.Value).ToList();

        static JsonObject ClientDto(Store s, JsonObject c, int? branchId) => new()
        {
            ["ClientId"] = c.Int("ClientId"), ["ClientName"] = c.Str("ClientName"),
            ["Worksites"] = s.All("Worksites").Where(w => w.Int("ClientId") == c.Int("ClientId") && (branchId == null || w.Int("BranchId") == branchId)).Select(s.WorksiteDto).Arr()
        };

        static JsonObject AvailabilityDto(Store s, JsonObject a, JsonArray matches) => new()
        {
            ["AllDayInd"] = a.Bool("AllDay") ?? false, ["AvailabilityId"] = a.Int("AvailabilityId"), ["StartDateTime"] = a.Str("Start"),
            ["EndDateTime"] = a.Str("End"), ["NegativeInd"] = a.Bool("Negative") ?? false, ["Note"] = a.Str("Note"), ["Matches"] = matches
        };

        /// <summary>The time an availability covers; all-day ones cover their whole days.</summary>
        public static (DateTime start, DateTime end) Span(JsonObject a)
        {
            var start = a.Date("Start").Value;
            var end = a.Date("End") ?? start;
            return a.Bool("AllDay") == true ? (start.Date, end.Date > start.Date ? end.Date.AddDays(end.TimeOfDay > TimeSpan.Zero ? 1 : 0) : start.Date.AddDays(1)) : (start, end);
        }

        /// <summary>A stored availability from the app's AvailabilityDto, checked against the
        /// availability window, the nurse's shifts and her other availability.</summary>
        static JsonObject Availability(Store s, JsonObject dto, JsonObject replacing, out string error)
        {
            var record = new JsonObject
            {
                ["Start"] = dto.Date("StartDateTime") is { } st ? Store.Local(st) : null, ["End"] = dto.Date("EndDateTime") is { } en ? Store.Local(en) : null,
                ["AllDay"] = dto.Bool("AllDayInd") ?? false, ["Negative"] = dto.Bool("NegativeInd") ?? false, ["Note"] = dto.Str("Note")
            };
            error = null;
            if (record.Str("Start") == null) { error = "The availability has no start."; return record; }
            var (start, end) = Span(record);
            var settings = s.O("ApplicationSettings");
            if (end <= start) error = "The availability must end after it starts.";
            else if (start.Date < DateTime.Today.AddDays(settings.Int("OpenAvailWindowMinimum") ?? 0) || start.Date > DateTime.Today.AddDays(settings.Int("OpenAvailWindowMaximum") ?? 60))
                error = "The date is outside the availability window.";
            else if (s.All("Availabilities").Any(a => a != replacing && Span(a).start < end && start < Span(a).end))
                error = "You already have availability at that time.";
            else if (record.Bool("Negative") != true && s.Overlapping(start, end) != null)
                error = "You already have a shift at that time.";
            return record;
        }

        static JsonObject Added(JsonObject timecard) => new()
        {
            ["ProfileTimeEntryID"] = timecard.Int("TimeEntryId"),
            ["ProfileTimeEntryActivityIDS"] = ((JsonArray)timecard["Activity"]).Select(a => (JsonNode)a.Int("ActivityId")).Arr()
        };

        /// <summary>The JSON type of the Timecard fields that may be null in the built one.</summary>
        static readonly Dictionary<string, JsonValueKind> NullableKinds = new(StringComparer.OrdinalIgnoreCase)
        {
            ["AvailabilityId"] = JsonValueKind.Number, ["TimeEntryMealBreakPolicyID"] = JsonValueKind.Number, ["NumberOfBreaks"] = JsonValueKind.Number,
            ["CostCenterCd"] = JsonValueKind.String, ["SupervisorSignatureImageBytes"] = JsonValueKind.String, ["ExpectedPayDate"] = JsonValueKind.String,
            ["Classification"] = JsonValueKind.String, ["BranchPhone"] = JsonValueKind.String, ["BranchLocalPhone"] = JsonValueKind.String,
            ["EmployeeId"] = JsonValueKind.String, ["BypassSupervisorSignatureInd"] = JsonValueKind.True,
            ["Supervisor"] = JsonValueKind.Object, ["Attestation"] = JsonValueKind.Object
        };
        static readonly HashSet<string> Managed = new(StringComparer.OrdinalIgnoreCase) { "ScheduleId", "TimeEntryId", "WorksiteId", "Worksite", "Activity", "Activities", "SyncedState" };

        /// <summary>The Timecard the app reads back: built from the schedule, then overlaid with
        /// what was sent (its activities, meal breaks, supervisor), keeping each field's JSON type
        /// so the app can always read the list.</summary>
        public static JsonObject BuildTimecard(Store s, JsonObject sent, JsonObject verification)
        {
            var schedule = s.Find("Schedules", "ScheduleId", sent.Int("ScheduleId"));
            var dto = s.ScheduleDto(schedule);
            var w = s.Worksite(schedule.Int("WorksiteId"));
            var (start, end) = Store.Span(schedule);
            var hours = (end - start).TotalHours;
            var payDay = end.Date.AddDays((5 - (int)end.DayOfWeek + 7) % 7 + 7);
            var tc = new JsonObject
            {
                ["ScheduleId"] = schedule.Int("ScheduleId"), ["TimeEntryId"] = sent.Int("TimeEntryId") is int id && id > 0 ? id : s.NextId(), ["AvailabilityId"] = null,
                ["WorksiteId"] = w.Int("WorksiteId"), ["Worksite"] = s.WorksiteModel(w),
                ["Activity"] = new JsonArray(new JsonObject
                {
                    ["ActivityId"] = s.NextId(), ["Area"] = dto["Area"][0].Str("AreaCode"), ["Type"] = "Worked",
                    ["StartDateTime"] = Store.Local(start), ["EndDateTime"] = Store.Local(end),
                    ["MealStartDateTime"] = hours >= 6 ? Store.Local(start.AddHours(5)) : null, ["MealEndDateTime"] = hours >= 6 ? Store.Local(start.AddHours(5.5)) : null,
                    ["MealOptionDecodeValueID"] = null, ["MealOptionValueName"] = null, ["MealLength"] = hours >= 6 ? 30 : 0,
                    ["CostCenter"] = dto.Str("CostCenterCd"), ["SubmittedBySource"] = "MobileApp", ["SubmittedByInternalId"] = null,
                    ["CustomerNumber"] = w.Int("AccountNumber") ?? 0, ["CustomerName"] = dto.Str("ClientName"), ["Shift"] = dto.Int("ShiftId"),
                    ["MealAuthorization"] = null, ["WorkedCharge"] = false, ["ChargeAuthorization"] = null, ["OvertimeHours"] = 0, ["OvertimeMinutes"] = 0,
                    ["HolidayHours"] = 0, ["HolidayMinutes"] = 0, ["OvertimeAuthorization"] = null, ["IsPriorityPay"] = false,
                    ["ClockIn"] = schedule.Str("ClockIn"), ["ClockInDistance"] = schedule.Dec("ClockInDistance")
                }),
                ["ScheduledStartDateTime"] = Store.Local(start), ["TimeEntryStatus"] = 1, ["ExpectedPayDate"] = Store.Local(payDay), ["IsFutureSchedule"] = false,
                ["Classification"] = dto["Classifications"][0]?.Str("ProfessionalClassificationName"), ["CostCenterCd"] = dto.Str("CostCenterCd"),
                ["BranchPhone"] = dto.Str("BranchPhone"), ["BranchLocalPhone"] = dto.Str("BranchLocalPhone"),
                ["BypassSupervisorSignatureInd"] = dto.Bool("BypassSupervisorSignatureInd"),
                ["EmployeeName"] = s.NurseName, ["EmployeeId"] = s.Profile.Str("EmployeeId"),
                ["Supervisor"] = null, ["Attestation"] = null, ["SupervisorSignatureImageBytes"] = null,
                ["ApprovedByLatitude"] = 0.0, ["ApprovedByLongitude"] = 0.0, ["SignedTimestamp"] = Store.Local(DateTime.Now),
                ["TimeEntryMealBreakPolicyID"] = w.Int("TimeEntryMealBreakPolicyID"), ["NumberOfBreaks"] = null, ["SyncedState"] = 0
            };
            foreach (var (key, value) in sent.ToList())
            {
                var name = tc.Select(p => p.Key).FirstOrDefault(k => k.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (name == null || Managed.Contains(name)) continue;
                if (Fits(tc[name], value, NullableKinds.TryGetValue(name, out var k) ? k : JsonValueKind.Undefined)) tc[name] = value?.DeepClone();
            }
            if ((sent.Get("Activity") ?? sent.Get("Activities")) is JsonArray acts && acts.Count > 0)
            {
                tc["Activity"] = acts.OfType<JsonObject>().Select(a =>
                {
                    var copy = (JsonObject)a.DeepClone();
                    if ((copy.Int("ActivityId") ?? 0) <= 0) copy["ActivityId"] = s.NextId();
                    return copy;
                }).Arr();
            }
            if (verification != null)
            {
                tc["Supervisor"] = new JsonObject
                {
                    ["ProfileId"] = null, ["WorksiteId"] = w.Int("WorksiteId"), ["FirstName"] = verification.Str("FirstName"), ["LastName"] = verification.Str("LastName"),
                    ["Title"] = verification.Str("Title"), ["EmailAddress"] = verification.Str("SupervisorEmail"), ["LastUsed"] = Store.Local(DateTime.Now)
                };
                tc["SupervisorSignatureImageBytes"] = verification.Str("SignatureImageBytes");
                tc["ApprovedByLatitude"] = double.TryParse(verification.Str("Latitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lat) ? lat : 0.0;
                tc["ApprovedByLongitude"] = double.TryParse(verification.Str("Longitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lon) ? lon : 0.0;
                tc["SignedTimestamp"] = Store.Local(Store.ParseDate(verification.Str("TimeStamp")) ?? DateTime.Now);
                tc["TimeEntryStatus"] = 1;
                tc["ExpectedPayDate"] = Store.Local(payDay);
            }
            return tc;
        }

        /// <summary>Whether a sent value can replace the built one without changing its JSON type.</summary>
        static bool Fits(JsonNode current, JsonNode sent, JsonValueKind nullable)
        {
            if (sent == null) return current == null || nullable != JsonValueKind.Undefined || current.GetValueKind() == JsonValueKind.String;
            var expected = current?.GetValueKind() ?? nullable;
            var kind = sent.GetValueKind();
            return expected is JsonValueKind.True or JsonValueKind.False ? kind is JsonValueKind.True or JsonValueKind.False : expected != JsonValueKind.Undefined && kind == expected;
        }
    }
}
