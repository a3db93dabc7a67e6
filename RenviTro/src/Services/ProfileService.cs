using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using Prism.Events;
using StaffingDTO;
using StaffingDTO.DocAndCred;
using StaffingDTO.Enums;
using StaffingDTO.Freelancer.Profile;
using StaffingDTO.Freelancer.SignUp;
using EducationRecord = StaffingDTO.Common.EducationRecord;
using EmploymentRecord = StaffingDTO.Common.EmploymentRecord;
using ReferenceRecord = StaffingDTO.Common.ReferenceRecord;
using WorkPreferences = StaffingDTO.Common.WorkPreferences;

namespace RenviTro.Services
{
    /// <summary>
    /// Profile-side API calls. Each method builds its route from ApiEndpointInfo and hands off to
    /// an ApiServiceBase helper. The helpers are always passed true as their third argument.
    /// </summary>
    public class ProfileService : ApiServiceBase, IProfileService
    {
        /// <summary>
        /// Upload file. The streams is the dictionary of (name of file, file data stream)
        /// </summary>
        /// <typeparam name="T">The type of object you want back from calling this api</typeparam>
        /// <param name="endpoint">Uri to call</param>
        /// <param name="streams">Dictionary of (name of file, file data stream)</param>
        /// <param name="objects">Dictionary of (key, serialized object as a string)</param>
        /// <param name="verbAction">Type of verb action to call</param>
        public async Task<ApiReturnData<T>> UploadFile<T>(Uri endpoint, Dictionary<string, Stream> streams, Dictionary<string, string> objects, VerbAction verbAction = VerbAction.Post, TimeSpan? timeoutSpan = null)
        {
            // Forwards to the base overload that takes an extra bool, always set to true. This
            // overload is chosen when the file contents are Stream values rather than byte arrays.
            return await UploadFile<T>(endpoint, streams, objects, verbAction, true, timeoutSpan);
        }


        /// <summary>
        /// Upload file. The byteData is the dictionary of (name of file, byte file content)
        /// </summary>
        /// <typeparam name="T">The type of object you want back from calling this api</typeparam>
        /// <param name="endpoint">Uri to call</param>
        /// <param name="byteData">Dictionary of (name of file, file byte byteData)</param>
        /// <param name="objects">Dictionary of (key, serialized object as a string)</param>
        /// <param name="verbAction">Type of verb action to call</param>
        public async Task<ApiReturnData<T>> UploadFile<T>(Uri endpoint, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects, VerbAction verbAction = VerbAction.Post,
            TimeSpan? timeoutSpan = null)
        {
            // Byte-array counterpart of the Stream overload above. It fixes the extra bool to true
            // in the same way, and a null timeoutSpan is passed through unchanged.
            return await UploadFile<T>(endpoint, byteData, objects, verbAction, true, timeoutSpan);
        }

        /// <summary>
        /// Get the freelancer doc and cred
        /// </summary>
        /// <param name="profileId">The id of the profile this doc and cred belongs to</param>
        public async Task<ApiReturnData<ProfileDocAndCredDto>> GetMyProfileDocs(int profileId, int? categoryId = null, bool? includeExpireDocumentCount = null)
        {
            // categoryId and includeExpireDocumentCount may both be null. They are handed to the
            // route builder as they are, so leaving them null is different from passing 0 or
            // false.
            return await GetApiData<ProfileDocAndCredDto>(ApiEndpointInfo.ProfileDocsAndCreds(profileId, categoryId, includeExpireDocumentCount), string.Empty, true);
        }

        /// <summary>
        /// Get the profile document data for viewing a document file
        /// </summary>
        /// <param name="profileId">The id of the profile the requested document belongs to</param>
        public async Task<ApiReturnData<ViewDocumentDto>> ViewDocumentFile(int profileId, int profileDocumentId)
        {
            // Both ids go into the route, so the document must belong to profileId for the route
            // to address it.
            return await GetApiData<ViewDocumentDto>(ApiEndpointInfo.ViewDocument(profileId, profileDocumentId), string.Empty, true);
        }

