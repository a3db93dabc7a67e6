namespace RenviTro.Models
{
    /// <summary>
    /// A per diem match chosen to be booked against an availability.
    /// </summary>
    public class MatchToAdd
    {
        public string AreaName { get; set; }
        public string ClassName { get; set; }
        public int? AvailabilityId { get; set; }
        public int OrderId { get; set; }
        public int BranchId { get; set; }
        public int WorksiteId { get; set; }
    }
}
