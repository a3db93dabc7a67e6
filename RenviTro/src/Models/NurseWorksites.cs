/*
 * Turns a list of worksite DTOs into NurseWorksite models, one per entry and in the same order.
 * NurseWorksite copies each DTO field and reads the two indicator fields into boolean properties.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// The worksites the nurse works at, with their account numbers.
    /// </summary>
    public class NurseWorksites
    {
        public List<NurseWorksite> Worksites { get; set; } = new List<NurseWorksite>();

        public NurseWorksites()
        {
        }

        public NurseWorksites(List<NurseWorksiteDto> worksites)
        {
            // A null list becomes an empty one, so Worksites can be enumerated without a null
            // check.
            Worksites = worksites?.Select(w => new NurseWorksite(w)).ToList() ?? new List<NurseWorksite>();
        }
    }

    public class NurseWorksite : INurseWorksite
    {
        public int BranchId { get; set; }
        public int Location { get; set; }
        public string ClientCode { get; set; }
        public string Name { get; set; }
        public long AccountNumber { get; set; }
        public bool IsMspClient { get; set; }
        public int ClientId { get; set; }
        public int WorksiteId { get; set; }
        /// <summary>
        /// DisplayName is stored as received and is not built from Name or ClientCode, unlike the
        /// computed DisplayName of CostCenter.
        /// </summary>
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }

        public NurseWorksite()
        {
        }

        /// <summary>
        /// The DTO is read without a null check, so a null worksite throws NullReferenceException.
        /// </summary>
        public NurseWorksite(NurseWorksiteDto worksite)
        {
            BranchId = worksite.BranchId;
            Location = worksite.Location;
            ClientCode = worksite.ClientCode;
            Name = worksite.Name;
            AccountNumber = worksite.AccountNumber;
            IsMspClient = worksite.MspClientInd;
            ClientId = worksite.ClientId;
            WorksiteId = worksite.WorksiteId;
            DisplayName = worksite.DisplayName;
            IsActive = worksite.ActiveInd;
        }
    }
}
