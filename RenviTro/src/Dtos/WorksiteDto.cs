using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// A worksite as the service sends it: address and coordinates, account number, cost centers
    /// and the timecard rules that apply there.
    /// </summary>
    public class WorksiteDto
    {
        public int WorksiteId { get; set; }
        public string WorksiteName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public decimal GeoLatitude { get; set; }
        public decimal GeoLongitude { get; set; }
        public long AccountNumber { get; set; }
        public bool AltTimecardFlag { get; set; }
        public string AltTimecardMessage { get; set; }
        public List<CostCenterDto> CostCenters { get; set; }
        public int? DisclosureID { get; set; }
        public int? TimeEntryMealBreakPolicyID { get; set; }
        public bool? EnableClockInOut { get; set; }
        public decimal? MaxClockInDistanceMiles { get; set; }
    }
}
