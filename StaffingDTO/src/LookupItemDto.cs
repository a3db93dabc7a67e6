/*
 * One lookup option: display name, string id, sort position and optional selection flag.
 */
namespace StaffingDTO {
    public class LookupItemDto {
        public string Name { get; set; }
        public string Id { get; set; }
        public int SortOrder { get; set; }
        public bool? Selected { get; set; }
    }
}
