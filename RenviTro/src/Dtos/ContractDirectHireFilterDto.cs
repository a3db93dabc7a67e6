/*
 * Search filter used by both contract and direct-hire searches, adding city fields and a state
 * lookup to BaseFilterDto.
 */
using StaffingDTO;

namespace RenviTro.Dtos
{
    public class ContractDirectHireFilterDto : BaseFilterDto
    {
        public string City { get; set; }
        public string CityName { get; set; }
        public LookupDto States { get; set; }
    }
}
