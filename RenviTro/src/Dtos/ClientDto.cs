using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Client together with its worksites. ContractSelection uses this to resolve worksite names.
    /// </summary>
    public class ClientDto
    {
        /// <summary>
        /// Client ID
        /// </summary>
        public int ClientId { get; set; }
        /// <summary>
        /// Client Name
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// Worksites
        /// </summary>
        public List<WorksiteDto> Worksites { get; set; }
    }
}
