/*
 * Wraps an array of LookupItemDto entries as one lookup.
 */
namespace StaffingDTO
{
    public class LookupDto
    {
        public LookupItemDto[] Items { get; set; }
    }
}
