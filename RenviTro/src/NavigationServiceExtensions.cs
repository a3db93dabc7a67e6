/*
 * Extension methods on the Prism navigation service that keep their state in static fields shared
 * by every service instance: root Uri and path, a navigate-allowed flag, the last root page name,
 * the current page name and a tab-changed event. SetRootUri and SetRootPath must run before root
 * navigation, since NavigateRootAsync resolves paths against both. After StopNavigate, both
 * navigate methods return without navigating until StartNavigate is called.
 */
using Favorite.Platform;
using Favorite.Platform.Contracts;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RenviTro
{
	public static class NavigationServiceExtensions
	{
		#region Fields

		private static Uri RootUri = null;
		private static string RootPath = null;
		private static bool canNavigate = true;

		public static event TabChangedHandler TabChanged;

		private static string RootPageName { get; set; }
		private static string CurrentPageName { get; set; }

		#endregion Fields

		#region Methods

		public static void SetRootUri(this INavigationService navigationService, Uri rootUri)
		{
			RootUri = rootUri;
		}

		public static string GetRootPath(this INavigationService navigationService)
		{
			return RootPath;
		}

		public static void SetRootPath(this INavigationService navigationService, string rootPath)
		{
			RootPath = rootPath;
		}

		public static bool CanNavigate(this INavigationService navigationService)
		{
			return canNavigate;
		}

		public static void StopNavigate(this INavigationService navigationService)
		{
			canNavigate = false;
		}

		public static void StartNavigate(this INavigationService navigationService)
		{
			canNavigate = true;
		}

		public static string GetRootPage(this INavigationService navigationService)
		{
			return RootPageName;
		}

		public static void EmptyRootPage(this INavigationService navigationService)
		{
			RootPageName = null;
		}

		public static Task ChangeTab(this INavigationService navigationService, string sendername, int tabindex)
		{
			// Raises TabChanged synchronously; the returned one-millisecond delay only gives
			// callers a task to await.
			TabChanged(sendername, tabindex);

			return Task.Delay(1);
		}

		public static Task RemoveView(this INavigationService navigationService, string name)
		{
			// Gets the current page through IPageAware, then removes the first stack page whose
			// type exactly equals the type registered under name; with no match nothing changes.
			Page nav = ((IPageAware)navigationService).Page;
			Type pageType = PageNavigationRegistry.GetPageType(name);
			var page = nav.Navigation.NavigationStack.Where(p => p.GetType() == pageType).FirstOrDefault();
			if (page != null)
			{
				nav.Navigation.RemovePage(page);
			}
			return Task.Delay(1);
		}

		public static async Task<bool> GoRootPageAsync(this INavigationService navigationService, string rootPageName)
		{
			bool isSuccess = false;
			try
			{
				if (string.IsNullOrWhiteSpace(rootPageName))
				{
					return false;
				}
				Page nav = ((IPageAware)navigationService).Page;
				// Only a root page whose type name equals rootPageName is popped to; any other
				// name leaves the stack alone and returns false.
				Page RootPage = ((NavigationPage)nav.Parent).RootPage;
				if (RootPage.GetType().Name == rootPageName)
				{
					await nav.Navigation.PopToRootAsync(true);

					// Set before the binding-context cast, so an exception from that cast or the
					// spinner call is swallowed and the method still returns true; earlier
					// failures return false.
					isSuccess = true;
					var refreshContext = (IRefresh)RootPage.BindingContext;
					if (refreshContext!=null)
						refreshContext.ShowRefreshSpinnerIfBusy();
				}
			}
			catch
			{ }
			return isSuccess;
		}

		public static Task Navigate(this INavigationService navigationService, string pageName, bool fromRoot, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
		{
			if (!fromRoot)
				return navigationService.NavigateByNameAsync(pageName, parameters, useModalNavigation, animated);
			else
				return navigationService.NavigateRootAsync(RootPath + pageName, parameters, useModalNavigation, animated);
		}

		public static Task NavigateRootAsync(this INavigationService navigationService, string path, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
		{
			// If navigation cannot be performed we just return.
			if (!navigationService.CanNavigate())
			{
				return Task.Delay(1);
			}
			// The path is resolved relative to RootUri by standard Uri rules.
			var uri = new Uri(RootUri, path);
			// Strips every occurrence of RootPath from the absolute path and keeps the first
			// non-blank segment: "/Shell/Home/Details" with RootPath "/Shell" becomes
			// "/Home/Details", giving "Home". String.Replace rejects a null or empty RootPath.
			RootPageName = uri.AbsolutePath.Replace(RootPath, "").Split('/').FirstOrDefault(rpn => !string.IsNullOrWhiteSpace(rpn));
			return navigationService.NavigateAsync(uri, parameters, useModalNavigation, animated);
		}

		public static Task NavigateByNameAsync(this INavigationService navigationService, string path, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
		{
			// If navigation cannot be performed we just return.
			if (!navigationService.CanNavigate())
			{
				return Task.Delay(1);
			}

			// Keeps the text after the last "/", or the whole path when there is none, since
			// LastIndexOf returns -1: "Main/Details" gives "Details".
			CurrentPageName = path.Substring(path.LastIndexOf("/") + 1);
			return navigationService.NavigateAsync(path, parameters, useModalNavigation, animated);
		}
		#endregion Methods
	}
}