        /// <summary>
        /// Delete document file response.
        /// </summary>
        public async Task<ApiReturnData<string>> DeleteDocumentFile(int profileId, int referenceId, int profileDocumentId)
        {
            // Three ids address one file within a document. This differs from DeleteDocument,
            // which removes the whole document by referenceId alone.
            return await DeleteApiData<string>(ApiEndpointInfo.DeleteDocumentFile(profileId, referenceId, profileDocumentId), true);
        }

        /// <summary>
        /// Deletes document
        /// </summary>
        /// <param name="profileId">ProfileId</param>
        /// <param name="referenceId">Reference to the document type that you are wanting to delete (ProfileDocumentId, DocumentId, ⁠FacilityRequirementId)</param>
        public async Task<ApiReturnData<string>> DeleteDocument(int profileId, int referenceId)
        {
            // referenceId can be any of the three kinds of id listed above. The same parameter
            // carries whichever kind the caller holds.
            var uri = ApiEndpointInfo.DeleteDocument(profileId, referenceId);
            return await DeleteApiData<string>(uri, true);
        }

        /// <summary>
        ///  The typical inputs when uploading a new file are: name of the attachment file (no file extension), the quill delta contents of the attachment, name of the attachment file type
        /// </summary>
        public async Task<ApiReturnData<NewDocumentFileDto>> NewDocumentFile(int profileId, int referenceId, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects)
        {
            // Uses the default verb Post and no timeout override. The byteData keys are file
            // names, and objects holds already-serialized strings.
            return await UploadFile<NewDocumentFileDto>(ApiEndpointInfo.NewDocumentFile(profileId, referenceId), byteData, objects);
        }

        /// <summary>
        /// Create new document
        /// </summary>
        public async Task<ApiReturnData<CredentialDocumentDto>> NewDocument(int profileId, Dictionary<string, byte[]> byteData, Dictionary<string, string> objects)
        {
            // Creates the document on the profile route with no referenceId, unlike
            // NewDocumentFile, which adds a file under an existing reference.
            return await UploadFile<CredentialDocumentDto>(ApiEndpointInfo.NewDocument(profileId), byteData, objects);
        }

        /// <summary>
        /// Sends the whole request list in one POST, and the result comes back typed as a list.
        /// </summary>
        public async Task<ApiReturnData<List<ClientWorksiteCredentialResponseDto>>> VerifyProfileDocumentCredential(int profileId, List<CredentialValidationRequestDto> credentialRequests)
        {
            return await PostApiData<List<ClientWorksiteCredentialResponseDto>>(ApiEndpointInfo.VerifyProfileDocumentCredential(profileId), credentialRequests, true);
        }

        /// <summary>
        ///     Retrieves my profile info
        /// </summary>
        public async Task<ApiReturnData<PersonalInformationProfile>> GetMyProfileInfo(int profileId)
        {
            return await GetApiData<PersonalInformationProfile>(ApiEndpointInfo.FreelancerProfilePersonalInfo(profileId), string.Empty, true);
        }

        /// <summary>
        ///     Saves the users profile info into the db.
        /// </summary>
        /// <param name="saveProfileInfoData">The main model for personal info</param>
        public async Task<ApiReturnData<PersonalInformationProfile>> SaveProfileInfo(PersonalInformationProfile saveProfileInfoData)
        {
            // The route is built from the model's own ProfileId. It must be set, because reading
            // .Value on an empty nullable throws InvalidOperationException before any request is
            // made.
            return await PutApiData<PersonalInformationProfile>(ApiEndpointInfo.FreelancerProfilePersonalInfo(saveProfileInfoData.ProfileId.Value), saveProfileInfoData, true);
        }

        /// <summary>
        ///     Get the users profile employment
        /// </summary>
        public async Task<ApiReturnData<EmploymentProfile>> GetMyProfileEmployment(int profileId)
        {
            return await GetApiData<EmploymentProfile>(ApiEndpointInfo.FreelancerProfileEmployment(profileId), string.Empty, true);
        }

