/*
 * Declares a worksite's settable shape: id, name, address, account number, cost centers, an
 * alternate timecard flag and message, and optional clock-in limits.
 */
using System.Collections.Generic;

namespace RenviTro.Models
{
    public interface IWorksite
    {
        int WorksiteId { get; set; }
        string WorksiteName { get; set; }
        Address Address { get; set; }
        long AccountNumber { get; set; }
        bool AltTimecardFlag { get; set; }
        string AltTimecardMessage { get; set; }
        List<CostCenter> CostCenters { get; set; }
        int? DisclosureID { get; set; }
        int? TimeEntryMealBreakPolicyID { get; set; }
        bool? EnableClockInOut { get; set; }
        decimal? MaxClockInDistanceMiles { get; set; }
    }
}
