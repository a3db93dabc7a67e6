namespace StaffingDTO.Common
{
    /// <summary>
    /// One education entry of a profile. An Id of 0 or less marks a record not yet stored.
    /// </summary>
    public class EducationRecord
    {
        public int Id { get; set; }
    }
}
