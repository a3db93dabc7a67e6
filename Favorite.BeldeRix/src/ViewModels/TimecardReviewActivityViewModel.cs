/*
 * Turns one Activity and its owning Timecard into display-ready strings and flags for a timecard
 * review row, plus commands to call the branch and to open the worksite in a maps app. Each
 * property is worked out on every read from the two objects passed to the constructor, with
 * fallback text such as "Unknown" when an optional time is missing.
 */
using System;
using System.Windows.Input;
using RenviTro.Extensions;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.ViewModels;
using Prism.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Favorite.BeldeRix.ViewModels
{
    public class TimecardReviewActivityViewModel : ExtendedBindableBase
    {
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// For example, a display start of 8:00 and an end of 16:30 gives "Scheduled for 8.5 hrs";
        /// the 0.## format drops trailing zeros, so 8 hours shows as "8".
        /// </summary>
        public string ScheduledHours =>
            Activity.StartDateTimeDisplay.HasValue && Activity.EndDateTimeDisplay.HasValue
            ? $"Scheduled for {(Activity.EndDateTimeDisplay.Value - Activity.StartDateTimeDisplay.Value).TotalHours:0.##} hrs"
            : "Unknown schedule length";

        /// <summary>
        /// The M format gives the month-and-day pattern of the current culture.
        /// </summary>
        public string StartDate => Activity.StartDateTimeDisplay.HasValue
            ? Activity.StartDateTimeDisplay.Value.ToString("M")
            : "Unknown Date";

        public string StartTime
            => Activity.StartDateTimeDisplay.HasValue
            ? Activity.StartDateTimeDisplay.Value.ToString("h:mm tt")
            : "Unknown";
        public string EndTime
            => Activity.EndDateTimeDisplay.HasValue
            ? Activity.EndDateTimeDisplay.Value.ToString("h:mm tt")
            : "Unknown";

        public string MealStartTime
            => Activity.MealStartDateTime.HasValue
            ? Activity.MealStartDateTime.Value.ToString("h:mm tt")
            : "Unknown";
        public string MealEndTime
            => Activity.MealEndDateTime.HasValue
            ? Activity.MealEndDateTime.Value.ToString("h:mm tt")
            : "Unknown";

        /// <summary>
        /// A missing meal option id counts as no meal taken.
        /// </summary>
        public bool IsMealTaken
            => Activity.MealOptionDecodeValueID.HasValue
            ? Activity.MealOptionDecodeValueID.Value == 1
            : false;

        public string MealOptionValueName
            => Activity.MealOptionValueName;

        /// <summary>
        /// Worked time takes the meal length, in minutes, off the display span: 8:00 to 16:30 with
        /// a 30 minute meal gives "8".
        /// </summary>
        public string WorkedHours
            => Activity.StartDateTimeDisplay.HasValue && Activity.EndDateTimeDisplay.HasValue
            ? ((Activity.EndDateTimeDisplay.Value - Activity.StartDateTimeDisplay.Value) - TimeSpan.FromMinutes(Activity.MealLength)).TotalHours.ToString("0.##")
            : "Error";

        public DateTime? ExpectedPayDate => Timecard.ExpectedPayDate;
        /// <summary>
        /// Both pay-date flags need a date, and TimeEntryStatus 2 decides which one is true, so at
        /// most one of them is set.
        /// </summary>
        public bool ShowExpectedPayDate => ExpectedPayDate.HasValue && Timecard.TimeEntryStatus == 2;
        public bool ExpectedPayDateTBD => ExpectedPayDate.HasValue && Timecard.TimeEntryStatus != 2;

        private Activity Activity { get; set; }
        private Timecard Timecard { get; set; }
        public TimecardReviewActivityViewModel(Activity activity, Timecard timecard)
        {
            Activity = activity;
            Timecard = timecard;

            OpenMapCommand = new DelegateCommand(OpenMap);

            // Dashes and parentheses are removed but spaces are not. An 11-digit result gets a
            // leading +, so 1-(555)-123-4567 dials tel:+15551234567, and a blank number does
            // nothing.
            CallBranchCommand = new DelegateCommand(() =>
            {
                if (string.IsNullOrWhiteSpace(PhoneNumber)) return;
                var phoneNumber = PhoneNumber.Replace("-", string.Empty)
                    .Replace("(", string.Empty)
                    .Replace(")", string.Empty);
                Launcher.OpenAsync("tel:" + ((phoneNumber.Length == 11) ? "+" : "") + phoneNumber);
            });
        }

        /// <summary>
        /// Only a PendingTimecard can be complete; any other Timecard type reads false.
        /// </summary>
        public bool IsComplete
            => Timecard is PendingTimecard pendingTimecard ? pendingTimecard.IsComplete : false;

        public bool HasBeenSubmitted =>
            !string.IsNullOrWhiteSpace(Activity.SubmittedByInternalId);

        /// <summary>
        /// Submission takes priority over completion, so a submitted activity reads "Timecard
        /// Submitted" even when the timecard is complete; the icon below follows the same three
        /// branches.
        /// </summary>
        public string TimecardStatus =>
            HasBeenSubmitted ?
                "Timecard Submitted" :
                    IsComplete ?
                        "Timecard Not Submitted" :
                        "Timecard Not Synced";

        public string TimecardStatusIconPath =>
            HasBeenSubmitted ?
                "timecard_checked.png" :
                    IsComplete ?
                        "timecard_unchecked.png" :
                        "timecard_edit.png";

        public string CustomerName => Activity.CustomerName;

        public string Class => Timecard.Classification;

        public string Area => Activity.Area;

        public string ClassArea => Class + " | " + Area;

        public string AddressLine1 => Timecard.Worksite.Address.Address1;

        public string AddressLine2 => Timecard.Worksite.Address.City + ", " + Timecard.Worksite.Address.State;

        /// <summary>
        /// The local branch phone is preferred; the general branch phone is used only when the
        /// local one is blank.
        /// </summary>
        public string PhoneNumber => string.IsNullOrWhiteSpace(Timecard.BranchLocalPhone)
            ? Timecard.BranchPhone
            : Timecard.BranchLocalPhone;

        public string InCharge => Activity.WorkedCharge ? "Yes" : "No";

        public string IsPriorityPay => Activity.IsPriorityPay ? "Yes" : "No";

        public bool ShowApprover => Activity.WorkedCharge;

        public string ApprovalName => Activity.ChargeAuthorization;

        public string MealDuration => $"{Activity.MealLength}m";

        public string CostCenter => Activity.CostCenter;

        public string Overtime
        {
            get
            {
                // Hours and minutes are added together before formatting, so 1 hour and 30 minutes
                // shows as 1.5h; Holiday below works the same way.
                var ts = TimeSpan.FromHours(Activity.OvertimeHours) + TimeSpan.FromMinutes(Activity.OvertimeMinutes);

                return $"{ts.TotalHours:0.##}h";
            }
        }

        public string Holiday
        {
            get
            {
                var ts = TimeSpan.FromHours(Activity.HolidayHours) + TimeSpan.FromMinutes(Activity.HolidayMinutes);

                return $"{ts.TotalHours:0.##}h";
            }
        }

        /// <summary>
        /// The clock-in value is converted to local time and shown in the current culture's short
        /// time pattern.
        /// </summary>
        public string ClockInTime => Activity.ClockIn.HasValue ? Activity.ClockIn.Value.ToLocalTime().ToString("t") : "N/A";
        public string ClockInDistance => Activity.ClockInDistance.HasValue ? $"{Activity.ClockInDistance.Value:N2} miles" : "N/A";

        public ICommand OpenMapCommand { get; set; }
        public DelegateCommand CallBranchCommand { get; set; }

        /// <summary>
        /// Builds a maps search URL for the worksite address, using Google Maps on Android and
        /// Apple Maps on iOS; any other platform throws PlatformNotSupportedException before
        /// anything is launched.
        /// </summary>
        void OpenMap ()
        {
            string url;
            
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    url = "https://maps.google.com/?q=";
                    break;
                case Device.iOS:
                    url = "https://maps.apple.com/?q=";
                    break;
                default:
                    throw new PlatformNotSupportedException();
            }

            // The address is escaped as query data, so spaces and other characters in the address
            // become URI-safe.
            url = url + Uri.EscapeDataString(AddressLine1 + "," + AddressLine2);
            Launcher.OpenAsync(url);
        }
    }
}
