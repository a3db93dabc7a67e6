using StaffingDTO;

namespace RenviTro.Models
{
    /// <summary>
    /// A lookup entry with a numeric id, selectable in a filter.
    /// </summary>
    public class LookupItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public bool? Selected { get; set; }

        public LookupItem()
        {
        }

        /// <summary>
        /// The DTO carries its id as text; an id that is not a number reads as 0.
        /// </summary>
        public LookupItem(LookupItemDto lookupItemDto)
        {
            int.TryParse(lookupItemDto.Id, out var id);
            Id = id;
            Name = lookupItemDto.Name;
            SortOrder = lookupItemDto.SortOrder;
            Selected = lookupItemDto.Selected;
        }
    }
}
