/*
 * Wraps a list of a nurse's worksites, each with branch, client, account and display details.
 */
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class NurseWorksitesDto
    {
        /// <summary>
        /// These are public fields rather than properties, so code that reflects only on properties
        /// will not see them.
        /// </summary>
        public List<NurseWorksiteDto> Worksites;
    }

    public class NurseWorksiteDto
    {
        public int BranchId;
        public int Location;
        public string ClientCode;
        public string Name;
        public long AccountNumber;
        public bool MspClientInd;
        public int ClientId;
        public int WorksiteId;
        public string DisplayName;
        public bool ActiveInd;
    }
}
