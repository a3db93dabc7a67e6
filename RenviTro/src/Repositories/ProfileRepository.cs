/*
 * Wraps the profile service's API calls into RepositoryResult objects that carry Data, Status and
 * ErrorMsg instead of throwing; the calls cover a worker's profile sections, saved order searches,
 * search filters, documents, tax and pay data. Each public method first asks ConnectivityService
 * whether a connection exists and, when offline, returns Failure with the resource network message
 * without calling the service. Online, it awaits one ProfileService call, turns a reported error
 * or a thrown exception into Failure with a message built and logged by ErrorService, and
 * otherwise puts the payload, mapped or not, into Data with Success. Most later methods route this
 * flow through the private ProcessFunc helper, which judges success by HTTP status rather than by
 * error text. The two nurse lookups instead go through the base class helper GetInformationAsync,
 * and the class keeps no state of its own beyond the injected services.
 */
using RenviTro.Dtos;
using RenviTro.Enums;
using RenviTro.Extensions;
using RenviTro.Models;
using RenviTro.Services;
using StaffingDTO.Common;
using StaffingDTO.DocAndCred;
using StaffingDTO.Freelancer.Profile;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    /// <summary>
    /// Repository over ProfileService that implements IProfileRepository and relies on the
    /// ConnectivityService and ErrorService members of BaseRepository for the connectivity check
    /// and error logging used by every method.
    /// </summary>
    public class ProfileRepository : BaseRepository, IProfileRepository
    {
        /// <summary>
        /// Service that performs the actual API requests; every data method here delegates to it,
        /// and it is set once in the constructor with only a getter exposed.
        /// </summary>
        public IProfileService ProfileService { get; }

        /// <summary>
        /// The cached-data, error and connectivity services go to the base class in that order,
        /// which differs from this constructor's parameter order; only the profile service is kept
        /// on this class.
        /// </summary>
        public ProfileRepository(IProfileService profileService, IConnectivityService connectivityService, IErrorService errorService, ICachedDataService cachedDataService)
            : base(cachedDataService, errorService, connectivityService)
        {
            ProfileService = profileService;
        }

        /// <summary>
        /// Fetches the cost centers for one client account and wraps apiResult.Data.CostCenters in
        /// a ClientCostCenters model. A non-blank ErrorMsg from the service takes priority over any
        /// data: it is logged with the service's reference number and returned as Failure with null
        /// Data.
        /// </summary>
        public async Task<RepositoryResult<ClientCostCenters>> GetClientCostCenters(long accountNumber)
        {
            var results = new RepositoryResult<ClientCostCenters>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.GetClientCostCenters(accountNumber);

                    // IsNullOrWhiteSpace means an error text made only of spaces counts as no
                    // error, so the code falls through to the data check.
                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(GetClientCostCenters)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    // Success is set only inside this branch; if the service returns neither an
                    // error nor data, the result is returned as it was constructed, with no Data
                    // or Status assigned here.
                    if (apiResult.Data != null)
                    {
                        results.Data = new ClientCostCenters(apiResult.Data.CostCenters);
                        results.Status = RepositoryResultStatus.Success;
                    }
                }
                else
                {
                    // Offline path: no request is made and the message comes straight from the
                    // resource file rather than through ErrorService, so nothing is logged.
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the ClientCostCenters constructor, is
                // logged without a reference number and reported as Failure with null Data.
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(GetClientCostCenters)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Passes a fetch delegate, a DTO-to-model mapping and refreshData to the base helper
        /// GetInformationAsync, typed with the returned model, the service DTO and a cache wrapper
        /// type. This method does no connectivity check or error handling of its own; it only
        /// supplies those two steps.
        /// </summary>
        public async Task<RepositoryResult<NurseInformation>> GetNurseInformationAsync(bool refreshData = false)
        {
            return await GetInformationAsync<NurseInformation, NurseInformationDto, NurseInformationCacheWrapper>(async () =>
            {
                return await ProfileService.GetNurseInformation();
            },
            (dto) =>
            {
                // Mapping step: the whole DTO goes to the NurseInformation constructor.
                return new NurseInformation(dto);
            }, refreshData);
        }

        public async Task<RepositoryResult<NurseWorksites>> GetNurseWorksitesAsync(bool refreshData = false)
        {
            // Same pattern as GetNurseInformationAsync, with NurseWorksites as the model and its
            // own cache wrapper type.
            return await GetInformationAsync<NurseWorksites, NurseWorksitesDto, NurseWorksitesCacheWrapper>(async () =>
            {
                return await ProfileService.GetNurseWorksites();
            },
            (dto) =>
            {
                // Only the Worksites collection of the DTO is passed on, unlike the nurse
                // information mapping, which takes the whole DTO.
                return new NurseWorksites(dto.Worksites);
            }, refreshData);
        }
        /// <summary>
        /// Loads one saved search and builds a SearchFilter from it, choosing the service call by
        /// comparing OrderTypeId with OrderTypeEnum values cast to int. Unlike the other methods,
        /// service errors and the offline case are raised as exceptions so that one catch block
        /// builds every failure result. An OrderTypeId that matches none of the three branches
        /// makes no request and returns the result as constructed.
        /// </summary>
        public async Task<RepositoryResult<SearchFilter>> GetOrderSearchFilter(int savedSearchId, int OrderTypeId)
        {
            var results = new RepositoryResult<SearchFilter>();


            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    // Per diem branch: an OrderTypeId equal to (int)OrderTypeEnum.PerDiem calls
                    // the per diem getter and reads PerDiemSavedSearches from the payload.
                    if (OrderTypeId == (int)OrderTypeEnum.PerDiem)
                    {
                        var apiResult = await ProfileService.PerDiemSavedSearchGetterAsync(savedSearchId);

                        if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                        {
                            // Throwing sends the service's message into the catch below, where it
                            // is logged without the service's ErrorReferenceNumber.
                            throw new Exception(apiResult.ErrorMsg);
                        }
                        else
                        {
                            // apiResult.Data is read without a null check, so a missing payload
                            // raises an exception that the catch turns into Failure.
                            results.Data = new SearchFilter(apiResult.Data.PerDiemSavedSearches);
                            results.Status = RepositoryResultStatus.Success;
                        }
                    }
                    else if (OrderTypeId == (int)OrderTypeEnum.Contract)
                    {
                        // Contract branch reads ContractSavedSearches; it and the direct hire
                        // branch build the same SearchFilter type from different payload
                        // properties.
                        var apiResult = await ProfileService.ContractSavedSearchGetterAsync(savedSearchId);

                        if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                        {
                            throw new Exception(string.IsNullOrWhiteSpace(apiResult.ErrorMsg) ? "Request for per diem data failed." : apiResult.ErrorMsg);
                        }
                        else
                        {
                          
                            results.Data = new SearchFilter(apiResult.Data.ContractSavedSearches);
                            results.Status = RepositoryResultStatus.Success;
                        }
                    }
                    else if (OrderTypeId == (int)OrderTypeEnum.DirectHire)
                    {
                        // Direct hire branch mirrors the contract branch, reading
                        // DirectHireSavedSearches.
                        var apiResult = await ProfileService.DirectHireSavedSearchGetterAsync(savedSearchId);

                        if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                        {
                            throw new Exception(string.IsNullOrWhiteSpace(apiResult.ErrorMsg) ? "Request for direct hire data failed." : apiResult.ErrorMsg);
                        }
                        else
                        {
                            results.Data = new SearchFilter(apiResult.Data.DirectHireSavedSearches);
                            results.Status = RepositoryResultStatus.Success;
                        }
                    }

                }
                else
                {
                    // Offline is raised as an exception here, so the network message passes
                    // through ErrorService and is logged, unlike the other methods, which assign
                    // it directly.
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }
                // Reached only on a success path or when no order type branch matched.
                return results;
            }
            catch (Exception ex)
            {
                // Every failure in this method, whether offline, a service error or a mapping
                // exception, ends here with Data cleared and Status Failure; ErrorMsg is whatever
                // ErrorService builds from the exception.
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(PerDiemSavedSearchGetterAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
                return results;
            }
        }

        /// <summary>
        /// Lists the user's saved searches; on success the entire apiResult.Data is handed to the
        /// SavedSearch constructor.
        /// </summary>
        public async Task<RepositoryResult<SavedSearch>> SavedSearchesAsync()
        {
            var results = new RepositoryResult<SavedSearch>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.SavedSearches();

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(SavedSearchesAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    // Unlike GetClientCostCenters, Success is set even when Data is null, so a
                    // null payload is left to the SavedSearch constructor to handle.
                    results.Data = new SavedSearch(apiResult.Data);
                    results.Status = RepositoryResultStatus.Success;
                    
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(SavedSearchesAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Deletes a saved search by id and reports the outcome as a bool: true only when the
        /// service returned no error text. Each failure path sets false explicitly, since a bool
        /// Data cannot be null.
        /// </summary>
        public async Task<RepositoryResult<bool>> SavedSearchDeleteAsync(int savedSearchId)
        {
            var results = new RepositoryResult<bool>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.SavedSearchDelete(savedSearchId);

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(SavedSearchDeleteAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = false;
                        return results;
                    }

                    // Any payload the service returned is ignored; the absence of an error message
                    // is the sole success signal.
                    results.Data = true;
                    results.Status = RepositoryResultStatus.Success;

                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = false;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(SavedSearchDeleteAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = false;
            }

            return results;
        }

        /// <summary>
        /// Fetches the user's order proposals and wraps the whole payload in a Submittal, with the
        /// same offline, error and exception handling as SavedSearchesAsync.
        /// </summary>
        public async Task<RepositoryResult<Submittal>> OrderProposalsAsync()
        {
            var results = new RepositoryResult<Submittal>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.OrderProposals();

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(OrderProposalsAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new Submittal(apiResult.Data);
                    results.Status = RepositoryResultStatus.Success;

                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(OrderProposalsAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Fetches the available per diem filter options; apiResult.Data.PerDiemFilter feeds the
        /// PerDiemFilter model.
        /// </summary>
        public async Task<RepositoryResult<PerDiemFilter>> PerDiemSavedSearchFiltersAsync()
        {
            var results = new RepositoryResult<PerDiemFilter>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.PerDiemSavedSearchFiltersAsync();

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(PerDiemSavedSearchFiltersAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new PerDiemFilter(apiResult.Data.PerDiemFilter);
                    results.Status = RepositoryResultStatus.Success;

                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(PerDiemSavedSearchFiltersAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Contract and direct hire filters share the ContractDirectHireFilter model, each built
        /// from its own payload property; this method calls ContractFiltersAsync and reads
        /// ContractFilter.
        /// </summary>
        public async Task<RepositoryResult<ContractDirectHireFilter>> ContractSavedSearchFiltersAsync()
        {
            var results = new RepositoryResult<ContractDirectHireFilter>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.ContractFiltersAsync();

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(ContractSavedSearchFiltersAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new ContractDirectHireFilter(apiResult.Data.ContractFilter);
                    results.Status = RepositoryResultStatus.Success;

                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(ContractSavedSearchFiltersAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Direct hire counterpart of ContractSavedSearchFiltersAsync, calling
        /// DirectHireFiltersAsync and reading DirectHireFilter from the payload.
        /// </summary>
        public async Task<RepositoryResult<ContractDirectHireFilter>> DirectHireSavedSearchFiltersAsync()
        {
            var results = new RepositoryResult<ContractDirectHireFilter>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.DirectHireFiltersAsync();

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(DirectHireSavedSearchFiltersAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new ContractDirectHireFilter(apiResult.Data.DirectHireFilter);
                    results.Status = RepositoryResultStatus.Success;

                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.DirectHireFiltersAsync", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Loads one per diem saved search by id, but builds a PerDiemFilter from
        /// PerDiemSavedSearches, whereas GetOrderSearchFilter builds a SearchFilter from the same
        /// call. Errors are returned directly with the reference number rather than thrown.
        /// </summary>
        public async Task<RepositoryResult<PerDiemFilter>> PerDiemSavedSearchGetterAsync(int savedSearchId)
        {
            var results = new RepositoryResult<PerDiemFilter>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.PerDiemSavedSearchGetterAsync(savedSearchId);

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(PerDiemSavedSearchGetterAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }


                    results.Data = new PerDiemFilter(apiResult.Data.PerDiemSavedSearches);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(PerDiemSavedSearchGetterAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Loads a contract saved search by id into ContractDirectHireFilter;
        /// DirectHireSavedSearchGetterAsync below uses the same model for direct hire searches.
        /// </summary>
        public async Task<RepositoryResult<ContractDirectHireFilter>> ContractSavedSearchGetterAsync(int savedSearchId)
        {
            var results = new RepositoryResult<ContractDirectHireFilter>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.ContractSavedSearchGetterAsync(savedSearchId);

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(ContractSavedSearchGetterAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }


                    results.Data = new ContractDirectHireFilter(apiResult.Data.ContractSavedSearches);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(ContractSavedSearchGetterAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Direct hire counterpart of ContractSavedSearchGetterAsync, reading
        /// DirectHireSavedSearches from the payload.
        /// </summary>
        public async Task<RepositoryResult<ContractDirectHireFilter>> DirectHireSavedSearchGetterAsync(int savedSearchId)
        {
            var results = new RepositoryResult<ContractDirectHireFilter>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.DirectHireSavedSearchGetterAsync(savedSearchId);

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(DirectHireSavedSearchGetterAsync)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }


                    results.Data = new ContractDirectHireFilter(apiResult.Data.DirectHireSavedSearches);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(DirectHireSavedSearchGetterAsync)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Creates a saved search from the given DTO, which goes to the service unchanged, and
        /// returns only the new record's Id wrapped in a SavedSearchResult.
        /// </summary>
        public async Task<RepositoryResult<SavedSearchResult>> SavedSearchAdd(ModifyOrderSavedSearchDto modifyOrderSavedSearchDto)
        {
            var results = new RepositoryResult<SavedSearchResult>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.SavedSearchAdd(modifyOrderSavedSearchDto);

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(SavedSearchAdd)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new SavedSearchResult(apiResult.Data.Id);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(SavedSearchAdd)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Same flow as SavedSearchAdd but takes an AddOrUpdateOrderSavedSearchDto and calls the
        /// update endpoint; the Id the service returns is wrapped the same way.
        /// </summary>
        public async Task<RepositoryResult<SavedSearchResult>> SavedSearchUpdate(AddOrUpdateOrderSavedSearchDto addOrUpdateOrderSavedSearchDto)
        {
            var results = new RepositoryResult<SavedSearchResult>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.SavedSearchUpdate(addOrUpdateOrderSavedSearchDto);

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}:{nameof(SavedSearchUpdate)}", apiResult.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new SavedSearchResult(apiResult.Data.Id);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(SavedSearchUpdate)}", null);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Wrapping the call in a lambda defers it: ProcessFunc runs it only after the connectivity
        /// check, and nameof supplies the label used when logging a failure.
        /// </summary>
        public async Task<RepositoryResult<PersonalInformationProfile>> GetMyProfileInfo(int profileId, bool refreshData = false)
        {
            Func<Task<ApiReturnData<PersonalInformationProfile>>> func = async () => { return await ProfileService.GetMyProfileInfo(profileId); };
            return await ProcessFunc(func, nameof(GetMyProfileInfo));
        }

        /// <summary>
        /// Sends the edited profile and returns the profile the service sends back; through
        /// ProcessFunc, success depends on an HTTP 200 status.
        /// </summary>
        public async Task<RepositoryResult<PersonalInformationProfile>> SaveProfileInfo(PersonalInformationProfile saveProfileInfoData)
        {
            Func<Task<ApiReturnData<PersonalInformationProfile>>> func = async () => { return await ProfileService.SaveProfileInfo(saveProfileInfoData); };
            return await ProcessFunc(func, nameof(SaveProfileInfo));
        }

        /// <summary>
        /// Unlike SaveProfileEducation and SaveProfileReference, this makes a single service call
        /// for the employment record and does not branch on its Id here.
        /// </summary>
        public async Task<RepositoryResult<EmploymentRecord>> SaveProfileEmployment(int profileId, EmploymentRecord employmentRecord)
        {
            Func<Task<ApiReturnData<EmploymentRecord>>> func = async () => { return await ProfileService.SaveProfileEmployment(profileId, employmentRecord); };
            return await ProcessFunc(func, nameof(SaveProfileEmployment));
        }
        /// <summary>
        /// Returns the service's DeletedProfileDataResult as it is, rather than collapsing it to a
        /// bool as DeleteProfileEducation and DeleteProfileReference do.
        /// </summary>
        public async Task<RepositoryResult<DeletedProfileDataResult>> DeleteProfileEmployment(int profileId, int employmentRecordId)
        {
            Func<Task<ApiReturnData<DeletedProfileDataResult>>> func = async () => { return await ProfileService.DeleteProfileEmployment(profileId, employmentRecordId); };
            return await ProcessFunc(func, nameof(DeleteProfileEmployment));
        }

        /// <summary>
        /// This and the following profile section getters share one pattern: capture profileId in a
        /// lambda and let ProcessFunc check connectivity, call the service and turn the HTTP status
        /// into a result.
        /// </summary>
        public async Task<RepositoryResult<EducationProfile>> GetMyProfileEducation(int profileId, bool refreshData = false)
        {
            Func<Task<ApiReturnData<EducationProfile>>> func = async () => { return await ProfileService.GetMyProfileEducation(profileId); };
            return await ProcessFunc(func, nameof(GetMyProfileEducation));
        }

        public async Task<RepositoryResult<EmploymentProfile>> GetMyProfileEmployment(int profileId, bool refreshData = false)
        {
            Func<Task<ApiReturnData<EmploymentProfile>>> func = async () => { return await ProfileService.GetMyProfileEmployment(profileId); };
            return await ProcessFunc(func, nameof(GetMyProfileEmployment));
        }

        public async Task<RepositoryResult<SkillProfile>> GetMyProfileSkill(int profileId, bool refreshData = false)
        {
            Func<Task<ApiReturnData<SkillProfile>>> func = async () => { return await ProfileService.GetMyProfileSkill(profileId); };
            return await ProcessFunc(func, nameof(GetMyProfileSkill));
        }

        public async Task<RepositoryResult<ReferenceProfile>> GetMyReferences(int profileId, bool refreshData = false)
        {
            Func<Task<ApiReturnData<ReferenceProfile>>> func = async () => { return await ProfileService.GetMyReferences(profileId); };
            return await ProcessFunc(func, nameof(GetMyReferences));
        }

        public async Task<RepositoryResult<WorkPreferenceProfile>> GetMyWorkPreferences(int profileId, bool refreshData = false)
        {
            Func<Task<ApiReturnData<WorkPreferenceProfile>>> func = async () => { return await ProfileService.GetMyWorkPreferences(profileId); };
            return await ProcessFunc(func, nameof(GetMyWorkPreferences));
        }

        /// <summary>
        /// Returns the completion percentages DTO directly, with no model mapping.
        /// </summary>
        public async Task<RepositoryResult<ProfilePercentCompleteDTO>> GetProfilePercentages(int profileId)
        {
            Func<Task<ApiReturnData<ProfilePercentCompleteDTO>>> func = async () => { return await ProfileService.GetProfilePercentages(profileId); };
            return await ProcessFunc(func, nameof(GetProfilePercentages));
        }

        /// <summary>
        /// Same ProcessFunc flow written with an inline lambda; T is inferred as WorkPreferences
        /// from the service call's return type.
        /// </summary>
        public async Task<RepositoryResult<WorkPreferences>> SaveWorkPreferences(int profileId, WorkPreferences workPreference)
        {
            return await ProcessFunc(async () => { return await ProfileService.SaveWorkPreferences(profileId, workPreference); }, nameof(SaveWorkPreferences));
        }

        /// <summary>
        /// Handles its own flow instead of using ProcessFunc, so success means a non-null response
        /// with no error text, whatever the HTTP status. A null response is thrown so it reaches
        /// the catch, which logs it and reports Failure with Data false.
        /// </summary>
        public async Task<RepositoryResult<bool>> DeleteProfileEducation(int profileId, int educationId)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.DeleteProfileEducation(profileId, educationId);

                    // Checked before ErrorMsg is read, since reading it on a null apiResult would
                    // throw a less descriptive exception.
                    if (apiResult == null)
                    {
                        throw new Exception("API return data was null.");
                    }

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        result.Data = false;
                        result.Status = RepositoryResultStatus.Failure;
                        result.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}.{nameof(DeleteProfileEducation)}", apiResult.ErrorReferenceNumber);
                        return result;
                    }

                    result.Data = true;
                    result.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    result.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    result.Status = RepositoryResultStatus.Failure;
                    result.Data = false;
                }
            }
            catch(Exception ex)
            {
                // Logs through the overload without a reference number, then marks the result
                // false and Failure.
                ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(DeleteProfileEducation)}");
                result.Data = false;
                result.Status = RepositoryResultStatus.Failure;
            }

            return result;
        }

        /// <summary>
        /// Adds or updates an education record depending on its Id and returns the saved record
        /// from the service. A service error text and a missing result are both thrown, so the
        /// catch is the single place that marks Failure.
        /// </summary>
        public async Task<RepositoryResult<EducationRecord>> SaveProfileEducation(int profileId, EducationRecord educationRecord)
        {
            var result = new RepositoryResult<EducationRecord>();


            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    // The Id chooses the endpoint: a positive Id, for example 42, goes to
                    // UpdateProfileEducation, while zero or a negative value goes to
                    // AddProfileEducation. A null educationRecord throws when its Id is read, and
                    // the catch turns that into Failure.
                    ApiReturnData<EducationRecord> apiResult;
                    //This is an update
                    if (educationRecord.Id > 0)
                    {
                        apiResult = await ProfileService.UpdateProfileEducation(profileId, educationRecord);
                    }
                    else //This is a new record
                    {
                        apiResult = await ProfileService.AddProfileEducation(profileId, educationRecord);
                    }

                    // The null-conditional lets a null apiResult pass this check so the next check
                    // can report it; a present error text is rethrown as the exception message.
                    if (!string.IsNullOrWhiteSpace(apiResult?.ErrorMsg))
                    {
                        throw new Exception(apiResult.ErrorMsg);
                    }

                    // Also rejects a response that has no error text but no record, since the
                    // caller expects the saved record back.
                    if (apiResult == null || apiResult.Data == null)
                    {
                        throw new Exception("Failed to save the education record.");
                    }

                    result.Data = apiResult.Data;
                    result.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    result.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    result.Status = RepositoryResultStatus.Failure;
                    result.Data = null;
                }
            }
            catch(Exception ex)
            {
                // Any exception in the save path is logged without a reference number, and the
                // result goes back with null Data and Failure.
                ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(SaveProfileEducation)}");
                result.Data = null;
                result.Status = RepositoryResultStatus.Failure;
            }
            return result;
        }

        /// <summary>
        /// Adds or updates a reference the same way SaveProfileEducation does, choosing by Id &gt;
        /// 0. A service error is returned directly with its reference number instead of being
        /// thrown, and the catch copies the logged message into ErrorMsg.
        /// </summary>
        public async Task<RepositoryResult<ReferenceRecord>> SaveProfileReference(int profileId, ReferenceRecord referenceRecord)
        {
            var result = new RepositoryResult<ReferenceRecord>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    ApiReturnData<ReferenceRecord> apiResult;

                    //Edit an existing reference
                    if (referenceRecord.Id > 0)
                    {
                        apiResult = await ProfileService.UpdateProfileReference(profileId, referenceRecord);
                    }
                    else
                    {
                        apiResult = await ProfileService.AddProfileReference(profileId, referenceRecord);
                    }

                    // A null response is thrown so it is logged in the catch; it is checked before
                    // ErrorMsg is read.
                    if (apiResult == null)
                    {
                        throw new Exception("An exception occurred while saving the reference, the API return data was null.");
                    }

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        result.Data = null;
                        result.Status = RepositoryResultStatus.Failure;
                        result.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}.{nameof(SaveProfileReference)}", apiResult.ErrorReferenceNumber);
                        return result;
                    }

                    // Data may be null here and still count as Success, unlike
                    // SaveProfileEducation, which rejects a null record.
                    result.Data = apiResult.Data;
                    result.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    result.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    result.Status = RepositoryResultStatus.Failure;
                    result.Data = null;
                }
            }
            catch(Exception ex)
            {
                result.Data = null;
                result.Status = RepositoryResultStatus.Failure;
                result.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(SaveProfileReference)}");
            }

            return result;
        }

        /// <summary>
        /// Same shape as DeleteProfileEducation: a null response is thrown, a service error returns
        /// false with the reference number, and no error text means true.
        /// </summary>
        public async Task<RepositoryResult<bool>> DeleteProfileReference(int profileId, int profileReferenceId)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ProfileService.DeleteProfileReference(profileId, profileReferenceId);

                    if (apiResult == null)
                    {
                        throw new Exception("API return data was null.");
                    }

                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        result.Data = false;
                        result.Status = RepositoryResultStatus.Failure;
                        result.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, $"{nameof(ProfileRepository)}.{nameof(DeleteProfileReference)}", apiResult.ErrorReferenceNumber);
                        return result;
                    }

                    result.Data = true;
                    result.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    result.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    result.Status = RepositoryResultStatus.Failure;
                    result.Data = false;
                }
            }
            catch(Exception ex)
            {
                result.Data = false;
                result.Status = RepositoryResultStatus.Failure;
                result.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}.{nameof(DeleteProfileReference)}");
            }

            return result;
        }
        /// <summary>
        /// Lists profile documents and credentials; categoryId and includeExpireDocumentCount are
        /// optional and passed to the service even when null, leaving their handling to it.
        /// </summary>
        public async Task<RepositoryResult<ProfileDocAndCredDto>> GetMyProfileDocs(
    int profileId, int? categoryId = null, bool? includeExpireDocumentCount = null, bool refreshData = false)

        {
            Func<Task<ApiReturnData<ProfileDocAndCredDto>>> func = async () =>
            { return await ProfileService.GetMyProfileDocs(profileId, categoryId, includeExpireDocumentCount); };

            return await ProcessFunc(func, nameof(GetMyProfileDocs));
        }

        /// <summary>
        /// Fetches one document file for viewing and returns the service DTO unchanged.
        /// </summary>
        public async Task<RepositoryResult<ViewDocumentDto>> ViewDocumentFile(int profileId, int profileDocumentId)
        {
            Func<Task<ApiReturnData<ViewDocumentDto>>> func = async () =>
            { return await ProfileService.ViewDocumentFile(profileId, profileDocumentId); };
            return await ProcessFunc(func, nameof(ViewDocumentFile));
        }

        /// <summary>
        /// ProcessFunc returns a RepositoryResult&lt;string&gt;; the string payload is dropped and
        /// Data becomes true exactly when Status is Success, so an HTTP 200 response counts as
        /// deleted.
        /// </summary>
        public async Task<RepositoryResult<bool>> DeleteDocumentFile(int profileId, int referenceId, int profileDocumentId)
        {
            var result = new RepositoryResult<bool>();
            Func<Task<ApiReturnData<string>>> func = async () =>
            { return await ProfileService.DeleteDocumentFile(profileId, referenceId, profileDocumentId); };

            var rrString = await ProcessFunc(func, nameof(DeleteDocumentFile));

            // Example: a 404 response makes ProcessFunc return Failure, so Data is false and
            // ErrorMsg carries the message ErrorService built.
            result.Data = rrString.Status == RepositoryResultStatus.Success;
            result.ErrorMsg = rrString.ErrorMsg;
            result.Status = rrString.Status;

            return result;
        }

        /// <summary>
        /// Same result conversion as DeleteDocumentFile, applied to a whole document identified by
        /// referenceId rather than one of its files.
        /// </summary>
        public async Task<RepositoryResult<bool>> DeleteDocument(int profileId, int referenceId)
        {
            var result = new RepositoryResult<bool>();

            Func<Task<ApiReturnData<string>>> func = async () =>
            { return await ProfileService.DeleteDocument(profileId, referenceId); };

            var rrString = await ProcessFunc(func, nameof(DeleteDocument));

            result.Data = rrString.Status == RepositoryResultStatus.Success;
            result.ErrorMsg = rrString.ErrorMsg;
            result.Status = rrString.Status;

            return result;
        }

        /// <summary>
        /// Uploads a file for an existing document: byteData maps string keys to byte arrays and
        /// objects maps string keys to string values, and both dictionaries go to the service
        /// untouched.
        /// </summary>
        public async Task<RepositoryResult<NewDocumentFileDto>> NewDocumentFile(int profileId, int referenceId, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects)
        {
            Func<Task<ApiReturnData<NewDocumentFileDto>>> func = async () =>
            { return await ProfileService.NewDocumentFile(profileId, referenceId, byteData, objects); };

            return await ProcessFunc(func, nameof(NewDocumentFile));
        }


        /// <summary>
        /// Creates a new credential document from the same two dictionaries, without a referenceId,
        /// and returns the CredentialDocumentDto the service sends back.
        /// </summary>
        public async Task<RepositoryResult<CredentialDocumentDto>> NewDocument(int profileId, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects)
        {
            Func<Task<ApiReturnData<CredentialDocumentDto>>> func = async () =>
            { return await ProfileService.NewDocument(profileId, byteData, objects); };

            return await ProcessFunc(func, nameof(NewDocument));
        }

        /// <summary>
        /// Sends a list of credential validation requests and returns the service's list of
        /// ClientWorksiteCredentialResponseDto unchanged.
        /// </summary>
        public async Task<RepositoryResult<List<ClientWorksiteCredentialResponseDto>>> VerifyProfileDocumentCredential(int profileId, List<CredentialValidationRequestDto> credentialRequests)
        {
            Func<Task<ApiReturnData<List<ClientWorksiteCredentialResponseDto>>>> func = async () =>
            { return await ProfileService.VerifyProfileDocumentCredential(profileId, credentialRequests); };

            return await ProcessFunc(func, nameof(VerifyProfileDocumentCredential));
        }

        /// <summary>
        /// Reads the profile's W4 data; PutProfileW4InformationAsync below writes it back and
        /// returns the service's string payload rather than the updated resource.
        /// </summary>
        public async Task<RepositoryResult<ProfileW4InformationResource>> GetProfileW4InformationAsync(int profileId)
        {
            Func<Task<ApiReturnData<ProfileW4InformationResource>>> func = async () =>
            { return await ProfileService.GetProfileW4InformationAsync(profileId); };

            return await ProcessFunc(func, nameof(GetProfileW4InformationAsync));
        }

        public async Task<RepositoryResult<string>> PutProfileW4InformationAsync(int profileId, ProfileW4InformationResource profileW4InformationDto)
        {
            Func<Task<ApiReturnData<string>>> func = async () =>
            { return await ProfileService.PutProfileW4InformationAsync(profileId, profileW4InformationDto); };

            return await ProcessFunc(func, nameof(PutProfileW4InformationAsync));
        }

        public async Task<RepositoryResult<List<PaymentElectionResource>>> GetPaymentElectionAsync(int profileId)
        {
            Func<Task<ApiReturnData<List<PaymentElectionResource>>>> func = async () =>
            { return await ProfileService.GetPaymentElectionAsync(profileId); };

            return await ProcessFunc(func, nameof(GetPaymentElectionAsync));
        }

        /// <summary>
        /// The label passed to ProcessFunc is the literal "PutPaymentElectionAsync", not nameof of
        /// this method, so failures are logged under that name.
        /// </summary>
        public async Task<RepositoryResult<string>> PutPaymentElection(int profileId, PaymentElectionResource paymentElection)
        {
            Func<Task<ApiReturnData<string>>> func = async () =>
            { return await ProfileService.PutPaymentElectionAsync(profileId, paymentElection); };

            return await ProcessFunc(func, "PutPaymentElectionAsync");
        }

        /// <summary>
        /// startDate and endDate are passed through unchecked; a range with the end before the
        /// start is left to the service.
        /// </summary>
        public async Task<RepositoryResult<List<PayHistoryResultDto>>> GetPayHistoryAsync(int profileId, DateTime startDate, DateTime endDate)
        {
            Func<Task<ApiReturnData<List<PayHistoryResultDto>>>> func = async () =>
            { return await ProfileService.GetPayHistoryAsync(profileId, startDate, endDate); };

            return await ProcessFunc(func, nameof(GetPayHistoryAsync));
        }

        /// <summary>
        /// Shared flow for most later methods: check connectivity, invoke the delegate, and treat
        /// any response that is null or not HTTP 200 OK as failure. Unlike the hand-written
        /// methods, it does not read ErrorMsg on a 200 response, so success depends only on
        /// StatusCode. Every failure sets Data to default(T), which is null for reference types and
        /// false for bool.
        /// </summary>
        private async Task<RepositoryResult<T>> ProcessFunc<T>(Func<Task<ApiReturnData<T>>> method, string methodname)
        {
            var results = new RepositoryResult<T>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    // The service call happens only here, after the connectivity check, which is
                    // why callers pass a delegate rather than an already awaited result.
                    var apiResult = await method.Invoke();

                    if (apiResult == null || apiResult.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        // When apiResult is null, the null-conditionals pass a null message and ??
                        // supplies reference number 0. Example: a 500 response with an error text
                        // and reference 17 is logged with that text and 17.
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult?.ErrorMsg, $"{nameof(ProfileRepository)}:{methodname}", apiResult?.ErrorReferenceNumber ?? 0);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = default(T);
                        return results;
                    }

                    // The payload is passed through unchanged; any mapping is left to the caller,
                    // as DeleteDocumentFile does with its bool conversion.
                    results.Data = apiResult.Data;
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = default(T);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the delegate, including from the service call, are logged
                // with no reference number and reported as Failure.
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, $"{nameof(ProfileRepository)}:{methodname}");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = default(T);
            }

            return results;
        }
    }
}
