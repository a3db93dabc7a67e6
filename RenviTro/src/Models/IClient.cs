/*
 * Client with an id, a name and the list of its worksites.
 */
using System.Collections.Generic;

namespace RenviTro.Models
{
    public interface IClient
    {
        int ClientId { get; set; }
        string ClientName { get; set; }
        List<Worksite> Worksites { get; set; }
        
    }
}
