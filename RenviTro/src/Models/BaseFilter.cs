/*
 * Abstract base for saved order-search filters, holding the order type, the saved search's id and
 * name, and lookup lists for frequencies, areas, classes, facilities and worksites. The DTO
 * constructor replaces a list only when the DTO supplies items for it, so absent or empty groups
 * keep their empty default lists. LoadFrequencies lets derived classes set frequencies with the
 * "Never" entry folded into the first remaining choice.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;

namespace RenviTro.Models
{
    public abstract class BaseFilter
    {
        public List<LookupItem> Frequencies { get; set; } = new List<LookupItem>();
        public string SavedOrderSearchName { get; set; } = string.Empty;
        public int? SavedOrderSearchId { get; set; }
        public int? OrderTypeId { get; set; }
        public string OrderTypeName { get; set; }
        public List<LookupItem> Areas { get; set; } = new List<LookupItem>();
        public List<LookupItem> Classes { get; set; } = new List<LookupItem>();
        public List<LookupItem> Facilities { get; set; } = new List<LookupItem>();
        public List<LookupItem> WorkSites { get; set; } = new List<LookupItem>();

        protected BaseFilter()
        { }

        protected BaseFilter(BaseFilterDto filterDto)
        {
            OrderTypeId = filterDto.OrderType?.Id;
            OrderTypeName = filterDto.OrderType?.Name;
            SavedOrderSearchId = filterDto.Id;
            SavedOrderSearchName = filterDto.Name;

            // A null group yields 0 and is skipped. A group that is present but has null Items
            // throws, because Length is read without a null check.
            if ((filterDto.Areas?.Items.Length ?? 0) != 0)
            {
                Areas = filterDto.Areas.Items.Select(c => new LookupItem(c)).ToList();
            }
            if ((filterDto.Classes?.Items.Length ?? 0) != 0)
            {
                Classes = filterDto.Classes.Items.Select(c => new LookupItem(c)).ToList();
            }
            if ((filterDto.Frequency?.Items.Length ?? 0) != 0)
            {
                Frequencies = filterDto.Frequency.Items.Select(c => new LookupItem(c)).ToList();
            }
            if ((filterDto.Facilities?.Items.Length ?? 0) != 0)
            {
                Facilities = filterDto.Facilities.Items.Select(c => new LookupItem(c)).ToList();
            }
            if ((filterDto.WorkSites?.Items.Length ?? 0) != 0)
            {
                WorkSites = filterDto.WorkSites.Items.Select(c => new LookupItem(c)).ToList();
            }

        }

        /// <summary>
        /// An empty array returns early and leaves Frequencies unchanged, while a null array
        /// throws. For example, [Never (selected), Weekly, Monthly] becomes [Weekly (selected),
        /// Monthly]. If Never is not selected, Weekly keeps its own selection. If Never is the only
        /// entry, Frequencies becomes empty.
        /// </summary>
        protected void LoadFrequencies(StaffingDTO.LookupItemDto[] frequenciesList)
        {
            if (frequenciesList.Length == 0) return;

            var frequencies = frequenciesList.Select(c => new LookupItem(c)).ToList();
            // The name match ignores case, so "NEVER" also qualifies. Only the first match is
            // removed, and an item with a null Name throws here.
            var never = frequencies.FirstOrDefault(f => f.Name.Equals("Never", System.StringComparison.CurrentCultureIgnoreCase));

            if (never != null)
            {
                frequencies.Remove(never);

                var first = frequencies.FirstOrDefault();

                if (first != null)
                {
                    if (never.Selected.HasValue)
                    {
                        if (never.Selected.Value)
                        {
                            first.Selected = true;
                        }
                    }
                }
            }

            Frequencies = frequencies;
        }
    }
}
