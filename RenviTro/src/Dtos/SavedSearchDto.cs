using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// The nurse's saved order searches.
    /// </summary>
    public class SavedSearchDto
    {
        public List<SavedSearchItemDto> SavedSearches { get; set; }
    }

    public class SavedSearchItemDto
    {
        public int? SavedSearchId { get; set; }
        public string Name { get; set; }
        public IEnumerable<int> OrderIds { get; set; }
        public string OrderType { get; set; }
        public bool Alert { get; set; }
    }

    /// <summary>
    /// Id of a saved search after it was added or changed.
    /// </summary>
    public class SavedOrderSearchModifiedDto
    {
        public int? Id { get; set; }
    }

    /// <summary>
    /// A saved search to change, named by its id.
    /// </summary>
    public class AddOrUpdateOrderSavedSearchDto : ModifyOrderSavedSearchDto
    {
        public int? SavedOrderSearchId { get; set; }
    }
}
