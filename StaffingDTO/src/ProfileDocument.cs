/*
 * Identifies a profile document and its file, with a failure reason text.
 */
namespace StaffingDTO
{
    public class ProfileDocument
    {
        public int DocumentId { get; set; }
        public int FileId { get; set; }
        public string FailedReason { get; set; }
    }
}
