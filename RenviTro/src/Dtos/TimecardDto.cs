/*
 * Builds the objects that send a timecard to the service. TimecardDto is filled from a
 * PendingTimecard plus the submitter's source and internal id and the supervisor's name, which the
 * caller passes in. TimecardVerificationDto copies a TimecardVerification field by field.
 * TimecardSearch only carries an optional date range. None of these types has logic beyond these
 * copies.
 */
using RenviTro.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Dtos
{
    /// <summary>
    /// The submitted timecard: its schedule, worksite and activities, each activity stamped with
    /// who submitted it, plus the supervisor and the nurse's attestation.
    /// </summary>
    public class TimecardDto
    {
        public int ScheduleId { get; set; }
        public int TimeEntryId { get; set; }
        public int WorksiteId { get; set; }
        public string EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string CostCenterCd { get; set; }
        public string SubmittedBySource { get; set; }
        public string SubmittedByInternalId { get; set; }
        public string SupervisorName { get; set; }
        public string SupervisorTitle { get; set; }
        public string SupervisorEmail { get; set; }
        public List<Activity> Activities { get; set; }
        public string AttestationStatement { get; set; }
        public byte[] ProfileSignatureImageBytes { get; set; }
        public DateTime? ProfileSignedTimestamp { get; set; }
        public int? TimeEntryMealBreakPolicyID { get; set; }
        public int? NumberOfBreaks { get; set; }

        public TimecardDto()
        {
        }

        /// <summary>
        /// The submitter values and the supervisor name come from the caller, and everything else
        /// is read from the timecard. The supervisor's title and email and the attestation fields
        /// become null when the timecard has no Supervisor or Attestation, instead of throwing.
        /// </summary>
        public TimecardDto(PendingTimecard timecard, string submittedBySource, string submittedByInternalId, string supervisorName)
        {
            ScheduleId = timecard.ScheduleId;
            TimeEntryId = timecard.TimeEntryId;
            WorksiteId = timecard.WorksiteId;
            EmployeeId = timecard.EmployeeId;
            EmployeeName = timecard.EmployeeName;
            CostCenterCd = timecard.CostCenterCd;
            SubmittedBySource = submittedBySource;
            SubmittedByInternalId = submittedByInternalId;
            SupervisorName = supervisorName;
            SupervisorTitle = timecard.Supervisor?.Title;
            SupervisorEmail = timecard.Supervisor?.EmailAddress;
            // A null activity list gives an empty list, not null. Each activity is rebuilt through
            // the Activity constructor, and the submitter stamps are set on those new objects
            // only.
            Activities = (timecard.Activity ?? new List<Activity>()).Select(a => new Activity(a)
            {
                SubmittedBySource = submittedBySource,
                SubmittedByInternalId = submittedByInternalId
            }).ToList();
            AttestationStatement = timecard.Attestation?.AttestationStatement;
            // The employee's signature bytes come from the attestation's GetProfileSignature. With
            // no attestation they stay null.
            ProfileSignatureImageBytes = timecard.Attestation?.GetProfileSignature();
            ProfileSignedTimestamp = timecard.Attestation?.ProfileSignedTimestamp;
            TimeEntryMealBreakPolicyID = timecard.TimeEntryMealBreakPolicyID;
            NumberOfBreaks = timecard.NumberOfBreaks;
        }
    }

    /// <summary>
    /// The supervisor's approval sent with a timecard.
    /// </summary>
    public class TimecardVerificationDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string SupervisorEmail { get; set; }
        public string TimeStamp { get; set; }
        public byte[] TimeCardImageBytes { get; set; }
        public byte[] SignatureImageBytes { get; set; }

        public TimecardVerificationDto()
        {
        }

        /// <summary>
        /// A timecard without a verification sends an empty one.
        /// </summary>
        public TimecardVerificationDto(TimecardVerification verification)
        {
            // A null verification leaves every property null, so callers need no null check before
            // creating one.
            if (verification == null)
            {
                return;
            }
            FirstName = verification.FirstName;
            LastName = verification.LastName;
            Title = verification.Title;
            Latitude = verification.Latitude;
            Longitude = verification.Longitude;
            SupervisorEmail = verification.SupervisorEmail;
            TimeStamp = verification.TimeStamp;
            TimeCardImageBytes = verification.TimeCardImageBytes;
            SignatureImageBytes = verification.SignatureImageBytes;
        }
    }

    /// <summary>
    /// Search criteria of a timecard request.
    /// </summary>
    public class TimecardSearch
    {
        /// <summary>
        /// Either bound may be null, and nothing here checks that StartDate comes before EndDate.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
