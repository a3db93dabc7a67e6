/*
 * Holds one scheduled shift and has no behavior of its own. It carries the branch, client,
 * worksite and profile ids and names, the shift's start and end, its area and classification
 * lists, and optional clock-in and clock-out values.
 */
using System;

namespace RenviTro.Dtos
{
    /// <summary>
    /// One scheduled shift as the service sends it. TimecardRecievedDateTime is spelled as the
    /// service spells it.
    /// </summary>
    public class ScheduleDto
    {
        /// <summary>
        /// Area and Classifications are arrays that can hold several entries. WinningAreaID and
        /// WinningClassID are separate nullable ids.
        /// </summary>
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
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// Each bound is carried twice, as StartDateTime and StartDateTimeUtc, and likewise for the
        /// end, with TimeZoneCode beside them. Nothing here derives one value from the other, so
        /// the sender must keep them consistent.
        /// </summary>
        public DateTime StartDateTimeUtc { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime EndDateTimeUtc { get; set; }
        public DateTime? TimecardRecievedDateTime { get; set; }
        public string TimeZoneCode { get; set; }
        public int WorksiteId { get; set; }
        public string CostCenterCd { get; set; }
        public decimal? MainAccountNumber { get; set; }
        public int? WinningAreaID { get; set; }
        public int? WinningClassID { get; set; }
        /// <summary>
        /// The clock fields are nullable, so a shift with no clock-in or clock-out has null here
        /// rather than a default date.
        /// </summary>
        public DateTime? ClockIn { get; set; }
        public decimal? ClockInDistance { get; set; }
        public DateTime? ClockOut { get; set; }
    }
}
