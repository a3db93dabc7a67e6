/*
 * Models a contract search result: the matching clients with their worksites, and the contract
 * orders, each built from its DTO. ContractOrder adds client name and id to the base Order.
 * ContractCostCenter copies name, id and code from an existing CostCenter.
 */
using System.Collections.Generic;
using System.Linq;
using RenviTro.Dtos;
using RenviTro.Extensions;

namespace RenviTro.Models
{
    public class ContractSearch
    {
        public ContractSearch()
        {
        }

        /// <summary>
        /// Both lists are rebuilt in DTO order; Clients and Contracts are enumerated directly, so
        /// neither may be null.
        /// </summary>
        public ContractSearch(ContractSearchDto contractSearchDto)
        {
            Clients = contractSearchDto.Clients.Select(c => new Client(c)).ToList();
            Orders  = contractSearchDto.Contracts.Select(o => new ContractOrder(o)).ToList();
        }

        public List<Client> Clients { get; set; }
        public List<ContractOrder> Orders { get; set; }
    }

    public class ContractOrder : Order
    {
        public ContractOrder()
        {
        }

        public ContractOrder(ContractDto contractDto) : base(contractDto)
        {
            ClientName = contractDto.ClientName;
            ClientId = contractDto.ClientId;
        }

        public string ClientName { get; set; }
        public int? ClientId { get; set; }
    }

    public class ContractCostCenter : CostCenter
    {
        public ContractCostCenter()
        {
        }

        /// <summary>
        /// Copies only these three fields; any other CostCenter members keep their defaults.
        /// </summary>
        public ContractCostCenter(CostCenter costCenter)
        {
            Name = costCenter.Name;
            Id = costCenter.Id;
            Code = costCenter.Code;
        }
    }
}
