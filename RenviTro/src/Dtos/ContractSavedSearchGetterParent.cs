/*
 * Wraps a contract filter under the ContractSavedSearches property.
 */
using RenviTro.Dtos;
using StaffingDTO;

namespace RenviTro.Dtos
{
    public class ContractSavedSearchGetterParent
    {
        public ContractDirectHireFilterDto ContractSavedSearches { get; set; }
    }
}
