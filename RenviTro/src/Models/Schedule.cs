/*
 * Copies a schedule DTO field by field into a model that implements ISchedule, keeping local and
 * UTC start and end times alongside the time zone code. Branch, client, shift, worksite,
 * accounting and clock-in/out details are carried over unchanged. The Area and Classifications
 * arrays are assigned by reference, so they share their contents with the DTO rather than being
 * copied.
 */
using RenviTro.Dtos;

using System;

namespace RenviTro.Models
{
    public class Schedule : ISchedule
    {
        public AreaDto[] Area { get; set; }
        public int BranchId { get; set; }
        public string BranchNumber { get; set; }
        public string BranchType { get; set; }
        public string BranchPhone { get; set; }
        public string BranchLocalPhone { get; set; }
        public bool? BypassSupervisorSignatureInd { get; set; }
        public ClassificationDto[] Classifications { get; set; }
        public int ClientId { get; set; }
        public string ClientName { get; set; }
        public bool? MspClientInd { get; set; }
        public string Guid { get; set; }
        public int ProfileId { get; set; }
        public int ScheduleId { get; set; }
        public int ShiftId { get; set; }
        public string ShiftCode { get; set; }
        /// <summary>
        /// The local and UTC forms of the start and end are copied independently, and nothing here
        /// checks that they agree with each other or with TimeZoneCode.
        /// </summary>
        public DateTime StartDateTime { get; set; }
        public DateTime StartDateTimeUtc { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime EndDateTimeUtc { get; set; }
        public DateTime? TimecardReceivedDateTime { get; set; }
        public string TimeZoneCode { get; set; }
        public int WorksiteId { get; set; }
        public int? WinningAreaID { get; set; }
        public int? WinningClassID { get; set; }
        public string CostCenterCd { get; set; }
        public decimal? MainAccountNumber { get; set; }
        /// <summary>
        /// ClockInPending and ClockOutPending are not set by the DTO constructor and stay false
        /// unless a caller assigns them.
        /// </summary>
        public bool ClockInPending { get; set; }
        public DateTime? ClockIn { get; set; }
        public decimal? ClockInDistance { get; set; }
        public bool ClockOutPending { get; set; }
        public DateTime? ClockOut { get; set; }

        /// <summary>
        /// Fills every property except the two pending flags, so a model built this way always
        /// reports no pending clock-in or clock-out.
        /// </summary>
        public Schedule(ScheduleDto schedule)
        {

            Area = schedule.Area;
            BranchId = schedule.BranchId;
            BranchNumber = schedule.BranchNumber;
            BranchType = schedule.BranchType;
            BranchPhone = schedule.BranchPhone;
            BranchLocalPhone = schedule.BranchLocalPhone;
            BypassSupervisorSignatureInd = schedule.BypassSupervisorSignatureInd;
            Classifications = schedule.Classifications;
            ClientId = schedule.ClientId;
            ClientName = schedule.ClientName;
            MspClientInd = schedule.MspClientInd;
            Guid = schedule.Guid;
            ProfileId = schedule.ProfileId;
            ScheduleId = schedule.ScheduleId;
            ShiftId = schedule.ShiftId;
            ShiftCode = schedule.ShiftCode;
            StartDateTime = schedule.StartDateTime;
            StartDateTimeUtc = schedule.StartDateTimeUtc;
            EndDateTime = schedule.EndDateTime;
            EndDateTimeUtc = schedule.EndDateTimeUtc;
            // The DTO property is spelled TimecardRecievedDateTime, so renaming either side must
            // keep this mapping in step.
            TimecardReceivedDateTime = schedule.TimecardRecievedDateTime;
            TimeZoneCode = schedule.TimeZoneCode;
            WorksiteId = schedule.WorksiteId;
            CostCenterCd = schedule.CostCenterCd;
            MainAccountNumber = schedule.MainAccountNumber;
            WinningAreaID = schedule.WinningAreaID;
            WinningClassID = schedule.WinningClassID;
            ClockIn = schedule.ClockIn;
            ClockInDistance = schedule.ClockInDistance;
            ClockOut = schedule.ClockOut;
        }
        /// <summary>
        /// Leaves every property at its default: null references and nullables, zero ids, false
        /// flags and DateTime.MinValue times.
        /// </summary>
        public Schedule() { }

    }
}
