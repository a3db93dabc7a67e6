/*
 * Fetches contract search, client and worksite data from IOrderService and wraps each in a
 * RepositoryResult holding a model built from the returned DTO. Client and worksite lookups first
 * search in-memory lists kept for the instance's lifetime, call the service only on a miss and
 * then add what came back. Contract search always goes to the service. API errors are logged
 * through ErrorService, and the text it returns becomes the caller's message. When offline, the
 * network resource message is returned without logging, and thrown exceptions are logged and
 * reported the same way as API errors.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.Repositories;
using RenviTro.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public class OrderRepository : IOrderRepository
    {
        private IOrderService OrderService { get; }

        private IConnectivityService ConnectivityService { get; }

        protected IErrorService ErrorService { get; }

        /// <summary>
        /// Filled only by the lookup methods below and never cleared, so an entry stays for the
        /// repository's lifetime and later server changes to that client or worksite are not seen
        /// by this instance.
        /// </summary>
        private List<ClientDtoData> ClientDtoCached { get; }
        private List<WorksiteDto> WorksiteDtoCached { get; }

        public OrderRepository(IOrderService orderService, IConnectivityService connectivityService, IErrorService errorService)
        {
            OrderService = orderService;
            ConnectivityService = connectivityService;
            ErrorService = errorService;

            ClientDtoCached = new List<ClientDtoData>();
            WorksiteDtoCached = new List<WorksiteDto>();
        }

        public async Task<RepositoryResult<ContractSearch>> ContractSearchAsync(int? orderId = null)
        {
            RepositoryResult<ContractSearch> results = new RepositoryResult<ContractSearch>();

            try
            {
                // Only the connected branch calls the service; offline goes straight to the
                // network message with nothing logged.
                if (ConnectivityService.CheckForConnection())
                {
                    ApiReturnData<ContractSearchDto> apiResults = await OrderService.ContractSearch(orderId);

                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        // The caller sees whatever BuildAndLogError returns for the API text and
                        // reference number, not necessarily the raw API text.
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResults.ErrorMsg, "OrderRepository:ContractSearchAsync", apiResults.ErrorReferenceNumber, Models.ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new ContractSearch(apiResults.Data);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                    return results;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with BuildAndLogError's default error type, and its
                // returned text becomes the message.
                results.ErrorMsg = ErrorService.BuildAndLogError(e, "OrderRepository.ContractSearchAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        public async Task<RepositoryResult<Client>> GetClientWorksiteAsync(int clientId, int branchId)
        {
            RepositoryResult<Client> results = new RepositoryResult<Client>();

            try
            {
                // The cache key is the id pair: client 5 at branch 2 and client 5 at branch 3 are
                // separate entries, each costing its own service call.
                ClientDtoData result = ClientDtoCached.FirstOrDefault(cd => cd.ClientId == clientId && cd.BranchId == branchId);

                if (result != null)
                {
                    // A cache hit never touches connectivity, so previously fetched clients still
                    // resolve offline; each hit builds a new Client from the same cached DTO.
                    results.Data = new Client(result.ClientDto);
                    results.Status = RepositoryResultStatus.Success;
                    return results;
                }

                if (ConnectivityService.CheckForConnection())
                {
                    ApiReturnData<ClientDto> apiResults = await OrderService.GetClientWorksite(clientId, branchId);

                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResults.ErrorMsg, "OrderRepository:ClientWorksiteSearchAsync", apiResults.ErrorReferenceNumber, Models.ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    // If Data is null, the ClientDtoData constructor throws before Add runs; the
                    // catch below turns that into Failure, so nothing is cached for it.
                    ClientDtoCached.Add(new ClientDtoData(clientId, branchId, apiResults.Data));
                    results.Data = new Client(apiResults.Data);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                    return results;
                }
            }
            catch (Exception e)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(e, "OrderRepository.ClientWorksiteSearchAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        public async Task<RepositoryResult<Worksite>> GetWorksiteCostcenterAsync(int worksiteId)
        {
            RepositoryResult<Worksite> results = new RepositoryResult<Worksite>();

            try
            {
                // Hits depend on the WorksiteId carried by the returned DTO, so a later request
                // finds the entry only if that id equals the requested one.
                WorksiteDto result = WorksiteDtoCached.FirstOrDefault(ws => ws.WorksiteId == worksiteId);

                if (result != null)
                {
                    results.Data = new Worksite(result);
                    results.Status = RepositoryResultStatus.Success;
                    return results;
                }

                if (ConnectivityService.CheckForConnection())
                {
                    ApiReturnData<WorksiteDto> apiResults = await OrderService.GetWorksiteCostcenter(worksiteId);

                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResults.ErrorMsg, "OrderRepository:WorksiteCostcenterSearchAsync", apiResults.ErrorReferenceNumber, Models.ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                    // A null Data is not added, so the lookup above never meets a null entry.
                    if (apiResults.Data != null)
                        WorksiteDtoCached.Add(apiResults.Data);
                    results.Data = new Worksite(apiResults.Data);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                    return results;
                }
            }
            catch (Exception e)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(e, "OrderRepository.WorksiteCostcenterSearchAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Pairs the requested client and branch ids with the returned DTO, since the cache is
        /// searched by what was asked for rather than by fields inside the DTO.
        /// </summary>
        public class ClientDtoData
        {
            public int ClientId { get; set; }
            public int BranchId { get; set; }
            public ClientDto ClientDto { get; set; }

            public ClientDtoData(int clientId, int branchId, ClientDto client)
            {
                ClientId = clientId;
                BranchId = branchId;
                ClientDto = client;
                // The fields are set before this check, but the throw means no instance exists for
                // a null DTO, so every cache entry holds a non-null ClientDto.
                if (client == null)
                    throw new NullReferenceException("No worksite received.");
            }
        }
    }
}
