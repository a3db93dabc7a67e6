namespace StaffingDTO.Common
{
    /// <summary>
    /// One employment history entry of a profile. ProfileEmploymentHistoryId is null until the
    /// record is stored.
    /// </summary>
    public class EmploymentRecord
    {
        public int? ProfileEmploymentHistoryId { get; set; }
    }
}
