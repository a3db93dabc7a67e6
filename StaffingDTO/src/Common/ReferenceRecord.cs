namespace StaffingDTO.Common
{
    /// <summary>
    /// One professional reference of a profile. Id is null (or 0) until the record is stored.
    /// </summary>
    public class ReferenceRecord
    {
        public int? Id { get; set; }
    }
}
