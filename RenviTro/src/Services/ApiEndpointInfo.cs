/*
 * Builds the absolute Uri values used for the app's HTTP calls. Each builder joins a relative
 * path, and sometimes a query string, onto a base Uri read from StaffingApiServer,
 * EmployeeApiServer or AgencyFunctionApiServer. Init passes one configuration to all three of
 * those classes. The builders keep no state of their own. Each relative part is resolved against
 * its base by standard URI rules, so a base path that lacks a trailing slash has its last segment
 * replaced rather than extended.
 */
using RenviTro.Models;
using RenviTro.Services.ApiServers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;


namespace RenviTro.Services
{

    public static class ApiEndpointInfo
    {

        /// <summary>
        /// Forwards the same settings object to the three server classes in a fixed order:
        /// staffing, then employee, then agency function. Every builder below reads one of their
        /// base properties.
        /// </summary>
        public static void Init(IAppConfigurationSettings appConfigurationSettings)
        {
            StaffingApiServer.Init(appConfigurationSettings);
            EmployeeApiServer.Init(appConfigurationSettings);
            AgencyFunctionApiServer.Init(appConfigurationSettings);
        }

        /// <summary>
        /// The login address comes straight from StaffingApiServer.AuthTokenUri and is not joined
        /// with any path here.
        /// </summary>
        public static Uri GetLoginUri() => StaffingApiServer.AuthTokenUri;

        /// <summary>
        /// Here and in the next builder the relative part starts with "api/", unlike the builders
        /// further down, because ServerBaseUri is a different base from ApiBaseUri.
        /// </summary>
        public static Uri GetPasswordResetUri() => new Uri(StaffingApiServer.ServerBaseUri, "api/userlogins/password/reset");

        public static Uri ImageServiceUri() => new Uri(StaffingApiServer.ServerBaseUri, "api/documentprofile/documentrecognize");

        public static Uri UploadResumeUri(int profileId) { return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"profiles/{profileId}/resumes"); }

