/*
 * Wraps a direct-hire search filter under the DirectHireFilter property.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using StaffingDTO;

namespace RenviTro.Dtos
{
    public class DirectHireFilterParent
    {
        public ContractDirectHireFilterDto DirectHireFilter { get; set; }
    }



}
