/*
 * Maps a WorksiteDto onto a Worksite that implements IWorksite. Scalar fields are copied as they
 * are, an Address is built from the whole DTO, and each cost center DTO is converted to a
 * CostCenter. The parameterless constructor leaves CostCenters as an empty list.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// A client's worksite with its address, cost centers and timecard rules, built from its DTO.
    /// </summary>
    public class Worksite : IWorksite
    {
        public int WorksiteId { get; set; }
        public string WorksiteName { get; set; }
        public Address Address { get; set; }
        public long AccountNumber { get; set; }
        public bool AltTimecardFlag { get; set; }
        public string AltTimecardMessage { get; set; }
        public List<CostCenter> CostCenters { get; set; } = new List<CostCenter>();
        public int? DisclosureID { get; set; }
        public int? TimeEntryMealBreakPolicyID { get; set; }
        /// <summary>
        /// The nullable DTO values are copied unchanged, so a DTO without them leaves null here
        /// rather than false or 0.
        /// </summary>
        public bool? EnableClockInOut { get; set; }
        public decimal? MaxClockInDistanceMiles { get; set; }

        public Worksite()
        {
        }

        /// <summary>
        /// A null cost center list from the DTO gives an empty list.
        /// </summary>
        public Worksite(WorksiteDto worksiteDto)
        {
            WorksiteId = worksiteDto.WorksiteId;
            WorksiteName = worksiteDto.WorksiteName;
            // Address takes the DTO itself and reads its own fields from it.
            Address = new Address(worksiteDto);
            AccountNumber = worksiteDto.AccountNumber;
            AltTimecardFlag = worksiteDto.AltTimecardFlag;
            AltTimecardMessage = worksiteDto.AltTimecardMessage;
            // Builds a new list in the DTO's order, so later changes to the DTO's list do not
            // reach this worksite.
            CostCenters = worksiteDto.CostCenters?.Select(c => new CostCenter(c)).ToList() ?? new List<CostCenter>();
            DisclosureID = worksiteDto.DisclosureID;
            TimeEntryMealBreakPolicyID = worksiteDto.TimeEntryMealBreakPolicyID;
            EnableClockInOut = worksiteDto.EnableClockInOut;
            MaxClockInDistanceMiles = worksiteDto.MaxClockInDistanceMiles;
        }
    }
}
