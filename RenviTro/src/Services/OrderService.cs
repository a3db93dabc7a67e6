/*
 * Each method maps its arguments to an endpoint URI and, for the two order actions, to a request
 * body, then returns the inherited GetApiData or PostApiData result unchanged. The worksite and
 * contract lookups name ApiResponseFormat.FavoriteServices, while the three searches and both
 * order actions leave the format at its default. The searches hand the whole SearchFilter to
 * ApiEndpointInfo, which turns it into the URI.
 */
using Prism.Events;
using RenviTro.Dtos;
using RenviTro.Models;
using StaffingDTO.Freelancer.Orders;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// Contract orders and worksites (FavoriteServices API) and the order searches, proposals
    /// and matches (employee API).
    /// </summary>
    public class OrderService : ApiServiceBase, IOrderService
    {
        public OrderService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<ClientDto>> GetClientWorksite(int clientId, int branchId)
        {
            return await GetApiData<ClientDto>(ApiEndpointInfo.ClientWorksiteUri(clientId, branchId), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<WorksiteDto>> GetWorksiteCostcenter(int worksiteId)
        {
            return await GetApiData<WorksiteDto>(ApiEndpointInfo.WorksiteCostcenterUri(worksiteId), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// This method and ContractSearchOrderSearch both use ApiEndpointInfo.ContractSearchUri and
        /// are told apart only by argument type; a null orderid is handed on as it is.
        /// </summary>
        public async Task<ApiReturnData<ContractSearchDto>> ContractSearch(int? orderid)
        {
            return await GetApiData<ContractSearchDto>(ApiEndpointInfo.ContractSearchUri(orderid), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// The three searches differ only in URI builder and in the result item type:
        /// AvailabilityDto, ContractMatchResultItem or DirectHireMatchResultItem.
        /// </summary>
        public async Task<ApiReturnData<List<AvailabilityDto>>> PerDiemOrderSearch(SearchFilter Parameters)
        {
            return await GetApiData<List<AvailabilityDto>>(ApiEndpointInfo.PerDiemSearchUri(Parameters), string.Empty, true);
        }

        public async Task<ApiReturnData<List<ContractMatchResultItem>>> ContractSearchOrderSearch(SearchFilter Parameters)
        {
            return await GetApiData<List<ContractMatchResultItem>>(ApiEndpointInfo.ContractSearchUri(Parameters), string.Empty, true);
        }

        public async Task<ApiReturnData<List<DirectHireMatchResultItem>>> DirectHireOrderSearch(SearchFilter Parameters)
        {
            return await GetApiData<List<DirectHireMatchResultItem>>(ApiEndpointInfo.DirectHireSearchUri(Parameters), string.Empty, true);
        }

        /// <summary>
        /// Proposes the signed-in nurse to a contract or direct hire order.
        /// </summary>
        public async Task<ApiReturnData<AttachResult>> ProposeToOrder(Match match)
        {
            // The profile id is the nameid claim of the stored identity. When there is no identity
            // or the claim is not an integer, TryParse leaves profileId at 0, and 0 is still
            // posted.
            int.TryParse(LocalProfileService.GetApiIdentity()?.nameid, out var profileId);
            // A null CurrentOrderStatus is sent as 0.
            var request = new ProposeFreelancerToOrderRequest { ProfileId = profileId, OrderStatusId = match.CurrentOrderStatus ?? 0 };
            return await PostApiData<AttachResult>(ApiEndpointInfo.ProposeToOrderUri(match.OrderId), request, true);
        }

        /// <summary>
        /// Books a per diem order for the match's availability.
        /// </summary>
        public async Task<ApiReturnData<AttachResult>> MatchToOrder(Match match)
        {
            // The body copies six match fields into MatchToAdd and wraps it in MatchToAddDto;
            // OrderId is sent both here and in the URI.
            var request = new MatchToAddDto(new MatchToAdd
            {
                AreaName = match.AreaName,
                ClassName = match.ClassName,
                AvailabilityId = match.AvailabilityId,
                OrderId = match.OrderId,
                BranchId = match.BranchId,
                WorksiteId = match.WorksiteId
            });
            return await PostApiData<AttachResult>(ApiEndpointInfo.MatchToOrderUri(match.OrderId), request, true);
        }
    }
}
