/*
 * Extends the base filter with a city and a list of states, filled from the DTO after the base
 * constructor runs.
 */
using System.Collections.Generic;
using System.Linq;
using RenviTro.Dtos;
using RenviTro.Extensions;
using StaffingDTO;

namespace RenviTro.Models
{
    public class ContractDirectHireFilter : BaseFilter
    {

        public string City { get; set; } = string.Empty;    
        public List<LookupItemAlpha> States { get; set; } = new List<LookupItemAlpha>();

        public ContractDirectHireFilter()
        {

        }

        public ContractDirectHireFilter(ContractDirectHireFilterDto contractDirectHireFilterDto) : base(contractDirectHireFilterDto)
        {
            // Reads States.Items directly, so both must be non-null; with zero items, the empty
            // list from the initializer is kept.
            if (contractDirectHireFilterDto.States.Items.Length > 0)
            {
                States = contractDirectHireFilterDto.States.Items.Select(c => new LookupItemAlpha(c)).ToList();
            }
            // Overwrites the empty-string default, so a null City in the DTO leaves City null.
            City = contractDirectHireFilterDto.City;
        }
    }
}