        /// <summary>
        /// Save the freelancer's employment data.  Post if creating new employment record
        /// </summary>
        public async Task<ApiReturnData<EmploymentRecord>> SaveProfileEmployment(int profileId, EmploymentRecord employmentRecord)
        {
            // Whether ProfileEmploymentHistoryId is present decides the verb. With an id the
            // record is updated by PUT on its own route; without one it is created by POST on the
            // collection route.
            if (employmentRecord.ProfileEmploymentHistoryId.HasValue)
            {
                return await PutApiData<EmploymentRecord>(ApiEndpointInfo.FreelancerProfileUpdateEmployment(profileId, employmentRecord.ProfileEmploymentHistoryId.Value), employmentRecord, true);
            }
            
            return await PostApiData<EmploymentRecord>(ApiEndpointInfo.FreelancerProfileEmployment(profileId), employmentRecord, true);

        }

        /// <summary>
        /// Delete employment record from database
        /// </summary>
        public async Task<ApiReturnData<DeletedProfileDataResult>> DeleteProfileEmployment(int profileId, int employmentRecordId)
        {
            // Uses the same per-record route as the employment update, with the DELETE verb.
            return await DeleteApiData<DeletedProfileDataResult>(ApiEndpointInfo.FreelancerProfileUpdateEmployment(profileId, employmentRecordId), true);
        }

        /// <summary>
        ///     Get the users profile education
        /// </summary>
        public async Task<ApiReturnData<EducationProfile>> GetMyProfileEducation(int profileId)
        {
            return await GetApiData<EducationProfile>(ApiEndpointInfo.FreelancerProfileEducation(profileId), string.Empty, true);
        }

        /// <summary>
        /// Update an existing education record in database
        /// </summary>
        public async Task<ApiReturnData<EducationRecord>> UpdateProfileEducation(int profileId, EducationRecord educationRecord)
        {
            // The route takes educationRecord.Id, so the record must already exist. New records go
            // through AddProfileEducation instead.
            return await PutApiData<EducationRecord>(ApiEndpointInfo.FreelancerProfileUpdateEducation(profileId, educationRecord.Id), educationRecord, true);
        }

        /// <summary>
        /// Add a new education record to the database
        /// </summary>
        public async Task<ApiReturnData<EducationRecord>> AddProfileEducation(int profileId, EducationRecord educationRecord)
        {
            // Posts to the collection route with no record id in it.
            return await PostApiData<EducationRecord>(ApiEndpointInfo.FreelancerProfileEducation(profileId), educationRecord, true);
        }

        /// <summary>
        ///     Get the users profile skills
        /// </summary>
        public async Task<ApiReturnData<SkillProfile>> GetMyProfileSkill(int profileId)
        {
            return await GetApiData<SkillProfile>(ApiEndpointInfo.FreelancerProfileSkills(profileId), string.Empty, true);
        }

        /// <summary>
        ///     Get the users profile references
        /// </summary>
        public async Task<ApiReturnData<ReferenceProfile>> GetMyReferences(int profileId)
        {
            return await GetApiData<ReferenceProfile>(ApiEndpointInfo.FreelancerProfileReferences(profileId), string.Empty, true);
        }

        /// <summary>
        /// Update a user reference
        /// </summary>
        public async Task<ApiReturnData<ReferenceRecord>> UpdateProfileReference(int profileId, ReferenceRecord referenceRecord)
        {
            // Id is nullable here and must hold a value. Reading .Value on an empty Id throws
            // before the request is made.
            return await PutApiData<ReferenceRecord>(ApiEndpointInfo.FreelancerProfileUpdateReferences(profileId, referenceRecord.Id.Value), referenceRecord, true);
        }

        /// <summary>
        /// Add a new reference to the database
        /// </summary>
        public async Task<ApiReturnData<ReferenceRecord>> AddProfileReference(int profileId, ReferenceRecord referenceRecord)
        {
            return await PostApiData<ReferenceRecord>(ApiEndpointInfo.FreelancerProfileReferences(profileId), referenceRecord, true);
        }

        /// <summary>
        /// Delete a reference from database
        /// </summary>
        public async Task<ApiReturnData<string>> DeleteProfileReference(int profileId, int profileReferenceId)
        {
            // Reuses the per-reference update route with the DELETE verb.
            return await DeleteApiData<string>(ApiEndpointInfo.FreelancerProfileUpdateReferences(profileId, profileReferenceId), true);
        }

        /// <summary>
        /// Delete a profile education record
        /// </summary>
        public async Task<ApiReturnData<DeletedProfileDataResult>> DeleteProfileEducation(int profileId, int educationId)
        {
            return await DeleteApiData<DeletedProfileDataResult>(ApiEndpointInfo.FreelancerProfileUpdateEducation(profileId, educationId), true);
        }

