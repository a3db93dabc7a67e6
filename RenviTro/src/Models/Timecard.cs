/*
 * Holds one timecard: schedule and time entry ids, the worksite, the worked activities, supervisor
 * signature data, approval location and sync state. The parameterless constructor leaves every
 * field at its default, ready for deserialization. The ISchedule constructor builds a pending card
 * by copying the schedule's ids, cost center, branch phones and bypass flag, and by making one
 * Activity from that same schedule.
 */
using RenviTro.Dtos;
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
    /// <summary>
    /// A timecard for one schedule: the worked activities, the worksite and the signatures. Read
    /// from the server and cached as JSON; a pending one is built from its schedule.
    /// </summary>
    public class Timecard
    {
        public int ScheduleId { get; set; }
        public int TimeEntryId { get; set; }
        public int? AvailabilityId { get; set; }
        public int WorksiteId { get; set; }
        public Worksite Worksite { get; set; }
        /// <summary>
        /// Starts as an empty list so code that adds to a newly constructed timecard does not meet
        /// null.
        /// </summary>
        public List<Activity> Activity { get; set; } = new List<Activity>();
        public DateTime? ScheduledStartDateTime { get; set; }
        /// <summary>
        /// Read-only mirror of ScheduledStartDateTime, so it always shows the current value of that
        /// property.
        /// </summary>
        public DateTime? ScheduledStartDateTimeDisplay => ScheduledStartDateTime;
        public int TimeEntryStatus { get; set; }
        public DateTime? ExpectedPayDate { get; set; }
        public bool IsFutureSchedule { get; set; }
        public string Classification { get; set; }
        public string CostCenterCd { get; set; }
        public string BranchPhone { get; set; }
        public string BranchLocalPhone { get; set; }
        public bool? BypassSupervisorSignatureInd { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeId { get; set; }
        public SupervisorInfo Supervisor { get; set; }
        public AttestationInfo Attestation { get; set; }
        public byte[] SupervisorSignatureImageBytes { get; set; }
        public double ApprovedByLatitude { get; set; }
        public double ApprovedByLongitude { get; set; }
        /// <summary>
        /// Not nullable, so a card that has not been signed holds DateTime.MinValue here.
        /// </summary>
        public DateTime SignedTimestamp { get; set; }
        public int? TimeEntryMealBreakPolicyID { get; set; }
        public int? NumberOfBreaks { get; set; }
        public SyncedState SyncedState { get; set; }

        public Timecard()
        {
        }

        /// <summary>
        /// One activity spanning the scheduled shift; the worksite itself is set by the caller.
        /// </summary>
        public Timecard(ISchedule schedule)
        {
            ScheduleId = schedule.ScheduleId;
            WorksiteId = schedule.WorksiteId;
            ScheduledStartDateTime = schedule.StartDateTime;
            CostCenterCd = schedule.CostCenterCd;
            BranchPhone = schedule.BranchPhone;
            BranchLocalPhone = schedule.BranchLocalPhone;
            BypassSupervisorSignatureInd = schedule.BypassSupervisorSignatureInd;
            // Only the first classification's name is kept. A null or empty array gives an empty
            // string, not null.
            Classification = schedule.Classifications != null && schedule.Classifications.Length > 0
                ? schedule.Classifications[0].ProfessionalClassificationName
                : string.Empty;
            // Replaces the default empty list with exactly one activity.
            Activity = new List<Activity> { new Activity(schedule) };
        }
    }
}
