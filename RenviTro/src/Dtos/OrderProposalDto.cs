/*
 * Groups proposed orders into three lists by order type: contract, direct hire and per diem.
 */
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class OrderProposalDto
    {
        public List<ContractMatchResultItem> ContractOrders { get; set; }

        public List<DirectHireMatchResultItem> DirectHireOrders { get; set; }

        public List<PerDiemMatchResultItem> PerDiemMatchOrders { get; set; }
    }
}
