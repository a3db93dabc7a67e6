/*
 * Turns a string-to-string settings dictionary into typed application settings. ValidateSettings
 * first confirms that the required keys exist. The required numeric values are then parsed
 * strictly, and the two type lists are split on '|'. Optional flags are read only when their keys
 * are present. The two schedule search windows keep their default of 42 unless a parseable integer
 * is supplied.
 */
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class ApplicationSettings
    {
        public int OpenAvailWindowMinimum { get; set; }
        public int OpenAvailWindowMaximum { get; set; }
        public int ContractScheduleWindowMinimum { get; set; }
        public int ContractScheduleWindowMaximum { get; set; }
        public int RefreshTimer { get; set; }
        public string CustomerServicePhone { get; set; }
        public int TimecardEditWindow { get; set; }
        public int SavedSearchMaximum { get; set; }
        public int ImageSizeLimit { get; set; }
        public int DocumentSizeLimit { get; set; }
        public int ServerTotalFileSizeLimit { get; set; }
        public string[] SupportedImageTypes { get; set; }
        public string[] SupportedDocumentTypes { get; set; }
        public bool IsClientCredentialEnabled { get; set; }
        public bool IsMealAndBreakPolicyEnabled { get; set; }
        public bool IsDisclosureTextEnabled { get; set; }
        public bool IsAttestationEnabled { get; set; }
        public bool IsBypassSupervisorApprovalEnabled { get; set; }
        public string AttestationStatement { get; set; }
        public bool IsMobileAppGeoClockInEnabled { get; set; }
        /// <summary>
        /// The default of 42 applies to both constructors, and the dictionary path keeps it when
        /// the key is missing or its value is not an integer.
        /// </summary>
        public int ScheduleSearchWindowDaysBack { get; set; } = 42;
        public int ScheduleSearchWindowDaysForward { get; set; } = 42;

        public ApplicationSettings()
        {

        }

        public ApplicationSettings(Dictionary<string, string> settings)
        {
            if (!ValidateSettings(settings))
            {
                // Also thrown for a null dictionary, and the message does not say which key is
                // missing.
                throw new ArgumentException("Missing application setting.");
            }

            // The keys are guaranteed by ValidateSettings, so the indexer cannot throw here.
            // int.Parse does still throw on text that is not a whole number or is out of int
            // range.
            OpenAvailWindowMinimum = int.Parse(settings["OpenAvailWindowMinimum"]);
            OpenAvailWindowMaximum = int.Parse(settings["OpenAvailWindowMaximum"]);
            ContractScheduleWindowMinimum = int.Parse(settings["ContractScheduleWindowMinimum"]);
            ContractScheduleWindowMaximum = int.Parse(settings["ContractScheduleWindowMaximum"]);
            RefreshTimer = int.Parse(settings["RefreshTimer"]);
            CustomerServicePhone = settings["CustomerServicePhone"];
            TimecardEditWindow = int.Parse(settings["TimecardEditWindow"]);
            SavedSearchMaximum = int.Parse(settings["SavedSearchMaximum"]);
            // Splits on '|' without removing empty entries, so "jpg|png" gives two types and an
            // empty string gives one empty entry.
            SupportedImageTypes = settings["SupportedImageTypes"].Split('|');
            ImageSizeLimit = int.Parse(settings["ImageSizeLimit"]);
            SupportedDocumentTypes = settings["SupportedDocumentTypes"].Split('|');
            DocumentSizeLimit = int.Parse(settings["DocumentSizeLimit"]);
            ServerTotalFileSizeLimit = int.Parse(settings["ServerTotalFileSizeLimit"]);

            // bool.TryParse ignores case, so "True" and "true" both work. A value it cannot parse,
            // such as "yes", yields false, the same as a missing key.
            if (settings.ContainsKey("ClientCredentialsEnabled"))
            {
                bool.TryParse(settings["ClientCredentialsEnabled"], out bool isClientCredentialEnabled);
                IsClientCredentialEnabled = isClientCredentialEnabled;
            }

            // This key is required by ValidateSettings, so the check always passes in this
            // constructor, and so do the checks for the disclosure and bypass keys.
            if (settings.ContainsKey("MealAndBreakPolicyEnabled"))
            {
                bool.TryParse(settings["MealAndBreakPolicyEnabled"], out bool isMealAndBreakPolicyEnabled);
                IsMealAndBreakPolicyEnabled = isMealAndBreakPolicyEnabled;
            }

            if (settings.ContainsKey("DisclosureTextEnabled"))
            {
                bool.TryParse(settings["DisclosureTextEnabled"], out bool isDisclosureTextEnabled);
                IsDisclosureTextEnabled = isDisclosureTextEnabled;
            }

            if (settings.ContainsKey("BypassSupervisorApprovalEnabled"))
            {
                bool.TryParse(settings["BypassSupervisorApprovalEnabled"], out bool isBypassSupervisorApprovalEnabled);
                IsBypassSupervisorApprovalEnabled = isBypassSupervisorApprovalEnabled;
            }

            // Both keys must be present. If only one exists, the flag and the statement both keep
            // their defaults. When both exist, the statement is stored even if the flag parses to
            // false.
            if (settings.ContainsKey("THPAttestationEnabled") && settings.ContainsKey("THPAttestationStatement"))
            {
                bool.TryParse(settings["THPAttestationEnabled"], out bool isAttestationEnabled);
                IsAttestationEnabled = isAttestationEnabled;
                AttestationStatement = settings["THPAttestationStatement"];
            }

            // For example, "30" sets 30 days, while "abc" or a missing key leaves 42.
            if (settings.TryGetValue("ScheduleSearchWindowDaysBack", out string scheduleDaysBack)
                && int.TryParse(scheduleDaysBack, out int scheduleDaysBackAmount))
            {
                ScheduleSearchWindowDaysBack = scheduleDaysBackAmount;
            }

            if (settings.TryGetValue("ScheduleSearchWindowDaysForward", out string scheduleDaysForward)
                && int.TryParse(scheduleDaysForward, out int scheduleDaysForwardAmount))
            {
                ScheduleSearchWindowDaysForward = scheduleDaysForwardAmount;
            }

            if (settings.ContainsKey("TempMobileAppGeoClockInEnabled"))
            {
                bool.TryParse(settings["TempMobileAppGeoClockInEnabled"], out bool isMobileAppGeoClockInEnabled);
                IsMobileAppGeoClockInEnabled = isMobileAppGeoClockInEnabled;
            }
        }

        /// <summary>
        /// Checks only that the 16 required keys exist, not that their values parse. Bad values
        /// surface later as exceptions from int.Parse.
        /// </summary>
        private bool ValidateSettings(Dictionary<string, string> settings)
        {
            return settings != null &&
                settings.ContainsKey("OpenAvailWindowMinimum") &&
                settings.ContainsKey("OpenAvailWindowMaximum") &&
                settings.ContainsKey("ContractScheduleWindowMinimum") &&
                settings.ContainsKey("ContractScheduleWindowMaximum") &&
                settings.ContainsKey("RefreshTimer") &&
                settings.ContainsKey("CustomerServicePhone") &&
                settings.ContainsKey("TimecardEditWindow") &&
                settings.ContainsKey("SavedSearchMaximum") &&
                settings.ContainsKey("SupportedImageTypes") &&
                settings.ContainsKey("ImageSizeLimit") &&
                settings.ContainsKey("SupportedDocumentTypes") &&
                settings.ContainsKey("DocumentSizeLimit") &&
                settings.ContainsKey("ServerTotalFileSizeLimit") &&
                settings.ContainsKey("MealAndBreakPolicyEnabled") &&
                settings.ContainsKey("DisclosureTextEnabled") &&
                settings.ContainsKey("BypassSupervisorApprovalEnabled");
        }
    }
}
