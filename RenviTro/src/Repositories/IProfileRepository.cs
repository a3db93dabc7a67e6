/*
 * Contract for a user's profile data: personal info, employment, education, skills, references,
 * work preferences, saved order searches, W4 and payment election data, pay history and credential
 * documents. Most reads take a profileId and a refreshData flag that defaults to false, and every
 * method returns a RepositoryResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using StaffingDTO.Common;
using StaffingDTO.DocAndCred;
using StaffingDTO.Freelancer.Profile;

namespace RenviTro.Repositories
{
    public interface IProfileRepository
    {
        IProfileService ProfileService { get; }

        Task<RepositoryResult<ClientCostCenters>> GetClientCostCenters(long accountNumber);
        Task<RepositoryResult<NurseInformation>> GetNurseInformationAsync(bool refreshData = false);
        Task<RepositoryResult<NurseWorksites>> GetNurseWorksitesAsync(bool refreshData = false);
        Task<RepositoryResult<SavedSearch>> SavedSearchesAsync();
        /// <summary>
        /// Adding and updating saved searches take different DTO types (ModifyOrderSavedSearchDto
        /// versus AddOrUpdateOrderSavedSearchDto), but both return a SavedSearchResult.
        /// </summary>
        Task<RepositoryResult<SavedSearchResult>> SavedSearchAdd(ModifyOrderSavedSearchDto modifyOrderSavedSearchDto);
        Task<RepositoryResult<SavedSearchResult>> SavedSearchUpdate(AddOrUpdateOrderSavedSearchDto addOrUpdateOrderSavedSearchDto);
        Task<RepositoryResult<bool>> SavedSearchDeleteAsync(int savedSearchId);
        Task<RepositoryResult<Submittal>> OrderProposalsAsync();
        /// <summary>
        /// Filter lists are split by order type: per diem uses PerDiemFilter, while contract and
        /// direct hire share ContractDirectHireFilter.
        /// </summary>
        Task<RepositoryResult<PerDiemFilter>> PerDiemSavedSearchFiltersAsync();
        Task<RepositoryResult<ContractDirectHireFilter>> ContractSavedSearchFiltersAsync();
        Task<RepositoryResult<ContractDirectHireFilter>> DirectHireSavedSearchFiltersAsync();
        /// <summary>
        /// Each getter loads one saved search by id and returns the same filter type as its list
        /// call above.
        /// </summary>
        Task<RepositoryResult<PerDiemFilter>> PerDiemSavedSearchGetterAsync(int savedSearchId);
        Task<RepositoryResult<ContractDirectHireFilter>> ContractSavedSearchGetterAsync(int savedSearchId);
        Task<RepositoryResult<ContractDirectHireFilter>> DirectHireSavedSearchGetterAsync(int savedSearchId);
        Task<RepositoryResult<SearchFilter>> GetOrderSearchFilter(int savedSearchId, int OrderTypeId);

        Task<RepositoryResult<ProfileW4InformationResource>> GetProfileW4InformationAsync(int profileId);
        /// <summary>
        /// Writing W4 data returns a string, whereas the Save methods below return the same record
        /// type they are given.
        /// </summary>
        Task<RepositoryResult<string>> PutProfileW4InformationAsync(int profileId, ProfileW4InformationResource profileW4InformationDto);

        Task<RepositoryResult<PersonalInformationProfile>> GetMyProfileInfo(int profileId, bool refreshData = false);
        Task<RepositoryResult<PersonalInformationProfile>> SaveProfileInfo(PersonalInformationProfile saveProfileInfoData);

        Task<RepositoryResult<EmploymentRecord>> SaveProfileEmployment(int profileId, EmploymentRecord employmentRecord);
        /// <summary>
        /// Deleting employment returns a DeletedProfileDataResult; deleting education or a
        /// reference returns only a bool.
        /// </summary>
        Task<RepositoryResult<DeletedProfileDataResult>> DeleteProfileEmployment(int profileId, int employmentRecordId);

        Task<RepositoryResult<EducationRecord>> SaveProfileEducation(int profileId, EducationRecord educationRecord);
        Task<RepositoryResult<bool>> DeleteProfileEducation(int profileId, int educationId);

        Task<RepositoryResult<EducationProfile>> GetMyProfileEducation(int profileId, bool refreshData = false);
        Task<RepositoryResult<EmploymentProfile>> GetMyProfileEmployment(int profileId, bool refreshData = false);
        Task<RepositoryResult<SkillProfile>> GetMyProfileSkill(int profileId, bool refreshData = false);
        Task<RepositoryResult<ReferenceProfile>> GetMyReferences(int profileId, bool refreshData = false);
        Task<RepositoryResult<ReferenceRecord>> SaveProfileReference(int profileId, ReferenceRecord referenceRecord);
        Task<RepositoryResult<WorkPreferenceProfile>> GetMyWorkPreferences(int profileId, bool refreshData = false);
        Task<RepositoryResult<WorkPreferences>> SaveWorkPreferences(int profileId, WorkPreferences workPreference);
        Task<RepositoryResult<bool>> DeleteProfileReference(int profileId, int profileReferenceId);
        Task<RepositoryResult<ProfilePercentCompleteDTO>> GetProfilePercentages(int profileId);

        #region Documents
        /// <summary>
        /// categoryId and includeExpireDocumentCount are nullable, so leaving them out passes null;
        /// refreshData defaults to false.
        /// </summary>
        Task<RepositoryResult<ProfileDocAndCredDto>> GetMyProfileDocs(int profileId, int? categoryId = null,
            bool? includeExpireDocumentCount = null, bool refreshData = false);
        Task<RepositoryResult<ViewDocumentDto>> ViewDocumentFile(int profileId, int profileDocumentId);
        Task<RepositoryResult<bool>> DeleteDocumentFile(int profileId, int referenceId, int profileDocumentId);
        Task<RepositoryResult<bool>> DeleteDocument(int profileId, int referenceId);
        /// <summary>
        /// Uploads go as two dictionaries: byteData maps string keys to raw file bytes and objects
        /// maps string keys to string values; NewDocumentFile targets an existing referenceId,
        /// while NewDocument takes none.
        /// </summary>
        Task<RepositoryResult<NewDocumentFileDto>> NewDocumentFile(int profileId, int referenceId,
            Dictionary<string, byte[]> byteData, Dictionary<string, string> objects);

        Task<RepositoryResult<CredentialDocumentDto>> NewDocument(int profileId,
            Dictionary<string, byte[]> byteData, Dictionary<string, string> objects);

        Task<RepositoryResult<List<ClientWorksiteCredentialResponseDto>>> VerifyProfileDocumentCredential(int profileId,
            List<CredentialValidationRequestDto> credentialRequests);

        #endregion Documents

        /// <summary>
        /// Payment elections come back as a list, and writing one, like the W4 put, returns a
        /// string.
        /// </summary>
        Task<RepositoryResult<List<PaymentElectionResource>>> GetPaymentElectionAsync(int profileId);
        Task<RepositoryResult<string>> PutPaymentElection(int profileId, PaymentElectionResource paymentElection);
        /// <summary>
        /// Pay history is requested for the range from startDate to endDate.
        /// </summary>
        Task<RepositoryResult<List<PayHistoryResultDto>>> GetPayHistoryAsync(int profileId, DateTime startDate, DateTime endDate);
    }
}
