/*
 * Wraps a contract search filter under the ContractFilter property.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using StaffingDTO;

namespace RenviTro.Dtos
{
    public class ContractFilterParent
    {
        public ContractDirectHireFilterDto ContractFilter { get; set; }
    }
}
