using StaffingDTO;

namespace RenviTro.Models
{
    /// <summary>
    /// A lookup entry keyed by text, such as a state code.
    /// </summary>
    public class LookupItemAlpha
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public bool? Selected { get; set; }

        public LookupItemAlpha()
        {
        }

        public LookupItemAlpha(LookupItemDto lookupItemDto)
        {
            Id = lookupItemDto.Id;
            Name = lookupItemDto.Name;
            SortOrder = lookupItemDto.SortOrder;
            Selected = lookupItemDto.Selected;
        }
    }
}