        /// <summary>
        ///     Get the users profile work preferences
        /// </summary>
        public async Task<ApiReturnData<WorkPreferenceProfile>> GetMyWorkPreferences(int profileId)
        {
            return await GetApiData<WorkPreferenceProfile>(ApiEndpointInfo.FreelancerProfileWorkPreferences(profileId), string.Empty, true);
        }

        /// <summary>
        /// Update the work preferences for the profile
        /// </summary>
        public async Task<ApiReturnData<WorkPreferences>> SaveWorkPreferences(int profileId, WorkPreferences workPreference)
        {
            return await PutApiData<WorkPreferences>(ApiEndpointInfo.FreelancerProfileWorkPreferences(profileId), workPreference, true);
        }

        /// <summary>
        ///     Checks this freelancers profile for completion percent and what components are completed
        /// </summary>
        public async Task<ApiReturnData<ProfileProgress>> GetSignupProgress()
        {
            // No profile id is passed, so the route depends on nothing supplied by the caller.
            return await GetApiData<ProfileProgress>(ApiEndpointInfo.FreelancerGetSignupProgress(), string.Empty, true);
        }

        /// <summary>
        ///     Sends a new email to the current user asking them to confirm their email address.  Replaces old link with new
        ///     link if exists
        /// </summary>
        public async Task<ApiReturnData<string>> SendProfileVerificationEmail()
        {
            // Sends no body. The FavoriteServices response format is named explicitly, unlike most
            // calls in this class, which use the default.
            return await PostApiData<string>(ApiEndpointInfo.FreelancerSendEmailApi(), null, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        ///     Saves the Preferred Work Types going into the database
        /// </summary>
        public async Task<ApiReturnData<string>> SavePreferredWorkTypesAsync(FreelancerWorkTypePreferences workTypePreferences)
        {
            // This and the following Save*Async calls take no profile id. Each one posts its model
            // to a fixed route and expects a string back.
            return await PostApiData<string>(ApiEndpointInfo.SavePreferredWorkTypesUri(), workTypePreferences, true);
        }

        /// <summary>
        ///     Saves the Specialties going into the database
        /// </summary>
        public async Task<ApiReturnData<string>> SaveSpecialtiesAsync(FreelancerSpecialties specialties)
        {
            return await PostApiData<string>(ApiEndpointInfo.SaveSpecialtiesUri(), specialties, true);
        }

        /// <summary>
        ///     Saves the Preferred Locations going into the database
        /// </summary>
        public async Task<ApiReturnData<string>> SavePreferredLocationsAsync(FreelancerLocationPreferences locationPreferences)
        {
            return await PostApiData<string>(ApiEndpointInfo.SavePreferredLocationsUri(), locationPreferences, true);
        }

        /// <summary>
        ///     Saves the Preferred Shifts going into the database
        /// </summary>
        public async Task<ApiReturnData<string>> SaveShiftPreferencesAsync(FreelancerShiftPreferences shiftPreferences)
        {
            return await PostApiData<string>(ApiEndpointInfo.SavePreferredShiftsUri(), shiftPreferences, true);
        }

        /// <summary>
        /// Saves the Preferred start date going into the database
        /// </summary>
        public async Task<ApiReturnData<string>> SavePreferredStartDateAsync(FreelancerAvailability availabilityPreferences)
        {
            return await PostApiData<string>(ApiEndpointInfo.SaveAvailabilityPreferencesUri(), availabilityPreferences, true);
        }

        public async Task<ApiReturnData<ProfilePercentCompleteDTO>> GetProfilePercentages(int profileId)
        {
            return await GetApiData<ProfilePercentCompleteDTO>(ApiEndpointInfo.FreelancerProfilePercentages(profileId), string.Empty, true);
        }

        /// <summary>
        /// All dependencies go straight to ApiServiceBase; this class keeps no state of its own.
        /// </summary>
        public ProfileService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        /// <summary>
        ///     Get the profile's client cost centers
        /// </summary>
        public async Task<ApiReturnData<ClientCostCentersDto>> GetClientCostCenters(long accountNumber)
        {
            // The account number is a long, not an int, and is embedded in the route.
            return await GetApiData<ClientCostCentersDto>(ApiEndpointInfo.ClientCostCenterUri(accountNumber), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// Get the nurse's information to show on the profile page
        /// </summary>
        public async Task<ApiReturnData<NurseInformationDto>> GetNurseInformation()
        {
            return await GetApiData<NurseInformationDto>(ApiEndpointInfo.NurseInformationUri(), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// Get the nurse's worksites to show on the profile page
        /// </summary>
        public async Task<ApiReturnData<NurseWorksitesDto>> GetNurseWorksites()
        {
            return await GetApiData<NurseWorksitesDto>(ApiEndpointInfo.NurseWorksitesUri(), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// Get the profile's pre-existing saved searches
        /// </summary>
        public async Task<ApiReturnData<SavedSearchDto>> SavedSearches()
        {
            // The same SavedSearchesUri route serves the list (GET), add (POST) and update (PUT)
            // calls below.
            return await GetApiData<SavedSearchDto>(ApiEndpointInfo.SavedSearchesUri(), string.Empty, true);
        }

        /// <summary>
        /// Add a saved search to the profile
        /// </summary>
        public async Task<ApiReturnData<SavedOrderSearchModifiedDto>> SavedSearchAdd(ModifyOrderSavedSearchDto modifyOrderSavedSearchDto)
        {
            return await PostApiData<SavedOrderSearchModifiedDto>(ApiEndpointInfo.SavedSearchesUri(), modifyOrderSavedSearchDto, true);
        }

        /// <summary>
        /// Update an existing saved search
        /// </summary>
        public async Task<ApiReturnData<SavedOrderSearchModifiedDto>> SavedSearchUpdate(AddOrUpdateOrderSavedSearchDto addOrUpdateOrderSavedSearchDto)
        {
            // Same route as SavedSearchAdd. Only the verb and the body type differ, so the route
            // alone does not tell add and update apart.
            return await PutApiData<SavedOrderSearchModifiedDto>(ApiEndpointInfo.SavedSearchesUri(), addOrUpdateOrderSavedSearchDto, true);
        }

        /// <summary>
        /// Delete an existing saved search
        /// </summary>
        public async Task<ApiReturnData<string>> SavedSearchDelete(int savedSearchId)
        {
            // Deletion uses its own route keyed by savedSearchId rather than the shared
            // saved-search route.
            return await DeleteApiData<string>(ApiEndpointInfo.SavedSearchDeleteUri(savedSearchId), true);
        }

        /// <summary>
        /// Get the profile's pre-existing order proposals
        /// </summary>
        public async Task<ApiReturnData<OrderProposalDto>> OrderProposals()
        {
            return await GetApiData<OrderProposalDto>(ApiEndpointInfo.OrderProposalsUri(), string.Empty, true);
        }

        /// <summary>
        /// Get the profile's settings
        /// </summary>
        public async Task<ApiReturnData<ProfileSettingsDto>> GetSettings()
        {
            return await GetApiData<ProfileSettingsDto>(ApiEndpointInfo.GetSettingsUri(), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// Save the setting
        /// </summary>
        public async Task<ApiReturnData<ProfileSettingsUpdateResult>> SaveSetting(ProfileSettingUpdateDto options)
        {
            var uri = ApiEndpointInfo.UpdateSettingUri();
            // The body is an anonymous object. Its member names, options and Metadata, set the
            // shape of what is sent, so renaming either one changes the request. The metadata is
            // built from the call name of this same uri.
            return await PostApiData<ProfileSettingsUpdateResult>(uri, new {options, Metadata = MetadataBuilderService.CreateMetadata(GetCallName(uri))}, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// Get the per diem saved search filter options
        /// </summary>
        public async Task<ApiReturnData<PerDiemFilterParent>> PerDiemSavedSearchFiltersAsync()
        {
            return await GetApiData<PerDiemFilterParent>(ApiEndpointInfo.PerDiemFilterUri(), string.Empty, true);
        }

        /// <summary>
        /// Get the contract saved search filter options
        /// </summary>
        public async Task<ApiReturnData<ContractFilterParent>> ContractFiltersAsync()
        {
            return await GetApiData<ContractFilterParent>(ApiEndpointInfo.ContractFilterUri(), string.Empty, true);
        }

        /// <summary>
        /// Get the direct hire saved search filter options
        /// </summary>
        public async Task<ApiReturnData<DirectHireFilterParent>> DirectHireFiltersAsync()
        {
            return await GetApiData<DirectHireFilterParent>(ApiEndpointInfo.DirectHireFilterUri(), string.Empty, true);
        }

        /// <summary>
        /// Per-type getters: each search type has its own route keyed by savedSearchId. The id has
        /// to be sent to the getter that matches its type.
        /// </summary>
        public async Task<ApiReturnData<PerDiemSavedSearchGetterParent>> PerDiemSavedSearchGetterAsync(int savedSearchId)
        {
            return await GetApiData<PerDiemSavedSearchGetterParent>(ApiEndpointInfo.PerDiemSavedSearchGetterUri(savedSearchId), string.Empty, true);
        }

        public async Task<ApiReturnData<ContractSavedSearchGetterParent>> ContractSavedSearchGetterAsync(int savedSearchId)
        {
            return await GetApiData<ContractSavedSearchGetterParent>(ApiEndpointInfo.ContractSavedSearchGetterUri(savedSearchId), string.Empty, true);
        }

        public async Task<ApiReturnData<DirectHireSavedSearchGetterParent>> DirectHireSavedSearchGetterAsync(int savedSearchId)
        {
            return await GetApiData<DirectHireSavedSearchGetterParent>(ApiEndpointInfo.DirectHireSavedSearchGetterUri(savedSearchId), string.Empty, true);
        }

        /// <summary>
        /// Get the profile's info for the W-4 forms
        /// </summary>
        /// <param name="profileId">ProfileId</param>
        public async Task<ApiReturnData<ProfileW4InformationResource>> GetProfileW4InformationAsync(int profileId)
        {
            // GET and the PUT below share FederalW4InformationUri, so the read and the write
            // target the same resource.
            return await GetApiData<ProfileW4InformationResource>(ApiEndpointInfo.FederalW4InformationUri(profileId), string.Empty, true);
        }

        /// <summary>
        /// Save the profile's info for the W-4 forms
        /// </summary>
        /// <param name="profileId">ProfileId</param>
        /// <param name="profileW4InformationDto">W-4 profile info</param>
        public async Task<ApiReturnData<string>> PutProfileW4InformationAsync(int profileId, ProfileW4InformationResource profileW4InformationDto)
        {
            return await PutApiData<string>(ApiEndpointInfo.FederalW4InformationUri(profileId), profileW4InformationDto, true);
        }

        /// <summary>
        /// Get the profile's info for the Electronic Payment and Banking Election Form
        /// </summary>
        /// <param name="profileId">ProfileId</param>
        public async Task<ApiReturnData<List<PaymentElectionResource>>> GetPaymentElectionAsync(int profileId)
        {
            // The GET returns a list of elections, while PutPaymentElectionAsync sends a single
            // election to the same route.
            return await GetApiData<List<PaymentElectionResource>>(ApiEndpointInfo.PaymentBankingElectionUri(profileId), string.Empty, true);
        }

        /// <summary>
        /// Save the profile's info for the Electronic Payment and Banking Election Form
        /// </summary>
        /// <param name="profileId">ProfileId</param>
        /// <param name="paymentElection">EPBE profile info</param>
        public async Task<ApiReturnData<string>> PutPaymentElectionAsync(int profileId, PaymentElectionResource paymentElection)
        {
            return await PutApiData<string>(ApiEndpointInfo.PaymentBankingElectionUri(profileId), paymentElection, true);
        }

        /// <summary>
        /// Gets profile pay history.
        /// </summary>
        /// <param name="profileId">ProfileId</param>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        public async Task<ApiReturnData<List<PayHistoryResultDto>>> GetPayHistoryAsync(int profileId, DateTime startDate, DateTime endDate) {
            // Both dates are handed to the route builder as they are. Their order and time-of-day
            // handling are left to PayHistoryUrl and the server.
            return await GetApiData<List<PayHistoryResultDto>>(ApiEndpointInfo.PayHistoryUrl(profileId, startDate, endDate), string.Empty, true);
        }
    }
}