        public static Uri ViewDocument(int profileId, int profileDocumentId)
        {
            return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"profiles/{profileId}/profileDocuments/{profileDocumentId}");
        }

        public static Uri DeleteDocumentFile(int profileId, int referenceId, int profileDocumentId)

        {

            // Deleting one file of a document needs three ids. Dropping the
            // "/files/{profileDocumentId}" tail gives the DeleteDocument path, which targets the
            // whole document.
            return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"profiles/{profileId}/documents/{referenceId}/files/{profileDocumentId}");
        }
        public static Uri DeleteDocument(int profileId, int referenceId)
        {
            return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"profiles/{profileId}/documents/{referenceId}");
        }
        
        public static Uri NewDocumentFile(int profileId, int referenceId)
        {
            return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"profiles/{profileId}/documents/{referenceId}/files");
        }
        
        public static Uri NewDocument(int profileId)
        {
            return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"profiles/{profileId}/documents");
        }
        
        /// <summary>
        /// This uses EmployeeApiServer.ApiBaseUri, not the StaffingApiServer profile-document base
        /// used by the document builders around it.
        /// </summary>
        public static Uri VerifyProfileDocumentCredential(int profileId)
        {
            return new(EmployeeApiServer.ApiBaseUri, $"profiledocument/{profileId}/credentialverification");
        }

        /// <summary>
        /// Builds an optional query by appending each present parameter followed by "&amp;". The
        /// result therefore always ends in "?" or "&amp;". For example, profileId 5 with categoryId
        /// 3 and no flag gives "profiles/5/documents?categoryId=3&amp;".
        /// </summary>
        public static Uri ProfileDocsAndCreds(int profileId, int? categoryId = null, bool? includeExpireDocumentCount = null)
        {
            var uriStr = $"profiles/{profileId}/documents?";
            if (categoryId.HasValue)
            {
                uriStr = $"{uriStr}categoryId={categoryId}&";
            }

            if (includeExpireDocumentCount.HasValue)
            {
                // The nullable bool is written through string interpolation, so it appears as
                // "True" or "False" with a capital letter. GetConversationsUri instead spells the
                // value out in lower case.
                uriStr = $"{uriStr}includeExpireDocumentCount={includeExpireDocumentCount}&";
            }
            return new(StaffingApiServer.ProfileDocumentApiBaseUri, $"{uriStr}");
        }

        public static Uri FreelancerSignupUri() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/start");

        public static Uri FreelancerCheckUserNameAvailability(string username)
        {
            // The username is placed into the query string exactly as passed in.
            return new Uri(StaffingApiServer.FreelancerApiBaseUri, $"signup/username/validate?userName={username}");
        }

        public static Uri FreelancerProfilePersonalInfo(int profileId) { return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/personalInfo"); }

        public static Uri FreelancerProfileEducation(int profileId) { return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/education"); }

        public static Uri FreelancerProfileUpdateEducation(int profileId, int profileEducationId)
        {
            return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/education/{profileEducationId}");
        }

        public static Uri FreelancerProfileEmployment(int profileId) { return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/employment"); }

        public static Uri FreelancerProfileUpdateEmployment(int profileId, int employmentRecordId)
        {
            return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/employment/{employmentRecordId}");
        }

        public static Uri FreelancerProfileSkills(int profileId) { return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/skills"); }

        public static Uri FreelancerProfileReferences(int profileId) { return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/references"); }

        public static Uri FreelancerProfileUpdateReferences(int profileId, int profileReferenceId)
        {
            return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/references/{profileReferenceId}");
        }

        /// <summary>
        /// The capital W in "Workpreferences" is sent as written, because URI paths are compared by
        /// the server as given.
        /// </summary>
        public static Uri FreelancerProfileWorkPreferences(int profileId) { return new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/Workpreferences"); }

        public static Uri FreelancerProfilePercentages(int profileId) => new(StaffingApiServer.FreelancerApiBaseUri, $"profile/{profileId}/percentcomplete");

        public static Uri FreelancerGetSignupProgress() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/progress");

        public static Uri FreelancerSendEmailApi() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/email/sendVerification");

        public static Uri SavePreferredWorkTypesUri() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/workTypes");

        public static Uri SaveSpecialtiesUri() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/specialties");

        public static Uri SavePreferredLocationsUri() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/location");

        public static Uri SavePreferredShiftsUri() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/shifts");

        public static Uri SaveAvailabilityPreferencesUri() => new(StaffingApiServer.FreelancerApiBaseUri, "signup/availability");

        /// <summary>
        /// From here to GetDocumentLookupUri the builders use StaffingApiServer.ApiBaseUri, a
        /// different base from the freelancer and profile-document ones above.
        /// </summary>
        public static Uri GetProfileImageForUserUri(int logonUserId) { return new(StaffingApiServer.ApiBaseUri, $"users/{logonUserId}/photo"); }

        public static Uri UploadProfileImageForUserUri() => new(StaffingApiServer.ApiBaseUri, "users/profilephoto");

        public static Uri GetAreasUri() => new(StaffingApiServer.ApiBaseUri, "areas/lookup");

        public static Uri GetEducationLevelTypesUri() => new(StaffingApiServer.ApiBaseUri, "educationLevelTypes/lookup");

        public static Uri GetEthnicityUri() => new(StaffingApiServer.ApiBaseUri, "ethnicities/lookup");

        public static Uri GetDegreeTypesUri() => new(StaffingApiServer.ApiBaseUri, "education/lookup");

        public static Uri GetProfessionalClassificationsUri() => new(StaffingApiServer.ApiBaseUri, "professionalClassifications/lookup");

        /// <summary>
        /// The country code is fixed in the query, so this lookup always asks for USA states only.
        /// </summary>
        public static Uri GetLocationsUri() => new(StaffingApiServer.ApiBaseUri, "states/lookup?countryCode=USA");

        public static Uri GetSpecialtyCertificationsUri() => new(StaffingApiServer.ApiBaseUri, "employee/documenttype/SpecialtyCertifications/lookup");

        public static Uri GetDocumentLookupUri(int categoryId)
        {
            return new Uri(StaffingApiServer.ApiBaseUri, $"employee/documenttype/{categoryId}/lookup");
        }

        /// <summary>
        /// The default of 0 is still sent, so a call with no argument yields
        /// "messaging/contacts?contactId=0" rather than omitting the parameter.
        /// </summary>
        public static Uri GetContactsUri(int contactId = 0) { return new(StaffingApiServer.ApiBaseUri, $"messaging/contacts?contactId={contactId}"); }

        public static Uri GetConversationsUri(bool includeArchived = false)
        {
            // The ternary yields lower-case "true" or "false". bool.ToString would give "True" or
            // "False".
            return new(StaffingApiServer.ApiBaseUri, "messaging/messages?includeArchived=" + (includeArchived ? "true" : "false"));
        }

        public static Uri GetMessagesForThreadUri(int contactId, int offset, int limit, bool includeArchived = false)
        {
            // Example: contactId 7, offset 20, limit 10 with no archive flag gives
            // "messaging/messages?contactId=7&offset=20&limit=10&includeArchived=false".
            return new(StaffingApiServer.ApiBaseUri, $"messaging/messages?contactId={contactId}&offset={offset}&limit={limit}&includeArchived={(includeArchived ? "true" : "false")}");
        }

        public static Uri SendMessageUri() => new(StaffingApiServer.ApiBaseUri, "messaging/sendmessage");

        public static Uri MarkMessageUri() => new(StaffingApiServer.ApiBaseUri, "messaging/markmessage");

        public static Uri GetUnreadMessageCountUri() => new(StaffingApiServer.ApiBaseUri, "messaging/unreadcount");
        
        /// <summary>
        /// These builders use StaffingApiServer.EmployeeApiBaseUri, which is a separate property
        /// from EmployeeApiServer.ApiBaseUri used by the W-4, settings, payment and pay-history
        /// builders near the end.
        /// </summary>
        public static Uri OrderProposalsUri() => new(StaffingApiServer.EmployeeApiBaseUri, "orderproposals/");

        public static Uri SavedSearchesUri() => new(StaffingApiServer.EmployeeApiBaseUri, "savedsearches/");

        /// <summary>
        /// The single-item delete path has no trailing slash, while the list path in
        /// SavedSearchesUri ends in one. Each form is sent exactly as written.
        /// </summary>
        public static Uri SavedSearchDeleteUri(int savedSearchId)
        => new(
            StaffingApiServer.EmployeeApiBaseUri, $"savedsearches/{savedSearchId}"

        );

        public static Uri PerDiemFilterUri() => new(StaffingApiServer.EmployeeApiBaseUri, "perdiemfilters/");

        public static Uri ContractFilterUri() => new(StaffingApiServer.EmployeeApiBaseUri, "contractfilter/");

        public static Uri DirectHireFilterUri() => new(StaffingApiServer.EmployeeApiBaseUri, "directhirefilter/");

        public static Uri PerDiemSavedSearchGetterUri(int savedSearchId)
        => new(
            StaffingApiServer.EmployeeApiBaseUri, $"perdiemsavedsearches/{savedSearchId}"
        );

        public static Uri ContractSavedSearchGetterUri(int savedSearchId)
        => new(
            StaffingApiServer.EmployeeApiBaseUri, $"contractsavedsearches/{savedSearchId}"
        );

        public static Uri DirectHireSavedSearchGetterUri(int savedSearchId)
        => new(
            StaffingApiServer.EmployeeApiBaseUri, $"directhiresavedsearches/{savedSearchId}"
        );

        /// <summary>
        /// The whole filter is serialized to one JSON string with Newtonsoft and passed as the
        /// single "q" parameter. EscapeDataString percent-encodes the braces, quotes, colons and
        /// spaces, so {"a":1} travels as %7B%22a%22%3A1%7D.
        /// </summary>
        public static Uri PerDiemSearchUri(SearchFilter Parameters)
        {
            var json = JsonConvert.SerializeObject(Parameters);
            return new Uri(StaffingApiServer.EmployeeApiBaseUri, "perdiem/?q=" + Uri.EscapeDataString(json));
        }

        /// <summary>
        /// This overload takes a SearchFilter and targets the employee base. The ContractSearchUri
        /// overload that takes an int? targets FavoriteServicesApiBaseUri with a different path.
        /// </summary>
        public static Uri ContractSearchUri(SearchFilter Parameters)
        {
            var json = JsonConvert.SerializeObject(Parameters);
            return new Uri(StaffingApiServer.EmployeeApiBaseUri, "contract/?q=" + Uri.EscapeDataString(json));
        }

        public static Uri DirectHireSearchUri(SearchFilter Parameters)
        {
            var json = JsonConvert.SerializeObject(Parameters);
            return new Uri(StaffingApiServer.EmployeeApiBaseUri, "directHire/?q=" + Uri.EscapeDataString(json));
        }

        public static Uri ProposeToOrderUri(int orderId) => new(StaffingApiServer.EmployeeApiBaseUri, $"orders/{orderId}/propose");

        public static Uri MatchToOrderUri(int orderId) => new(StaffingApiServer.EmployeeApiBaseUri, $"orders/{orderId}/match");

        /// <summary>
        /// The username is concatenated into a path segment with no escaping.
        /// </summary>
        public static Uri ChangePasswordUri(string username) => new(StaffingApiServer.ApiBaseUri, "userlogins/" + username + "/password");

        /// <summary>
        /// From here on, most builders use FavoriteServicesApiBaseUri, whose paths are capitalized
        /// action names, some with a trailing slash and some without.
        /// </summary>
        public static Uri GetAccountInfoUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "THPAuthentication/");

        public static Uri GetDeviceAuthenticationUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "DeviceAuthentication/");

        public static Uri LogoutUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "Logout/");

        public static Uri GetTimecardEndpointInfo() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "Timecards/");

        /// <summary>
        /// This overload takes a schedule id and uses the singular "Timecard/{scheduleId}". The
        /// parameterless overload uses the plural "Timecards/".
        /// </summary>
        public static Uri GetTimecardEndpointInfo(int scheduleId) => new(StaffingApiServer.FavoriteServicesApiBaseUri, $"Timecard/{scheduleId}");

        public static Uri AddTimecardEndpointInfo() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "AddTimeCard/");

        public static Uri GetSettingsUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "Settings/");

        public static Uri UpdateSettingUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "SettingsUpdate/");

        public static Uri ScheduleSearchUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "ScheduleSearch/");

        public static Uri ScheduleSearchByIdsUri(List<int> scheduleIds)
        {
            // The base path is joined first, and the query is then added through UriBuilder so it
            // lands after the path.
            var uri = new UriBuilder(new Uri(StaffingApiServer.FavoriteServicesApiBaseUri, "ScheduleSearch"));
            StringBuilder query = new();
            // Joins the ids as repeated "scheduleIds[]=" pairs separated by "&". For example, [3,
            // 8] gives "scheduleIds[]=3&scheduleIds[]=8". An empty list skips the loop, so the
            // indexer is never evaluated and nothing is appended.
            foreach (var id in scheduleIds)
            {
                // The "&" is left off when the id equals the value of the list's last element, so
                // no separator trails the final pair.
                if (id == scheduleIds[scheduleIds.Count - 1])
                {
                    query.Append("scheduleIds[]=");
                    query.Append(id);
                }
                else
                {
                    query.Append("scheduleIds[]=");
                    query.Append(id);
                    query.Append("&");
                }
            }
            uri.Query += query.ToString();
            return uri.Uri;
        }

        /// <summary>
        /// Recursively moves ids from the front of the list into the query string, one call per id.
        /// For example, [5, 9] goes from "" to "availabilityIds[]=5" to
        /// "availabilityIds[]=5&amp;availabilityIds[]=9". A null list makes the ?. comparison false
        /// and returns the input unchanged.
        /// </summary>
        private static string AddAvailabilityIdsToUriQuery(string uriParams, List<int> availabilityIds)
        {
            if (availabilityIds?.Count > 0)
            {
                var id = availabilityIds[0];
                // RemoveAt works on the caller's own list, so the list handed to
                // AvailabilitySearchUri is empty once the query has been built.
                availabilityIds.RemoveAt(0);
                // The "&" goes in only once something is already present, so the first pair has no
                // leading separator.
                uriParams += $"{(uriParams.Length > 0 ? "&" : "")}availabilityIds[]={id}";
                return AddAvailabilityIdsToUriQuery(uriParams, availabilityIds);
            }
            return uriParams;
        }

        public static Uri AvailabilitySearchUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "AvailabilitySearch/");

        /// <summary>
        /// The recursion starts from an empty string. The finished pairs are then appended to the
        /// builder's query, after the "AvailabilitySearch" path, which has no trailing slash in
        /// this overload.
        /// </summary>
        public static Uri AvailabilitySearchUri(List<int> availabilityIds)
        {
            var uri = new UriBuilder(new Uri(StaffingApiServer.FavoriteServicesApiBaseUri, "AvailabilitySearch"));
            uri.Query += AddAvailabilityIdsToUriQuery(string.Empty, availabilityIds);
            return uri.Uri;
        }

        public static Uri AvailabilityAddUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "AvailabilityAdd");

        public static Uri AvailabilityUpdateUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "AvailabilityUpdate");

        public static Uri AvailabilityCancelUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "AvailabilityCancel");

        public static Uri MatchAddUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "AvailabilityMatchAdd");

        public static Uri WorksiteCostcenterUri(int worksiteId)
        {
            string uriStr = $"worksite/{worksiteId}/costcenters";
            return new(StaffingApiServer.FavoriteServicesApiBaseUri, uriStr);
        }

        public static Uri ClientWorksiteUri(int clientId, int branchId)
        {
            string uriStr = $"client/{clientId}/branch/{branchId}/worksites";
            return new(StaffingApiServer.FavoriteServicesApiBaseUri, uriStr);
        }

        /// <summary>
        /// The parameter name is always present. A null orderId gives "ContractSearch?orderId="
        /// with an empty value, and 12 gives "ContractSearch?orderId=12".
        /// </summary>
        public static Uri ContractSearchUri(int? orderId)
        {
            string uriStr = $"ContractSearch?orderId=";
            if (orderId != null)
            {
                uriStr += $"{orderId.Value}";
            }
            return new(StaffingApiServer.FavoriteServicesApiBaseUri, uriStr);
        }

        public static Uri ContractSchedulesAddUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "ContractScheduleAdd/");

        public static Uri NurseInformationUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "NurseInformation/");

        public static Uri NurseWorksitesUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "NurseWorksites/");

        /// <summary>
        /// The account number is a long, and its digits are written directly as a path segment.
        /// </summary>
        public static Uri ClientCostCenterUri(long accountNumber) => new(StaffingApiServer.FavoriteServicesApiBaseUri, $"ClientCostCenter/{accountNumber}");

        /// <summary>
        /// This options endpoint sits on the employee base, between builders that use
        /// FavoriteServicesApiBaseUri.
        /// </summary>
        public static Uri OptionSettingsUri() => new(StaffingApiServer.EmployeeApiBaseUri, "optionsSettings");

        public static Uri AddShiftUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "OrderExpress/");

        public static Uri FederalW4InformationUri(int ProfileId)
        => new(
            EmployeeApiServer.ApiBaseUri, $"profile/{ProfileId}/w4information"
        );
        public static Uri EmployeeSettingUrl()
        => new(
            EmployeeApiServer.ApiBaseUri, $"ApplicationSetting/EmployeeSettings"
        );

        public static Uri PaymentBankingElectionUri(int profileId)
        {
            return new(EmployeeApiServer.ApiBaseUri, $"ProfilePaymentElection/{profileId}/paymentelection");
        }

        public static Uri PayHistoryUrl(int profileId, DateTime startDate, DateTime endDate)
        {
           // Both dates are written with the "yyyy-MM-dd" custom format, so any time of day is
           // dropped. Only the calendar date reaches the query, as a four-digit year with a
           // two-digit month and day.
           var uriStr = $"profile/{profileId}/paystubInformation?startDate={startDate.ToString("yyyy-MM-dd")}&endDate={endDate.ToString("yyyy-MM-dd")}";
            return new Uri(EmployeeApiServer.ApiBaseUri, uriStr);
        }
        /// <summary>
        /// Clock-in and clock-out are separate paths on the same base, each without a trailing
        /// slash.
        /// </summary>
        public static Uri AddClockInUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "ClockIn");

        public static Uri AddClockOutUri() => new(StaffingApiServer.FavoriteServicesApiBaseUri, "ClockOut");


        /// <summary>
        /// The last two builders are the only users of AgencyFunctionApiServer, which gets its
        /// configuration from the third call in Init.
        /// </summary>
        public static Uri GetDisclosureUri() => new(AgencyFunctionApiServer.ApiBaseUri, "disclosure");


        public static Uri GetMealOptionLookupUri() => new(AgencyFunctionApiServer.ApiBaseUri, "mealoptions/lookup");
    }

}
