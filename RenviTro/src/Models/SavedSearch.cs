/*
 * Maps a saved-search DTO into model items, copying each item's id, name, order type, alert flag
 * and order ids.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    public class SavedSearch
    {
        public List<SavedSearchItem> SavedSearches { get; set; }
        public SavedSearch()
        {

        }
        public SavedSearch(SavedSearchDto savedSearchDto)
        {
            // When the DTO list is null or empty, SavedSearches stays null rather than becoming an
            // empty list, so readers must check for null.
            if(savedSearchDto.SavedSearches != null && savedSearchDto.SavedSearches.Count > 0)
            {
                SavedSearches = savedSearchDto.SavedSearches.Select(s =>
                {
                    return new SavedSearchItem(s);
                }).ToList();
            }
        }
    }

    public class SavedSearchItem
    {
        public int? SavedSearchId { get; set; }
        public List<int> OrderIds { get; set; }
        public string Name { get; set; }
        public string OrderType { get; set; }
        public bool Alert { get; set; }
        public SavedSearchItem()
        {

        }

        public SavedSearchItem(SavedSearchItemDto itemDto)
        {
            SavedSearchId = itemDto.SavedSearchId;
            Name = itemDto.Name;
            // Copies the ids into a new list so later changes to the DTO's list don't reach this
            // item; this throws if OrderIds is null.
            OrderIds = itemDto.OrderIds.Select(s => s).ToList();
            OrderType = itemDto.OrderType;
            Alert = itemDto.Alert;
        }
    }
}
