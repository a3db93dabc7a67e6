/*
 * Declares the order calls: client worksite and cost-center lookups, a contract search by an
 * optional order id, three order searches driven by a SearchFilter, and proposing or matching to
 * an order.
 */
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IOrderService
    {
        Task<ApiReturnData<ClientDto>> GetClientWorksite(int clientId, int branchId);
        Task<ApiReturnData<WorksiteDto>> GetWorksiteCostcenter(int worksiteId);
        Task<ApiReturnData<ContractSearchDto>> ContractSearch(int? orderid);
        Task<ApiReturnData<List<AvailabilityDto>>> PerDiemOrderSearch(SearchFilter Parameters);
        /// <summary>
        /// Each order kind, per diem, contract and direct hire, has its own search and its own
        /// result item type.
        /// </summary>
        Task<ApiReturnData<List<ContractMatchResultItem>>> ContractSearchOrderSearch(SearchFilter Parameters);
        Task<ApiReturnData<List<DirectHireMatchResultItem>>> DirectHireOrderSearch(SearchFilter Parameters);
        /// <summary>
        /// ProposeToOrder and MatchToOrder take the same Match input and return the same
        /// AttachResult.
        /// </summary>
        Task<ApiReturnData<AttachResult>> ProposeToOrder(Match match);
        Task<ApiReturnData<AttachResult>> MatchToOrder(Match match);
    }
}
