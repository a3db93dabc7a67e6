/*
 * Wraps a client's cost center DTOs as CostCenter models.
 */
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    /// <summary>
    /// The cost centers of a client account.
    /// </summary>
    public class ClientCostCenters
    {
        public List<CostCenter> CostCenters { get; set; } = new List<CostCenter>();

        public ClientCostCenters()
        {
        }

        public ClientCostCenters(List<ClientCostCenterDto> costCenters)
        {
            // A null DTO list gives an empty list rather than null, so callers can enumerate
            // CostCenters at once.
            CostCenters = costCenters?.Select(c => new CostCenter(c)).ToList() ?? new List<CostCenter>();
        }
    }
}
