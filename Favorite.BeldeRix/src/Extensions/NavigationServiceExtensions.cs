/*
 * Turns requests for app screens into route strings plus NavigationParameters, then hands them to
 * one of four calls: Navigate (which also takes a fromRoot flag), NavigateByNameAsync,
 * NavigateRootAsync or GoBackToRootAsync. A route is a single page name, a nested route such as
 * MessagingPage/MessageThreadPage, the HomeTabbedPage route with a selectedTab query, or a name
 * with a "../" prefix. Each timecard screen builds a new parameter set keyed "Timecard". Where a
 * caller passes its own NavigationParameters, several methods add keys to that same object, so a
 * set reused across calls carries those keys along.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.ViewModels;
using Prism.Navigation;

namespace Favorite.BeldeRix.Extensions
{
    public static class NavigationServiceExtensions
    {
        public static Task NavigateToCalendarPage(this INavigationService navigationService, bool forceRefresh = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool isRootPage = false)
        {
            // The route is the prefix returned by GetRootPath followed by the tabbed page, with
            // CalendarPage preselected through the selectedTab query.
            var rootPath = navigationService.GetRootPath();
            var path = $"{rootPath}HomeTabbedPage?selectedTab=CalendarPage";
            // Any modal request from the caller is overwritten, so the calendar is always shown
            // non-modally on both branches.
            useModalNavigation = false;

            // A null set is replaced by a new one. A supplied set is changed in place, so
            // ForceRefresh also ends up on the caller's object.
            var parametersBase = parameters ?? new NavigationParameters();
            if (forceRefresh)
            {
                parametersBase.Add("ForceRefresh", true);
            }

            // When the tabbed page is already the root, the stack is popped back to it instead of
            // being rebuilt, so the existing tabs keep their state and receive the parameters on
            // return. A caller that asks for a new root (a fresh App) gets the tabs rebuilt.
            if (!isRootPage && navigationService.GetRootPage() == "HomeTabbedPage")
            {
                return navigationService.GoBackToRootAsync(parametersBase);
            }
            else
            {
                return navigationService.NavigateRootAsync(path, parametersBase, useModalNavigation, animated);
            }
        }

        public static Task NavigateToAssignmentsPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool isDeepLink = false)
        {
            if (parameters is null)
            {
                parameters = new NavigationParameters();
            }

            // Set on both routes, and added to the caller's own set when one is given.
            parameters.Add("NavigationBarIsVisible", true);

            // With fromRoot the route is the tabbed page on its CalendarPage tab, plus
            // TabbedPageIndex 3. Otherwise AssignmentsPage is pushed on its own and no index is
            // added.
            var path = fromRoot
                ? $"HomeTabbedPage?selectedTab=CalendarPage"
                : $"AssignmentsPage";

            if (fromRoot)
            {
                parameters.Add("TabbedPageIndex", 3);
            }

            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToTraditionalCalendarPage(this INavigationService navigationService, bool passwordRequired = false, NavigationParameters parameters = null, bool ignoreCheckConnection = false, bool fromRoot = false, bool? useModalNavigation = null, bool animated = true)
        {
            // A bare page name, with fromRoot and the modal and animation flags forwarded to
            // Navigate unchanged.
            var path = $"TraditionalCalendarPage";

            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToContractSchedulesPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool passwordRequired = false, bool ignoreCheckConnection = false)
        {
            var path = $"ContractSchedulesPage";

            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }


        public static Task NavigateToAddAvailabilityPage(this INavigationService navigationService, CalendarPageItemViewModel calendarItemViewModel = null,  bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool passwordRequired = false, NavigationParameters navParams = null, bool ignoreCheckConnection = false)
        {
            // Caller parameters win, then navParams, then a new set. For example, with parameters
            // null and navParams holding one key, that navParams object receives CalendarItem and
            // is sent.
            parameters ??= navParams ?? new NavigationParameters();

            if (calendarItemViewModel != null)
            {
                parameters.Add("CalendarItem", calendarItemViewModel);
            }

            return navigationService.Navigate("AddAvailabilityPage", fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToCompletedShiftPage(this INavigationService navigationService, CalendarPageItemViewModel calendarItemViewModel = null,  bool fromRoot = false, bool? useModalNavigation = null, bool animated = true, bool passwordRequired = false, bool ignoreCheckConnection = false)
        {
            // A new set is built on every call, so no caller parameters can be added. The route is
            // AddShiftPage, and any view model travels under CalendarItem, as in
            // NavigateToAddAvailabilityPage.
            var parameters = new NavigationParameters();

            if (calendarItemViewModel != null)
            {
                parameters.Add("CalendarItem", calendarItemViewModel);
            }

            return navigationService.Navigate("AddShiftPage", fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToMessagePage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool passwordRequired = false, bool ignoreCheckConnection = false)
        {
            // The caller's set, if any, is modified. A null set is replaced before
            // NavigationBarIsVisible is added.
            parameters = parameters ?? new NavigationParameters();
            parameters.Add("NavigationBarIsVisible", true);

            var path = $"MessagingPage";

            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToDocumentCredentialPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool isDeepLink = false, bool isRootPage = false, bool highlightMessage = false)
        {
            // isRootPage is folded into fromRoot, so either flag selects the tabbed route. For
            // example, fromRoot false with isRootPage true gives the HomeTabbedPage path plus
            // TabbedPageIndex 0.
            fromRoot |= isRootPage;
            if (parameters is null)
            {
                parameters = new NavigationParameters();
            }

            parameters.Add("NavigationBarIsVisible", true);

            // A document request opens the page with its description highlighted.
            if (highlightMessage)
            {
                parameters.Add("HighlightMessage", true);
            }

            // The tabbed route lands on the CalendarPage tab even though TabbedPageIndex 0 is also
            // sent. Without fromRoot, the DocumentCredential page is pushed alone.
            var path = fromRoot
                ? $"HomeTabbedPage?selectedTab=CalendarPage"
                : $"DocumentCredential";

            if (fromRoot)
            {
                parameters.Add("TabbedPageIndex", 0);
            }

            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToSearchResultPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool isRootPage = false)
        {
            // After folding in isRootPage, fromRoot chooses between SearchResultPage nested under
            // the tabbed page and SearchResultPage alone. Only the nested route adds ForceRefresh.
            fromRoot |= isRootPage;
            var path = fromRoot
                ? $"HomeTabbedPage?selectedTab=CalendarPage/SearchResultPage"
                : $"SearchResultPage";

            if (parameters is null)
            {
                parameters = new NavigationParameters();
            }

            if (fromRoot)
            {
                parameters.Add("ForceRefresh", true);
            }

            // A modal request becomes a PageIsModal parameter, and the navigation itself is then
            // done non-modally. For example, true adds PageIsModal=true and passes false on; null
            // adds nothing and passes null on.
            if (useModalNavigation.HasValue)
            {
                parameters.Add("PageIsModal", useModalNavigation.Value);
                useModalNavigation = false;
            }

            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToLogin(this INavigationService navigationService, bool logout = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool isRootPage = false)
        {
            var path = "LoginPage";

            // StartNavigate is called before the parameters are built and the root navigation
            // begins, so it runs even when logout is false.
            navigationService.StartNavigate();
            
            var parametersBase = parameters ?? new NavigationParameters();
            // Logout=true is added only when asked; otherwise the login page is opened as a new
            // root with the caller's parameters as given.
            if (logout)
            {
                parametersBase.Add("Logout", true);
            }

            return navigationService.NavigateRootAsync(path, parametersBase, useModalNavigation, animated);
        }

        public static Task NavigateToSettings(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"SettingsPage";

            // fromRoot is always false here, so settings are only ever pushed onto the current
            // stack.
            return navigationService.Navigate(path, false, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToEditTimeCard(this INavigationService navigationService, Timecard timecard, NurseInformation nurseInformation = null, List<Worksite> worksites = null, bool? useModalNavigation = null, bool animated = true, bool ignoreCheckConnection = false)
        {
            var path = $"EditTimecardPage";

            // Timecard is always added, even when null, while NurseInformation and Worksites are
            // added only when non-null.
            var parameters = new NavigationParameters
            {
                { "Timecard", timecard }
            };
            if (nurseInformation != null)
            {
                parameters.Add("NurseInformation", nurseInformation);
            }
            if (worksites != null)
            {
                parameters.Add("Worksites", worksites);
            }

            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }
        
        public static Task NavigateToMealPage(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"MealBreakPage";

            var parameters = new NavigationParameters
            {
                { "Timecard", timecard }
            };

            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }
        
        public static Task NavigateToTimecardReview(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true, bool ignoreCheckConnection = false)
        {
            var path = $"TimecardReviewPage";

            var parameters = new NavigationParameters
            {
                { "Timecard", timecard }
            };

            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToAssignedShiftPage(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true, string winnerAreaClassCode = null, bool ignoreCheckConnection = false)
        {
            var path = $"TimecardReviewPage";

            // Shares the TimecardReviewPage route with NavigateToTimecardReview.
            // ShowAsAssignedShift=true is what sets this call apart.
            var parameters = new NavigationParameters
            {
                { "Timecard", timecard },
                { "ShowAsAssignedShift", true }
            };

            // Only text with a non-whitespace character is sent. For example, null, "" or "  "
            // leave WinnerAreaClassCode out.
            if (!string.IsNullOrWhiteSpace(winnerAreaClassCode))
            {
                parameters.Add("WinnerAreaClassCode", winnerAreaClassCode);
            }

            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToRequestTimecardApproval(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"RequestTimecardApproval";

            var parameters = new NavigationParameters
            {
                { "Timecard", timecard }
            };
            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToSignaturePage(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"SignaturePage";

            var parameters = new NavigationParameters
            {
                { "Timecard", timecard }
            };
            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToProfileSignaturePage(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"ProfileSignaturePage";

            var parameters = new NavigationParameters
            {
                { "Timecard", timecard } 
            };
            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToLogging(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            // Only an explicit true counts as modal; null and false both give isModal false.
            var isModal = useModalNavigation.HasValue && useModalNavigation.Value;
            if (parameters != null)
            {
                parameters.Add("PageIsModal", isModal);
            }
            else
            {
                parameters = new NavigationParameters
                {
                    { "PageIsModal", isModal }
                };
            }

            // Modal requests are opened by name. Non-modal ones go through Navigate with fromRoot
            // false and the caller's original flag.
            if (isModal)
            {
                return navigationService.NavigateByNameAsync("LoggingPage", parameters, useModalNavigation, animated);
            }

            return navigationService.Navigate("LoggingPage", false, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToSelectionPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            // With fromRoot the GetRootPath prefix is added and a new root is started through
            // NavigateRootAsync. Otherwise SelectionPage is pushed by name.
            var path = fromRoot ? $"{navigationService.GetRootPath()}SelectionPage" : "SelectionPage";

            return fromRoot ?
                navigationService.NavigateRootAsync(path, parameters, useModalNavigation, animated) :
                navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToAboutPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"AboutPage";
            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToAttributionsPage(this INavigationService navigationService, bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"AttributionsPage";
            return navigationService.Navigate(path, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToMessageThreadPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool removePreviousPage = false, bool isDeepLink = false, bool isRootPage = false)
        {
            // isRootPage is folded into isDeepLink. That flag both lengthens the route to
            // MessagingPage/MessageThreadPage and is passed as Navigate's fromRoot.
            isDeepLink |= isRootPage;
            var path = isDeepLink ? $"MessagingPage/MessageThreadPage" : $"MessageThreadPage";
            if (removePreviousPage)
            {
                // In Prism, a "../" prefix replaces the current page instead of stacking on it.
                // For example, removePreviousPage with isDeepLink gives
                // "../MessagingPage/MessageThreadPage".
                path = "../" + path;
            }

            return navigationService.Navigate(path, isDeepLink, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToContactsPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"ContactsPage";
            // The animated argument is not used: true is passed instead. The same holds for the
            // client details and password reset routes below.
            return navigationService.Navigate(path, false, parameters, useModalNavigation, true);
        }

        public static Task NavigateToClientDetailsPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"ClientDetailsPopupPage";
            return navigationService.Navigate(path, false, parameters, useModalNavigation, true);
        }

        public static Task NavigateToPasswordResetPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"PasswordResetPopupPage";
            return navigationService.Navigate(path, false, parameters, useModalNavigation, true);
        }

        public static Task NavigateToAvailabilityMatchResults(this INavigationService navigationService, bool passwordRequired = false, NavigationParameters parameters = null, bool ignoreCheckConnection = false, bool fromRoot = false, bool? useModalNavigation = null, bool animated = true)
        {
            // The fromRoot route starts at CalendarPage rather than at the HomeTabbedPage route
            // used by NavigateToSearchResultPage.
            var path = fromRoot
                ? $"CalendarPage/SearchResultPage"
                : $"SearchResultPage";

            // A new filter is built on every call from fixed arguments: the OPENSHIFTS order type
            // as text, with the other positions mostly empty lists, nulls or empty strings.
            var searchFilter = new SearchFilter(
                1,
                OrderTypeEnum.OPENSHIFTS.ToString(),
                null,
                string.Empty,
                new List<int>(),
                new List<int>(),
                new List<int>(),
                null,
                new List<int>(),
                new List<int>(),
                null,
                new List<int>(),
                "",
                new List<string>(),
                true,
                new List<int>());

            var parametersBase = parameters ?? new NavigationParameters();

            // The filter, the resource title and EnableSaveSearch=false are added to the caller's
            // set when one is given.
            parametersBase.Add("SearchOptions", searchFilter);
            parametersBase.Add("PageTitle", Resource.AvailabilityResultPageTitle);
            parametersBase.Add("EnableSaveSearch", false);

            return navigationService.Navigate(path, fromRoot, parametersBase, useModalNavigation, animated);
        }

        public static Task NavigateToSelectionListPage(this INavigationService navigationService, NavigationParameters parameters = null, bool useModalNavigation = true)
        {
            var path = $"SelectionListPage";

            // Always non-root and animated. Modality follows the bool, which defaults to true.
            return navigationService.Navigate(path, false, parameters, useModalNavigation, true);
        }

        public static Task NavigateToThisPage(this INavigationService navigationService, string PageName, bool fromRoot, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool isRemoveInBackStack = false)
        {
            // For example, PageName "ContactsPage" with isRemoveInBackStack true becomes
            // "../ContactsPage", replacing the current page.
            return navigationService.Navigate((isRemoveInBackStack ? "../" : "") + PageName, fromRoot, parameters, useModalNavigation, animated);
        }

        public static Task NavigateToFederalW4InformationPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null)
        {
            var path = $"FederalW4InformationPage";
            return navigationService.Navigate(path, false, parameters, useModalNavigation, true);
        }

        public static Task NavigateToPaymentBankingElectionPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null)
        {
            var path = $"PaymentBankingElectionPage";
            return navigationService.Navigate(path, false, parameters, useModalNavigation, true);
        }

        public static Task NavigateToPayHistoryPage(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null)
        {
            var path = $"PayHistoryPage";
            // Unlike the W4 and banking pages, which pass false, pay history passes fromRoot as
            // true.
            return navigationService.Navigate(path, true, parameters, useModalNavigation, true);
        }

        public static Task NavigateToDisclosurePage(this INavigationService navigationService, Timecard timecard, bool? useModalNavigation = null, bool animated = true)
        {
            var path = $"DisclosurePage";

            // Like the other timecard screens, a new set carries only the timecard, and the page
            // is opened by name.
            var parameters = new NavigationParameters
            {
                { "Timecard", timecard }
            };
            return navigationService.NavigateByNameAsync(path, parameters, useModalNavigation, animated);
        }
    }
}
