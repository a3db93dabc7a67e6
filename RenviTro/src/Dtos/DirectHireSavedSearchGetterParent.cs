/*
 * Wraps a direct-hire filter under the DirectHireSavedSearches property.
 */
using RenviTro.Dtos;
using StaffingDTO;
namespace RenviTro.Dtos
{
    public class DirectHireSavedSearchGetterParent
    {
        public ContractDirectHireFilterDto DirectHireSavedSearches { get; set; }
    }
}
