/*
 * App-wide navigation contract built on Prism's INavigationService: each method navigates
 * asynchronously to one destination and accepts optional NavigationParameters. Most take a
 * nullable useModalNavigation and an animated flag that defaults to true.
 */
using System.Threading.Tasks;
using Prism.Navigation;

namespace RenviTro
{
	public interface ICommonNavigation
	{
		INavigationService NavigationService { get; set; }

		Task NavigateMainScreen(bool forceRefresh = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

		Task NavigateToLogging(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

		Task NavigateToPasswordResetPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

		Task NavigateToMessageThreadPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool removePreviousPage = false, bool isDeepLink = false);

		Task NavigateToContactsPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

		Task NavigateToClientDetailsPopupPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

		/// <summary>
		/// Unlike the others, this takes a non-nullable modal flag that defaults to true and has no
		/// animated flag.
		/// </summary>
		Task NavigateToSelectionListPage(NavigationParameters parameters = null, bool useModalNavigation = true);

		/// <summary>
		/// The target is chosen by the PageName string rather than by the method itself; the three
		/// extra flags all default to false.
		/// </summary>
		Task NavigateToThisPage(string PageName, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false, bool isRemoveInBackStack = false, bool needRefreshPrevPage = false);

		Task NavigateToSearchResultPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false);

		Task NavigateAfterMatchedToOrders(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false);

		Task NavigateAfterSearchResultsModalClosed(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false);

		/// <summary>
		/// Takes only parameters, so modal choice and animation are left to the implementation.
		/// </summary>
		Task NavigateToSortMenuPopupPage(NavigationParameters parameters = null);
	}
}
