/*
 * Adapts the shared ICommonNavigation contract to this app by passing each call's arguments to an
 * extension method on the held INavigationService. Those calls bind to the
 * NavigationServiceExtensions class in this same namespace, because C# searches the enclosing
 * namespace before the imported RenviTro one. Only two methods do more than forward:
 * NavigateAfterMatchedToOrders and NavigateAfterSearchResultsModalClosed branch on the current
 * root page. The constructor stores the service, and every method reads the property at call time,
 * so assigning it later redirects all further navigation.
 */
using Prism.Navigation;
using System.Threading.Tasks;
using RenviTro;

namespace Favorite.BeldeRix.Extensions
{
    /// <summary>
    /// Implements the shared ICommonNavigation contract by forwarding each call to the BeldeRix
    /// extension methods, so shared code can reach app-specific screens.
    /// </summary>
    public class BeldeRixCommonNavigation : ICommonNavigation
    {
        /// <summary>
        /// Settable, so the service can be swapped after construction; every method dereferences it
        /// when called, so it must be non-null by then.
        /// </summary>
        public INavigationService NavigationService { get; set; }

        public BeldeRixCommonNavigation(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// The main screen is the calendar tab, reached through the same extension as
        /// NavigateToCalendarPage. That extension's isRootPage is left at false, so an existing
        /// HomeTabbedPage root is popped back to rather than rebuilt.
        /// </summary>
        public async Task NavigateMainScreen(bool forceRefresh = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToCalendarPage(forceRefresh, parameters, useModalNavigation, animated);
        }

        public async Task NavigateToCalendarPage(bool forceRefresh = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToCalendarPage(forceRefresh, parameters, useModalNavigation, animated);
        }

        public async Task NavigateToLogging(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToLogging(parameters, useModalNavigation, animated);
        }

        public async Task NavigateToPasswordResetPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToPasswordResetPage(parameters, useModalNavigation, animated);
        }

        public async Task NavigateToMessagePage(bool fromRoot = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToMessagePage(fromRoot, parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// removePreviousPage and isDeepLink pass straight through; the extension uses them to add
        /// a "../" prefix and to choose the longer MessagingPage/MessageThreadPage route.
        /// </summary>
        public async Task NavigateToMessageThreadPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool removePreviousPage = false, bool isDeepLink = false)
        {
            await NavigationService.NavigateToMessageThreadPage(parameters, useModalNavigation, animated, removePreviousPage, isDeepLink);
        }

        public async Task NavigateToContactsPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToContactsPage(parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// This popup is reached through the extension named NavigateToClientDetailsPage, which
        /// routes to ClientDetailsPopupPage.
        /// </summary>
        public async Task NavigateToClientDetailsPopupPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            await NavigationService.NavigateToClientDetailsPage(parameters, useModalNavigation, animated);
        }

        public async Task NavigateToThisPage(string PageName, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false, bool isRemoveInBackStack = false, bool needRefreshPrevPage = false)
        {
            // The extension takes fromRoot as its second argument, ahead of the parameters.
            // isRemoveInBackStack becomes a "../" prefix on PageName there.
            await NavigationService.NavigateToThisPage(PageName, fromRoot, parameters, useModalNavigation, animated, isRemoveInBackStack);
        }

        public async Task NavigateToSearchResultPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false)
        {
            await NavigationService.NavigateToSearchResultPage(fromRoot, parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// Unlike the other methods, the modal flag here is a plain bool defaulting to true, so
        /// callers get modal navigation unless they opt out.
        /// </summary>
        public async Task NavigateToSelectionListPage(NavigationParameters parameters = null, bool useModalNavigation = true)
        {
            await NavigationService.NavigateToSelectionListPage(parameters, useModalNavigation);
        }

        public async Task NavigateAfterMatchedToOrders(NavigationParameters parameters = null, bool? useModalNavigation = null, bool fromRoot = false, bool animated = true)
        {
            // RenviTro's GetRootPage result is compared with the literal "HomeTabbedPage". When it
            // matches, the stack is popped to the root with no parameters, so the tabs keep their
            // state. Any other root sends the tabbed page by name, and only that branch uses
            // parameters, fromRoot and the modal and animation flags.
            if (RenviTro.NavigationServiceExtensions.GetRootPage(NavigationService).Equals("HomeTabbedPage"))
            {
                await NavigationService.GoBackToRootAsync();
            }
            else
            {
                await NavigationService.NavigateToThisPage("HomeTabbedPage", fromRoot, parameters, useModalNavigation, animated);
            }
        }

        public async Task NavigateAfterSearchResultsModalClosed(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false)
        {
            // Takes exactly the same two branches as NavigateAfterMatchedToOrders, so the two
            // methods behave identically.
            if (RenviTro.NavigationServiceExtensions.GetRootPage(NavigationService).Equals("HomeTabbedPage"))
            {
                await NavigationService.GoBackToRootAsync();
            }
            else
            {
                await NavigationService.NavigateToThisPage("HomeTabbedPage", fromRoot, parameters, useModalNavigation, animated);
            }
        }

        public async Task NavigateToSortMenuPopupPage(NavigationParameters parameters = null)
        {
            var path = $"SortMenuPopupPage";
            // The popup is opened by its bare name with no root or "../" prefix, and with
            // non-modal, animated flags.
            await NavigationService.NavigateByNameAsync(path, parameters, false, true);
        }
    }
}
