/*
 * Declares the settable shape of one scheduled shift: ids for branch, client, profile, schedule,
 * shift and worksite, branch contact strings, area and classification DTO arrays, start and end
 * times, clock-in and clock-out data and cost and account fields. It holds no logic, and its
 * nullable members, such as the clock times and indicator flags, may be left unset.
 */
using RenviTro.Dtos;
using System;

namespace RenviTro.Models
{
    public interface ISchedule
    {
        AreaDto[] Area { get; set; }
        int BranchId { get; set; }
        string BranchNumber { get; set; }
        string BranchType { get; set; }
        string BranchPhone { get; set; }
        string BranchLocalPhone { get; set; }
        bool? BypassSupervisorSignatureInd { get; set; }
        ClassificationDto[] Classifications { get; set; }
        int ClientId { get; set; }
        string ClientName { get; set; }
        bool? MspClientInd { get; set; }
        string Guid { get; set; }
        int ProfileId { get; set; }
        int ScheduleId { get; set; }
        int ShiftId { get; set; }
        string ShiftCode { get; set; }
        /// <summary>
        /// Start and end are each held twice, plain and Utc-suffixed, and nothing here keeps them
        /// in step.
        /// </summary>
        DateTime StartDateTime { get; set; }
        DateTime StartDateTimeUtc { get; set; }
        DateTime EndDateTime { get; set; }
        DateTime EndDateTimeUtc { get; set; }
        DateTime? TimecardReceivedDateTime { get; set; }
        string TimeZoneCode { get; set; }
        int WorksiteId { get; set; }
        int? WinningAreaID { get; set; }
        int? WinningClassID { get; set; }
        string CostCenterCd { get; set; }
        decimal? MainAccountNumber { get; set; }
        DateTime? ClockIn { get; set; }
        decimal? ClockInDistance { get; set; }
        DateTime? ClockOut { get; set; }
    }
}
