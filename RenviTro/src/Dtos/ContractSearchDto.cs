using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Contract Search
    /// </summary>
    public class ContractSearchDto
    {
        /// <summary>
        /// Clients
        /// </summary>
        public List<ClientDto> Clients { get; set; }
        /// <summary>
        /// Each OrderId should appear at most once. The name and date lookups use SingleOrDefault
        /// and throw on duplicates.
        /// </summary>
        public List<ContractDto> Contracts { get; set; }
    }
}
