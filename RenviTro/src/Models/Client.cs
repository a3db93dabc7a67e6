/*
 * Builds a client model from its DTO, turning each worksite DTO into a Worksite in the same order.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    public class Client : IClient
    {
        public Client(ClientDto clientDto)
        {
            ClientId = clientDto.ClientId;
            ClientName = clientDto.ClientName;
            // ToList creates a new list, so later changes to Worksites do not alter the DTO's
            // collection.
            Worksites = clientDto.Worksites.Select(w => new Worksite(w)).ToList();
        }

        public int ClientId { get; set; }
        public string ClientName { get; set; }
        public List<Worksite> Worksites { get; set; }
        
    }
}
