/*
 * Declares the profile service: cost centers, nurse data, settings, saved searches and their
 * filters per order kind, profile sections, sign-up progress and preferences, file uploads,
 * documents and credentials, W4, payment election and pay history. Every call returns a task of
 * ApiReturnData. The profile section and document calls take profileId as an argument, while the
 * nurse, settings, saved search and sign-up calls take none.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using StaffingDTO;
using StaffingDTO.Common;
using StaffingDTO.DocAndCred;
using StaffingDTO.Freelancer.Profile;
using StaffingDTO.Freelancer.SignUp;

namespace RenviTro.Services
{
    public interface IProfileService
    {
        /// <summary>
        /// accountNumber is a long, unlike the int ids used elsewhere in this interface.
        /// </summary>
        Task<ApiReturnData<ClientCostCentersDto>> GetClientCostCenters(long accountNumber);
        Task<ApiReturnData<NurseInformationDto>> GetNurseInformation();
        Task<ApiReturnData<NurseWorksitesDto>> GetNurseWorksites();
        Task<ApiReturnData<ProfileSettingsDto>> GetSettings();
        Task<ApiReturnData<ProfileSettingsUpdateResult>> SaveSetting(ProfileSettingUpdateDto setting);
        Task<ApiReturnData<SavedSearchDto>> SavedSearches();
        /// <summary>
        /// Add and update both return SavedOrderSearchModifiedDto but take different input types;
        /// delete takes only the id and returns a string.
        /// </summary>
        Task<ApiReturnData<SavedOrderSearchModifiedDto>> SavedSearchAdd(ModifyOrderSavedSearchDto modifyOrderSavedSearchDto);
        Task<ApiReturnData<SavedOrderSearchModifiedDto>> SavedSearchUpdate(AddOrUpdateOrderSavedSearchDto addOrUpdateOrderSavedSearchDto);
        Task<ApiReturnData<string>> SavedSearchDelete(int savedSearchId);
        Task<ApiReturnData<OrderProposalDto>> OrderProposals();

        /// <summary>
        /// One filter call per order kind, per diem, contract and direct hire, matching the three
        /// order searches.
        /// </summary>
        Task<ApiReturnData<PerDiemFilterParent>> PerDiemSavedSearchFiltersAsync();
        Task<ApiReturnData<ContractFilterParent>> ContractFiltersAsync();
        Task<ApiReturnData<DirectHireFilterParent>> DirectHireFiltersAsync();

        /// <summary>
        /// Each getter loads one saved search by savedSearchId, with a result type for its order
        /// kind.
        /// </summary>
        Task<ApiReturnData<PerDiemSavedSearchGetterParent>> PerDiemSavedSearchGetterAsync(int savedSearchId);
        Task<ApiReturnData<ContractSavedSearchGetterParent>> ContractSavedSearchGetterAsync(int savedSearchId);
        Task<ApiReturnData<DirectHireSavedSearchGetterParent>> DirectHireSavedSearchGetterAsync(int savedSearchId);

        Task<ApiReturnData<PersonalInformationProfile>> GetMyProfileInfo(int profileId);
        Task<ApiReturnData<PersonalInformationProfile>> SaveProfileInfo(PersonalInformationProfile saveProfileInfoData);
        /// <summary>
        /// Employment has a single Save call, while education and references have separate Add and
        /// Update calls below.
        /// </summary>
        Task<ApiReturnData<EmploymentRecord>> SaveProfileEmployment(int profileId, EmploymentRecord employmentRecord);
        Task<ApiReturnData<DeletedProfileDataResult>> DeleteProfileEmployment(int profileId, int employmentRecordId);
        Task<ApiReturnData<EducationProfile>> GetMyProfileEducation(int profileId);
        Task<ApiReturnData<EducationRecord>> UpdateProfileEducation(int profileId, EducationRecord educationRecord);
        Task<ApiReturnData<EducationRecord>> AddProfileEducation(int profileId, EducationRecord educationRecord);
        Task<ApiReturnData<ReferenceRecord>> UpdateProfileReference(int profileId, ReferenceRecord referenceRecord);
        Task<ApiReturnData<ReferenceRecord>> AddProfileReference(int profileId, ReferenceRecord referenceRecord);
        /// <summary>
        /// Employment and education deletes return DeletedProfileDataResult; the reference delete
        /// returns a string.
        /// </summary>
        Task<ApiReturnData<DeletedProfileDataResult>> DeleteProfileEducation(int profileId, int educationId);
        Task<ApiReturnData<string>> DeleteProfileReference(int profileId, int profileReferenceId);
        Task<ApiReturnData<EmploymentProfile>> GetMyProfileEmployment(int profileId);
        Task<ApiReturnData<SkillProfile>> GetMyProfileSkill(int profileId);
        Task<ApiReturnData<ReferenceProfile>> GetMyReferences(int profileId);
        Task<ApiReturnData<WorkPreferenceProfile>> GetMyWorkPreferences(int profileId);
        Task<ApiReturnData<StaffingDTO.Common.WorkPreferences>> SaveWorkPreferences(int profileId, StaffingDTO.Common.WorkPreferences workPreference);
        Task<ApiReturnData<ProfilePercentCompleteDTO>> GetProfilePercentages(int profileId);

        /// <summary>
        /// Sign-up progress and the verification email request take no profileId.
        /// </summary>
        Task<ApiReturnData<StaffingDTO.ProfileProgress>> GetSignupProgress();
        Task<ApiReturnData<string>> SendProfileVerificationEmail();

        /// <summary>
        /// The five sign-up preference saves each take one Freelancer DTO and return a string.
        /// </summary>
        Task<ApiReturnData<string>> SavePreferredWorkTypesAsync(FreelancerWorkTypePreferences workTypePreferences);
        Task<ApiReturnData<string>> SaveSpecialtiesAsync(FreelancerSpecialties specialties);
        Task<ApiReturnData<string>> SavePreferredLocationsAsync(FreelancerLocationPreferences locationPreferences);
        Task<ApiReturnData<string>> SaveShiftPreferencesAsync(FreelancerShiftPreferences shiftPreferences);
        Task<ApiReturnData<string>> SavePreferredStartDateAsync(FreelancerAvailability availabilityPreferences);

        /// <summary>
        /// Generic upload to the given endpoint with named streams, optional named strings, Put or
        /// Post (Post by default) and an optional timeout; the result comes back as ApiReturnData
        /// of T.
        /// </summary>
        Task<ApiReturnData<T>> UploadFile<T>(System.Uri Endpoint,
                             System.Collections.Generic.Dictionary<string, Stream> streams,
                             System.Collections.Generic.Dictionary<string, string> objects = null,
                             VerbAction verbAction = VerbAction.Post,
                             System.TimeSpan? timeoutSpan = null);

        /// <summary>
        /// Same call with byte arrays in place of streams. A literal null as the second argument
        /// fits both overloads, so the compiler rejects it as ambiguous; cast it to one dictionary
        /// type.
        /// </summary>
        Task<ApiReturnData<T>> UploadFile<T>(System.Uri Endpoint,
                             System.Collections.Generic.Dictionary<string, byte[]> byteData,
                             System.Collections.Generic.Dictionary<string, string> objects = null,
                             VerbAction verbAction = VerbAction.Post,
                             System.TimeSpan? timeoutSpan = null);

        /// <summary>
        /// categoryId and includeExpireDocumentCount are nullable and default to null, so callers
        /// can omit either.
        /// </summary>
        Task<ApiReturnData<ProfileDocAndCredDto>> GetMyProfileDocs(int profileId, int? categoryId = null, bool? includeExpireDocumentCount = null);

        /// <summary>
        /// Viewing needs only the profileDocumentId, not the referenceId that the delete calls
        /// take.
        /// </summary>
        Task<ApiReturnData<ViewDocumentDto>> ViewDocumentFile(int profileId, int profileDocumentId);

        /// <summary>
        /// Takes both referenceId and profileDocumentId; DeleteDocument below takes the referenceId
        /// alone.
        /// </summary>
        Task<ApiReturnData<string>> DeleteDocumentFile(int profileId, int referenceId, int profileDocumentId);

        Task<ApiReturnData<string>> DeleteDocument(int profileId, int referenceId);

        /// <summary>
        /// Takes a referenceId, unlike NewDocument, with byte data and named strings shaped like
        /// the byte UploadFile overload.
        /// </summary>
        Task<ApiReturnData<NewDocumentFileDto>> NewDocumentFile(int profileId, int referenceId, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects);

        Task<ApiReturnData<CredentialDocumentDto>> NewDocument(int profileId, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects);

        /// <summary>
        /// Sends a batch of credential requests and gets a list of
        /// ClientWorksiteCredentialResponseDto back.
        /// </summary>
        Task<ApiReturnData<List<ClientWorksiteCredentialResponseDto>>> VerifyProfileDocumentCredential(int profileId, List<CredentialValidationRequestDto> credentialRequests);

        /// <summary>
        /// W4 and payment election each have a get and a put; payment election reads a list but
        /// writes a single PaymentElectionResource.
        /// </summary>
        Task<ApiReturnData<ProfileW4InformationResource>> GetProfileW4InformationAsync(int profileId);
        Task<ApiReturnData<string>> PutProfileW4InformationAsync(int profileId, ProfileW4InformationResource profileW4InformationDto);
        Task<ApiReturnData<List<PaymentElectionResource>>> GetPaymentElectionAsync(int profileId);
        Task<ApiReturnData<string>> PutPaymentElectionAsync(int profileId, PaymentElectionResource paymentElection);
        /// <summary>
        /// Pay history is requested for the range from startDate to endDate.
        /// </summary>
        Task<ApiReturnData<List<PayHistoryResultDto>>> GetPayHistoryAsync(int profileId, System.DateTime startDate, System.DateTime endDate);
    }
}
