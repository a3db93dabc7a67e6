/*
 * Takes the match groups passed in on navigation, keeps copies of only the selected matches, and
 * lets the user toggle them before confirming. On arrival, for per-diem orders with client
 * credential checking turned on, it checks credentials once per distinct client, worksite and end
 * date, and disables matches that fail. Confirming sends one API call per selected match in
 * parallel, records each outcome on its match, then opens the results page. OnNavigatedTo must run
 * first, since it sets GroupedMatches and orderType, which Confirm and ValidateConfirmButton
 * depend on.
 */
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using StaffingDTO.DocAndCred;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace RenviTro.Views
{
    public class ConfirmMatchesPageViewModel : BaseViewModel
    {
        private IProfileService ProfileService { get; }
        private IOrderService OrderService { get; }
        private INavigationService NavigationService { get; }
        private ICommonNavigation CommonNavigationService { get; }
        private IErrorService ErrorService { get; }
        private IUserInstanceService UserInstance { get; }

        /// <summary>
        /// Parsed from the API identity in the constructor and sent with every credential
        /// verification request.
        /// </summary>
        private int profileId;
        private ObservableCollection<Grouping<MatchGroup, Match>> _groupedMatches;
        /// <summary>
        /// The MATCH list items that displays on this page
        /// </summary>
        public ObservableCollection<Grouping<MatchGroup, Match>> GroupedMatches
        {
            get
            {
                return this._groupedMatches;
            }
            set
            {
                SetProperty(ref this._groupedMatches, value);
            }
        }

        /// <summary>
        /// Read from the "selection" navigation parameter; Confirm uses it to pick the order API,
        /// and any value other than PerDiem, Contract or DirectHire makes Confirm send nothing yet
        /// still report success.
        /// </summary>
        private OrderTypeEnum orderType { get; set; }

        /// <summary>
        /// Recomputed by ValidateConfirmButton after loading and after every tap, so it is true
        /// only while at least one match is selected.
        /// </summary>
        private bool _confirmButtonIsEnabled;
        public bool ConfirmButtonIsEnabled
        {
            get
            {
                return this._confirmButtonIsEnabled;
            }
            set
            {
                SetProperty(ref this._confirmButtonIsEnabled, value);
            }
        }

        /// <summary>
        /// Received in OnNavigatedTo and handed back to the previous page in OnNavigatedFrom.
        /// </summary>
        public SearchFilter SearchParameters { get; set; }

        /// <summary>
        /// Each read of these command properties builds a new DelegateCommand instance.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(ConfirmMatches);
            }
        }
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(Cancel);
            }
        }

        public DelegateCommand<Match> ItemTappedCommand
        {
            get
            {
                // CanExecute stops taps on matches that credential verification marked as
                // disabled.
                return new DelegateCommand<Match>(ItemTapped, CanExecute);
            }
        }

        public ConfirmMatchesPageViewModel(
            // Services
            IUserInstanceService userInstance,
            IOrderService orderService,
            IErrorService errorService,
            IDialogService dialogService,
            INavigationService navigationService,
            IProfileService profileService,
            ILocalProfileService localProfileService,
            ICommonNavigation commonNavigationService) : base(dialogService)
        {
            UserInstance = userInstance;
            OrderService = orderService;
            ErrorService = errorService;
            NavigationService = navigationService;
            ProfileService = profileService;
            CommonNavigationService = commonNavigationService;
            // A nameid that does not parse as an int stops construction with KeyNotFoundException,
            // so this view model cannot exist without a numeric profile id.
            if (!int.TryParse(localProfileService.GetApiIdentity().nameid, out profileId)) throw new KeyNotFoundException("Profile Id is not found.");
        }

        private async void ConfirmMatches()
        {
            // Confirm catches its own exceptions, so any failure arrives here as an unsuccessful
            // result and is shown in an alert.
            var result = await RunTaskWithProgressDialog(Confirm, Resource.SavingMessage);

            // Display message if error
            if (!result.Success)
            {
                await this.DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            }
            else
            {
                // Holds every selected match, whether or not its API call succeeded;
                // OrderSuccessful on each match records the outcome.
                var addedMatches = GroupedMatches.SelectMany(g => g.Where(o => o.IsSelected));
                await CommonNavigationService.NavigateToThisPage($"{nameof(MatchingResultsPage)}",
                    new NavigationParameters { { "MatchesAddedKey", addedMatches } }, needRefreshPrevPage: true);

                GroupedMatches?.Clear();
            }
        }

        /// <summary>
        /// Tapping is allowed only while IsDisabled is false.
        /// </summary>
        private bool CanExecute(Match match)
        {
            return !match.IsDisabled;
        }

        private void ItemTapped(Match match)
        {
            // Flips selection, then refreshes the confirm button so it turns off once the last
            // selection is cleared.
            match.IsSelected = !match.IsSelected;
            ValidateConfirmButton();
        }

        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("SearchOptions", SearchParameters);
            // NoRefresh is set to true only when the caller has not already supplied it.
            if (!parameters.ContainsKey("NoRefresh")) { parameters.Add("NoRefresh", true); }
            return base.OnNavigatedFrom(parameters);
        }

        private async Task<ProgressResult> Confirm()
        {
            try
            {
                List<Task> tasksList = new List<Task>();
                switch (orderType)
                {
                    case OrderTypeEnum.PerDiem:
                        // Builds one task per selected match across all groups; per-diem orders
                        // use MatchToOrder, while contract and direct-hire orders use
                        // ProposeToOrder.
                        tasksList.AddRange(GroupedMatches.SelectMany(g => g.Where(o => o.IsSelected)).Select(o => AttachToOrder(o, OrderService.MatchToOrder)).ToList());
                        break;
                    case OrderTypeEnum.Contract:
                    case OrderTypeEnum.DirectHire:
                        tasksList.AddRange(GroupedMatches.SelectMany(g => g.Where(o => o.IsSelected)).Select(o => AttachToOrder(o, OrderService.ProposeToOrder)).ToList());
                        break;
                    default:
                        break;
                }
                // Waits for all calls together; if any one throws, the catch below reports the
                // whole batch as failed, although other matches may already have had
                // OrderSuccessful set.
                await Task.WhenAll(tasksList.ToArray());
                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                return new ProgressResult(false, "Error", ErrorService.BuildAndLogError(ex, $"{nameof(ConfirmMatchesPageViewModel)}.{nameof(Confirm)}", null, 0, ErrorType.Error));
            }
        }

        private async Task AttachToOrder(Match match, Func<Match, Task<ApiReturnData<AttachResult>>> apiCall)
        {
            bool wasOrderSuccessful = false;
            // apiCall is either MatchToOrder or ProposeToOrder, chosen by Confirm from the order
            // type.
            var response = await apiCall(match);

            // A match counts as successful only with no error message, non-null data and a true
            // Success flag; every other response leaves it false.
            if ((string.IsNullOrWhiteSpace(response.ErrorMsg)) && (response.Data != null))
            {
                wasOrderSuccessful = response.Data?.Success ?? false;
            }

            match.OrderSuccessful = wasOrderSuccessful;
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // When the user comes back to this page, it passes NoRefresh false and goes back again
            // at once, so this page is skipped on the way back.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                parameters.Add("NoRefresh", false);
                await NavigationService.GoBackAsync(parameters);
                return;
            }

            // Without selected matches there is nothing to confirm, so the user is told and sent
            // back.
            if (!parameters.ContainsKey("SelectedMatches"))
            {
                await DialogService.AlertAsync("No matches were provided", "Missing Selected Matches", Resource.OK);
                await NavigationService.GoBackAsync();
                return;
            }

            if (parameters.ContainsKey("SearchOptions"))
            {
                SearchParameters = parameters.GetValue<SearchFilter>("SearchOptions");
            }

            var filteredMatchGroups = new List<Grouping<MatchGroup, Match>>();

            (parameters["SelectedMatches"] as List<Grouping<MatchGroup, Match>>).ForEach(g =>
            {
                // Keeps only selected matches and copies each through the Match copy constructor,
                // so toggles here act on the copies; a group with no selected matches stays in the
                // list, empty.
                var filteredMatches = new Grouping<MatchGroup, Match>(g.Key, g.Where(m => m.IsSelected).Select(m => new Match(m)));
                filteredMatchGroups.Add(filteredMatches);
            });

            GroupedMatches = new ObservableCollection<Grouping<MatchGroup, Match>>(filteredMatchGroups);
            orderType = (OrderTypeEnum)parameters["selection"];
            var userInfo = await UserInstance.GetUserInfoAsync();
            // Credentials are verified only for per-diem orders, and only when the user's
            // application settings enable client credential checks.
            if (orderType == OrderTypeEnum.PerDiem && userInfo.ApplicationSettings.IsClientCredentialEnabled)
            {
                var validateCredentialResult = await RunTaskWithProgressDialog(VerifyProfileDocumentCredential, Resource.VerifyingCredentialMessage);
                if (!validateCredentialResult.Success)
                {
                    // A failed check is only a toast; the page stays open, and disabled matches
                    // cannot be tapped.
                    DialogService.Toast(validateCredentialResult.Message);
                }
            }
            ValidateConfirmButton();
        }

        private async Task<ProgressResult> VerifyProfileDocumentCredential()
        {
            List<Match> allMatches = GroupedMatches.Select(s => s).SelectMany(s => s).ToList();
            // No matches means nothing to verify, so no request is sent.
            if (allMatches.Count == 0) { return new ProgressResult(true); }

            try
            {
                List<CredentialValidationRequestDto> request = new List<CredentialValidationRequestDto>();
                foreach (Match match in allMatches)
                {
                    var dateToMatch = match.EndDateTime.Date;
                    // Deduplicates requests by client, worksite and end date, ignoring time of
                    // day; for example, two matches for client 5, worksite 9 ending at 08:00 and
                    // 20:00 on the same day produce one request, and a third match at another
                    // worksite adds a second.
                    if (!request.Any(cvr => cvr.ClientId == match.ClientId && cvr.WorksiteId == match.WorksiteId && cvr.DateToValidate == dateToMatch))
                    {
                        request.Add(new CredentialValidationRequestDto()
                        {
                            ClientId = match.ClientId,
                            WorksiteId = match.WorksiteId,
                            DateToValidate = dateToMatch
                        });
                    }
                }

                var response = await ProfileService.VerifyProfileDocumentCredential(profileId, request);

                // Any non-OK status disables every match, because no per-match result can be
                // trusted.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    allMatches.ForEach(match => match.SetDisable("The verification can not be completed this time."));
                    return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, $"{response.ErrorMsg} [{response.StatusCode}]");
                }

                // Only results listing invalid required documents matter; each is mapped back to
                // matches with the same client, worksite and end date, using the same date-only
                // key as the request.
                var invalidData = response.Data.Where(rlt => rlt.InvalidRequiredDocuments.Count > 0).ToList();
                if (invalidData.Count > 0)
                {
                    invalidData.ForEach(rlt =>
                    {
                        allMatches.Where(match => match.ClientId == rlt.ClientId && match.WorksiteId == rlt.WorksiteId && match.EndDateTime.Date == rlt.ValidationDate)
                            .ForEach(match => match.SetDisable(rlt.InvalidReasonFormatted));
                    });

                    // Valid matches stay enabled even though the overall result reports failure.
                    return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, "Some order(s) failed to verify credential.");
                }

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                // An exception during verification disables every match, the same as a non-OK
                // response.
                allMatches.ForEach(match => match.SetDisable("The verification process was interrupted."));

                var msg = ErrorService.BuildAndLogError(ex, $"{nameof(ConfirmMatchesPageViewModel)}.{nameof(VerifyProfileDocumentCredential)}", null, 0, ErrorType.Error);
                return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, msg);
            }
        }

        private void ValidateConfirmButton()
        {
            // A null GroupedMatches, such as before navigation has loaded data, leaves the button
            // disabled.
            ConfirmButtonIsEnabled = GroupedMatches?.Any(g => g.Any(m => m.IsSelected)) ?? false;
        }
    }
}
