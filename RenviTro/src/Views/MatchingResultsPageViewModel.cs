/*
 * Shows the outcome of a batch of submitted matches by splitting them into a successful group and
 * a failed group, and lets the user either go back to rematch or finish. OnNavigatedTo picks the
 * heading wording from the search filter's order type, builds the two groups from the submitted
 * matches and records whether any match succeeded. Both commands read that flag to decide whether
 * to publish the matched-to-order event, so they depend on OnNavigatedTo having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;

namespace RenviTro.Views
{
    public class MatchingResultsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The grouping key true holds successful matches and false holds failed ones; the
        /// successful group is always placed first.
        /// </summary>
        private List<Grouping<bool, MatchResultItem>> shiftsResultList;
        private IEventAggregator EventAggregator { get; }
        public INavigationService NavigationService { get; }
        private ICommonNavigation CommonNavigationService { get; }
        private IErrorService ErrorService { get; }
        public ICommand RematchCommand { get; set; }
        public ICommand DoneCommand { get; set; }

        public List<Grouping<bool, MatchResultItem>> ShiftsResultList
        {
            get { return shiftsResultList; }
            set { SetProperty(ref shiftsResultList, value); }
        }
        /// <summary>
        /// Set only at the end of OnNavigatedTo, so it stays false when the match results were
        /// missing or none succeeded.
        /// </summary>
        private bool IsMatchFound { get; set; }
        private string matchSuccessMessage;
        public string MatchSuccessMessage
        {
            get { return matchSuccessMessage; }
            private set { SetProperty(ref matchSuccessMessage, value); }
        }
        private string matchFailureMessage;
        public string MatchFailureMessage
        {
            get { return matchFailureMessage; }
            private set { SetProperty(ref matchFailureMessage, value); }
        }

        public SearchFilter SearchParameters { get; set; }

        public MatchingResultsPageViewModel(
            IEventAggregator eventAggregator,
            IDialogService dialogService,
            INavigationService navigationService,
            ICommonNavigation commonNavigationService,
            IErrorService errorService) : base(dialogService, null)
        {
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            CommonNavigationService = commonNavigationService;
            ErrorService = errorService;

            // Clears the results and publishes the event only when something succeeded, then
            // removes the confirmation page; the finally block still navigates back if any earlier
            // step throws.
            RematchCommand = new DelegateCommand(async () =>
            {
                try
                {
                    ShiftsResultList?.Clear();
                    if (IsMatchFound)
                        EventAggregator.GetEvent<MatchedToOrderEvent>().Publish();

                    await NavigationService.RemoveView("ConfirmMatchesPage");
                }
                catch (Exception ex)
                {
                    // Errors are logged rather than rethrown, so the finally block still runs and
                    // the user is not left on this page.
                    string vmName = NavigationService.GetRootPage();
                    ErrorService.BuildAndLogError(ex.Message, $"{vmName}:" + "MatchesSubmissionResultsPageViewModel:RematchCommand", 0, ErrorType.Error);
                }
                finally
                {
                    await NavigationService.GoBackAsync();
                }
            });

            DoneCommand = new DelegateCommand(async () =>
            {
                if (IsMatchFound)
                    EventAggregator.GetEvent<MatchedToOrderEvent>().Publish();

                // ForceRefresh carries the same flag, so the destination refreshes only when at
                // least one match succeeded.
                await CommonNavigationService.NavigateAfterMatchedToOrders(new NavigationParameters
                                                           {
                                                               { "ForceRefresh", IsMatchFound }
                                                           }, null, true);
            });
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back to this page keeps the existing results instead of rebuilding them.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
                return;

            // Without SearchOptions, both messages keep their previous values, which are null on a
            // first visit.
            if (parameters.ContainsKey("SearchOptions"))
            {
                SearchParameters = parameters.GetValue<SearchFilter>("SearchOptions");

                // Per-diem orders get the booked wording; every other order type gets the
                // submitted wording.
                if (SearchParameters.OrderTypeId == (int)OrderTypeEnum.PerDiem)
                {
                    MatchSuccessMessage = "The following shifts have been booked:";
                    MatchFailureMessage = "The following shifts have not been booked:";
                } else
                {
                    MatchSuccessMessage = "You've been submitted to the following:";
                    MatchFailureMessage = "You've not been submitted to the following:";
                }
            }

            // The pattern both checks the type and binds submittedMatches; a missing key or a
            // value of another type shows an alert and goes back, leaving the list untouched.
            if (!parameters.ContainsKey("MatchesAddedKey") ||
                !(parameters["MatchesAddedKey"] is IEnumerable<Match> submittedMatches))
            {
                await DialogService.AlertAsync("No matches results were provided", "Missing Match Results", "Ok");
                await NavigationService.GoBackAsync();
                return;
            }


            // These are deferred queries, so the Count call below runs the filter again over
            // submittedMatches.
            var successfulMatchResults = submittedMatches
                .Where(m => m.OrderSuccessful == true)
                .Select(m => new MatchResultItem(m));
            var failedMatchResults = submittedMatches
                .Where(m => m.OrderSuccessful == false)
                .Select(m => new MatchResultItem(m));

            ShiftsResultList = new List<Grouping<bool, MatchResultItem>>
            {
                new Grouping<bool, MatchResultItem>(true, successfulMatchResults),
                new Grouping<bool, MatchResultItem>(false, failedMatchResults)
            };
            // For example, three submitted matches with one success give true, while zero
            // successes give false, so Done then publishes nothing and passes ForceRefresh as
            // false.
            IsMatchFound = successfulMatchResults.Count() > 0;
        }
    }
}
