/*
 * Wraps one per diem saved search filter in a single property.
 */
namespace RenviTro.Dtos
{
    public class PerDiemSavedSearchGetterParent
    {
        public PerDiemFilterDto PerDiemSavedSearches { get; set; }
    }
}
