// Stands in for Prism's page navigation on Xamarin.Forms (Prism.Navigation), with popup pages from the
// Rg.Plugins.Popup stand-in, written from the app's calls. Runs on the caller's thread, through
// Xamarin.Forms' own NavigationPage, modal stack and Application.MainPage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Mvvm;
using Prism.Unity;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public static class PopupNavigationExtensions
    {
        /// <summary>Closes every open popup, each getting OnNavigatedFrom (mode Back) and Destroy.</summary>
        public static async Task ClearPopupStackAsync(this INavigationService navigationService)
        {
            var parameters = new NavigationParameters { Mode = NavigationMode.Back };
            var stack = PopupNavigation.Instance.PopupStack;
            while (stack.Count > 0)
            {
                var popup = stack[stack.Count - 1];
                PageNavigationService.ExpectRemoval(popup);
                await PopupNavigation.Instance.RemovePageAsync(popup);
                PageNavigationService.NavigatedFrom(popup, parameters);
                PageNavigationService.Destroy(popup);
            }
        }
    }

    /// <summary>
    /// Navigates from its page (a view model's own page), or, when it has none (the application's
    /// service), from the page currently shown.
    /// </summary>
    internal sealed class PageNavigationService : INavigationService, IPageAware
    {
        // Pages that this service itself is taking off a stack: their Xamarin.Forms events are not
        // treated as the user going back.
        private static readonly HashSet<Page> ExpectedRemovals = new HashSet<Page>();

        static PageNavigationService()
        {
            PopupNavigation.Instance.Popped += OnPopupPopped;
        }

        private Page _page;

        public Page Page
        {
            get => _page ?? GetCurrentPage();
            set => _page = value;
        }

        #region INavigationService

        public Task NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public Task NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var path = name.Trim();
            var absolute = path.StartsWith("/", StringComparison.Ordinal);
            if (!absolute && Uri.TryCreate(path, UriKind.Absolute, out var uri) && uri.Scheme != Uri.UriSchemeFile)
                return NavigateAsync(uri, parameters, useModalNavigation, animated);
            return RunSafely(() => NavigateInternal(path, absolute, parameters, useModalNavigation, animated));
        }

        public Task NavigateAsync(Uri uri) => NavigateAsync(uri, null, null, true);

        public Task NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri, parameters, null, true);

        public Task NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (!uri.IsAbsoluteUri)
                return NavigateAsync(uri.OriginalString, parameters, useModalNavigation, animated);
            // The query is split per segment: "A?x=1/B" is A with x=1, then B.
            var path = uri.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped);
            return RunSafely(() => NavigateInternal(path, true, parameters, useModalNavigation, animated));
        }

        public Task GoBackAsync() => GoBackAsync(null);

        public Task GoBackAsync(INavigationParameters parameters) => RunSafely(() => GoBackInternal(parameters, true));

        public Task GoBackToRootAsync() => GoBackToRootAsync(null);

        public Task GoBackToRootAsync(INavigationParameters parameters) => RunSafely(() => GoBackToRootInternal(parameters));

        #endregion

        /// <summary>As in Prism, a failed navigation does not throw to the caller; the failure is written to stderr.</summary>
        private static async Task RunSafely(Func<Task> navigation)
        {
            try
            {
                await navigation();
            }
            catch (Exception ex)
            {
                // Unlike Prism, this stub only writes the caught exception to stderr. In Prism,
                // NavigateAsync, GoBackAsync and GoBackToRootAsync return an INavigationResult
                // that carries Success and the caught Exception. Here they return a plain Task, so
                // a caller cannot tell that navigation failed.
                Console.Error.WriteLine("Navigation failed: " + ex);
            }
        }

        private static NavigationParameters Prepare(INavigationParameters parameters, NavigationMode mode)
        {
            NavigationParameters result;
            if (parameters is NavigationParameters own)
            {
                result = own;
            }
            else
            {
                result = new NavigationParameters();
                if (parameters != null)
                {
                    foreach (var entry in parameters)
                        result.Add(entry.Key, entry.Value);
                }
            }
            result.Mode = mode;
            return result;
        }

        #region Forward navigation

        private sealed class Segment
        {
            public string Name;
            public string Query;
        }

        /// <summary>
        /// Unlike Prism, this stub places the new pages without asking first. Prism asks
        /// IConfirmNavigation and IConfirmNavigationAsync on the page being left and on its view
        /// model, and cancels the navigation when CanNavigate answers false.
        /// </summary>
        private async Task NavigateInternal(string path, bool absolute, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var shared = Prepare(parameters, NavigationMode.New);

            var removeCount = 0;
            var segments = new List<Segment>();
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                if (part == "..")
                {
                    if (segments.Count == 0)
                        removeCount++;
                    continue;
                }
                var queryIndex = part.IndexOf('?');
                segments.Add(queryIndex < 0
                    ? new Segment { Name = part }
                    : new Segment { Name = part.Substring(0, queryIndex), Query = part.Substring(queryIndex + 1) });
            }
            if (segments.Count == 0)
                throw new ArgumentException("Nothing to navigate to in '" + path + "'");

            var application = Application.Current ?? throw new InvalidOperationException("No Xamarin.Forms application is running.");
            var created = new List<(Page Page, NavigationParameters Parameters)>();
            var removed = new List<Page>();
            Page leftPage;

            if (absolute || application.MainPage == null)
            {
                // The whole stack is replaced: open modal pages go, the first page becomes MainPage.
                leftPage = application.MainPage == null ? null : GetCurrentPage(includePopups: false);
                var navigation = application.MainPage?.Navigation;
                while (navigation != null && navigation.ModalStack.Count > 0)
                {
                    var modal = navigation.ModalStack[navigation.ModalStack.Count - 1];
                    ExpectRemoval(modal);
                    await navigation.PopModalAsync(false);
                    removed.Add(modal);
                }
                if (application.MainPage != null)
                    removed.Add(application.MainPage);

                await PlaceSegments(null, segments, shared, useModalNavigation, animated, created);
            }
            else
            {
                var current = Page;
                leftPage = current;

                // "../" takes away the page navigated from (and one more below it per extra "../"),
                // once the new pages are on the stack.
                var host = HostNavigationPage(current);
                if (removeCount > 0 && host != null)
                {
                    var stack = host.Navigation.NavigationStack.ToList();
                    var index = stack.IndexOf(StackEntry(current, host));
                    for (var i = index; i >= 0 && i > index - removeCount; i--)
                        removed.Add(stack[i]);
                }

                await PlaceSegments(current, segments, shared, useModalNavigation, animated, created);

                foreach (var page in removed)
                {
                    ExpectRemoval(page);
                    host.Navigation.RemovePage(page);
                    WasExpected(page);
                }
            }

            if (leftPage != null)
                NavigatedFrom(leftPage, shared);
            foreach (var entry in created)
            {
                entry.Parameters.CatchUp();
                NavigatedTo(entry.Page, entry.Parameters, intoNavigationPage: false);
            }
            foreach (var page in removed)
                Destroy(page);
        }

        /// <summary>
        /// Creates each segment's page and shows it after <paramref name="current"/> (null: as MainPage).
        /// A NavigationPage segment takes the next segment as its root page.
        /// </summary>
        private static async Task PlaceSegments(Page current, List<Segment> segments, NavigationParameters shared,
            bool? useModalNavigation, bool animated, List<(Page, NavigationParameters)> created)
        {
            for (var i = 0; i < segments.Count; i++)
            {
                var parameters = SegmentParameters(segments[i], shared);
                var pageType = GetPageType(segments[i].Name);
                Page next;

                if (typeof(NavigationPage).IsAssignableFrom(pageType) && i + 1 < segments.Count
                    && !typeof(PopupPage).IsAssignableFrom(GetPageType(segments[i + 1].Name)))
                {
                    var rootParameters = SegmentParameters(segments[i + 1], shared);
                    var root = CreatePage(segments[i + 1].Name, rootParameters, null);
                    var navigationPage = (NavigationPage)CreatePage(segments[i].Name, parameters, root);
                    if (navigationPage.RootPage != root)
                        await navigationPage.PushAsync(root, false);
                    created.Add((navigationPage, parameters));
                    created.Add((root, rootParameters));
                    await Place(current, navigationPage, useModalNavigation, animated);
                    current = root;
                    i++;
                    continue;
                }

                next = CreatePage(segments[i].Name, parameters, null);
                created.Add((next, parameters));
                await Place(current, next, useModalNavigation, animated);
                current = next;
            }
        }

        /// <summary>
        /// Shows <paramref name="next"/> after <paramref name="current"/>: a popup on the popup stack;
        /// else pushed on the NavigationPage holding <paramref name="current"/>, or modally when asked,
        /// when there is none, or when <paramref name="next"/> is itself a NavigationPage.
        /// </summary>
        private static async Task Place(Page current, Page next, bool? useModalNavigation, bool animated)
        {
            var application = Application.Current;
            if (current == null)
            {
                application.MainPage = next;
                return;
            }
            if (next is PopupPage popup)
            {
                await PopupNavigation.Instance.PushAsync(popup, animated);
                return;
            }

            var host = HostNavigationPage(current);
            var modal = useModalNavigation ?? host == null;
            if (!modal && host != null && !(next is NavigationPage))
                await host.PushAsync(next, animated);
            else
                await application.MainPage.Navigation.PushModalAsync(next, animated);
        }

        private static NavigationParameters SegmentParameters(Segment segment, NavigationParameters shared)
        {
            if (segment.Query == null)
                return shared;
            var parameters = new NavigationParameters(segment.Query) { Mode = shared.Mode, FollowedSource = shared };
            parameters.CatchUp();
            return parameters;
        }

        private static Type GetPageType(string name)
        {
            return PageNavigationRegistry.GetPageType(name)
                ?? throw new KeyNotFoundException($"No page is registered for navigation with the name '{name}'.");
        }

        /// <summary>
        /// Builds the page through the container (a NavigationPage gets <paramref name="root"/> for its
        /// Page constructor argument), gives it and its tabs their view models, and initializes them.
        /// </summary>
        private static Page CreatePage(string name, NavigationParameters parameters, Page root)
        {
            var pageType = GetPageType(name);
            var container = UnityContainerExtension.Current ?? throw new InvalidOperationException("No PrismApplication has been created.");
            var page = root == null
                ? (Page)container.Resolve(pageType)
                : (Page)container.Resolve(pageType, (typeof(Page), root));

            Autowire(page);
            if (page is TabbedPage tabbedPage)
                SetUpTabbedPage(tabbedPage, parameters);
            if (page is NavigationPage navigationPage)
                WatchNavigationPage(navigationPage);

            var initialized = new HashSet<object>();
            Invoke<IInitialize>(page, initialized, x => x.Initialize(parameters));
            if (page is TabbedPage tabs)
            {
                foreach (var child in tabs.Children)
                    Invoke<IInitialize>(child, initialized, x => x.Initialize(parameters));
            }
            return page;
        }

        /// <summary>A page whose AutowireViewModel was left unset gets its view model now.</summary>
        private static void Autowire(Page page)
        {
            if (!page.IsSet(ViewModelLocator.AutowireViewModelProperty))
                ViewModelLocator.SetAutowireViewModel(page, true);
        }

        private static void SetUpTabbedPage(TabbedPage tabbedPage, NavigationParameters parameters)
        {
            foreach (var child in tabbedPage.Children)
                Autowire(child);

            // selectedTab names the child page (or the root of a child NavigationPage) to show.
            if (parameters.ContainsKey("selectedTab"))
            {
                var selected = parameters.GetValue<string>("selectedTab");
                var selectedType = PageNavigationRegistry.GetPageType(selected);
                foreach (var child in tabbedPage.Children)
                {
                    var page = child is NavigationPage childNavigation ? childNavigation.RootPage : child;
                    if (page != null && (page.GetType() == selectedType || page.GetType().Name == selected))
                    {
                        tabbedPage.CurrentPage = child;
                        break;
                    }
                }
            }

            UpdateActiveTab(tabbedPage);
            tabbedPage.CurrentPageChanged += (sender, e) => UpdateActiveTab(tabbedPage);
        }

        /// <summary>IActiveAware tabs (page or view model): IsActive only for the current tab.</summary>
        private static void UpdateActiveTab(TabbedPage tabbedPage)
        {
            foreach (var child in tabbedPage.Children)
            {
                var isActive = child == tabbedPage.CurrentPage;
                var page = child is NavigationPage childNavigation ? childNavigation.CurrentPage ?? child : child;
                if (page is IActiveAware activePage)
                    activePage.IsActive = isActive;
                // A tab without its own view model only inherits the tabbed page's.
                if (page.BindingContext is IActiveAware activeViewModel && page.BindingContext != tabbedPage.BindingContext)
                    activeViewModel.IsActive = isActive;
            }
        }

        #endregion

        #region Going back

        /// <summary>
        /// Going back also skips the IConfirmNavigation check that Prism makes before popping. When
        /// there is nothing to pop, this method returns quietly, where Prism reports an
        /// unsuccessful result.
        /// </summary>
        private async Task GoBackInternal(INavigationParameters navigationParameters, bool animated)
        {
            var parameters = Prepare(navigationParameters, NavigationMode.Back);
            var page = Page;
            if (page == null)
                return;

            var top = TopLevel(page);
            if (top is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
            {
                ExpectRemoval(popup);
                await PopupNavigation.Instance.RemovePageAsync(popup, animated);
                AfterGoingBack(popup, GetCurrentPage(includePopups: true, leaf: false), parameters);
                return;
            }

            var host = HostNavigationPage(page);
            if (host != null && host.Navigation.NavigationStack.Count > 1)
            {
                var popped = host.CurrentPage;
                ExpectRemoval(popped);
                await host.PopAsync(animated);
                AfterGoingBack(popped, host.CurrentPage, parameters);
                return;
            }

            var navigation = Application.Current?.MainPage?.Navigation;
            if (navigation != null && navigation.ModalStack.Contains(top))
            {
                if (navigation.ModalStack[navigation.ModalStack.Count - 1] != top)
                    return;
                ExpectRemoval(top);
                await navigation.PopModalAsync(animated);
                AfterGoingBack(top, GetCurrentPage(includePopups: false, leaf: false), parameters);
            }
        }

        private async Task GoBackToRootInternal(INavigationParameters navigationParameters)
        {
            var parameters = Prepare(navigationParameters, NavigationMode.Back);
            var host = HostNavigationPage(Page);
            if (host == null)
                return;

            var stack = host.Navigation.NavigationStack.ToList();
            var popped = stack.Skip(1).Reverse().ToList();
            foreach (var page in popped)
                ExpectRemoval(page);
            if (popped.Count > 0)
                await host.PopToRootAsync();
            foreach (var page in popped)
                ExpectedRemovals.Remove(page);

            foreach (var page in popped)
                NavigatedFrom(page, parameters);
            NavigatedTo(host.RootPage, parameters, intoNavigationPage: true);
            foreach (var page in popped)
                Destroy(page);
        }

        /// <summary>The page left gets OnNavigatedFrom, the page now shown OnNavigatedTo, then the page left is destroyed.</summary>
        private static void AfterGoingBack(Page left, Page shown, NavigationParameters parameters)
        {
            NavigatedFrom(left, parameters);
            if (shown != null)
                NavigatedTo(shown, parameters, intoNavigationPage: true);
            Destroy(left);
        }

        internal static void ExpectRemoval(Page page)
        {
            lock (ExpectedRemovals)
                ExpectedRemovals.Add(page);
        }

        private static bool WasExpected(Page page)
        {
            lock (ExpectedRemovals)
                return ExpectedRemovals.Remove(page);
        }

        // Pages taken away by Xamarin.Forms itself (back button, navigation bar, popup background)
        // get the same calls as going back through the service.

        private static void OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            if (!WasExpected(e.Page))
                AfterGoingBack(e.Page, GetCurrentPage(includePopups: true, leaf: false), new NavigationParameters { Mode = NavigationMode.Back });
        }

        internal static void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (!WasExpected(e.Modal))
                AfterGoingBack(e.Modal, GetCurrentPage(includePopups: false, leaf: false), new NavigationParameters { Mode = NavigationMode.Back });
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<NavigationPage, object> WatchedNavigationPages =
            new System.Runtime.CompilerServices.ConditionalWeakTable<NavigationPage, object>();

        private static void WatchNavigationPage(NavigationPage navigationPage)
        {
            if (WatchedNavigationPages.TryGetValue(navigationPage, out _))
                return;
            WatchedNavigationPages.Add(navigationPage, null);

            navigationPage.Popped += (sender, e) =>
            {
                if (!WasExpected(e.Page))
                    AfterGoingBack(e.Page, navigationPage.CurrentPage, new NavigationParameters { Mode = NavigationMode.Back });
            };
            navigationPage.PoppedToRoot += (sender, e) =>
            {
                if (!(e is PoppedToRootEventArgs popped))
                    return;
                foreach (var page in popped.PoppedPages)
                {
                    if (!WasExpected(page))
                        Destroy(page);
                }
            };
        }

        #endregion

        #region Pages and callbacks

        /// <summary>
        /// The page shown: the top popup (when included), else the top modal page, else MainPage; with
        /// <paramref name="leaf"/>, followed down to the current page of NavigationPages and TabbedPages.
        /// </summary>
        internal static Page GetCurrentPage(bool includePopups = true, bool leaf = true)
        {
            var application = Application.Current;
            if (application?.MainPage == null)
                return null;

            Page page;
            var popups = PopupNavigation.Instance.PopupStack;
            var modals = application.MainPage.Navigation.ModalStack;
            if (includePopups && popups.Count > 0)
                page = popups[popups.Count - 1];
            else if (modals.Count > 0)
                page = modals[modals.Count - 1];
            else
                page = application.MainPage;

            while (leaf)
            {
                if (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
                    page = navigationPage.CurrentPage;
                else if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage != null)
                    page = tabbedPage.CurrentPage;
                else
                    break;
            }
            return page;
        }

        /// <summary>The NavigationPage that holds <paramref name="page"/> (through tabbed pages), or null.</summary>
        private static NavigationPage HostNavigationPage(Page page)
        {
            Element element = page;
            while (element?.Parent is Page parent)
            {
                if (parent is NavigationPage navigationPage)
                    return navigationPage;
                element = parent;
            }
            return null;
        }

        /// <summary>The entry of <paramref name="host"/>'s stack that is or holds <paramref name="page"/>.</summary>
        private static Page StackEntry(Page page, NavigationPage host)
        {
            while (page.Parent is Page parent && parent != host)
                page = parent;
            return page;
        }

        /// <summary>MainPage, a modal page or a popup: the page at the top of <paramref name="page"/>'s parents.</summary>
        private static Page TopLevel(Page page)
        {
            while (page.Parent is Page parent)
                page = parent;
            return page;
        }

        /// <summary>Calls <paramref name="action"/> on the page and on its view model, once per object.</summary>
        private static void Invoke<T>(Page page, HashSet<object> done, Action<T> action) where T : class
        {
            if (page is T pageTarget && done.Add(page))
                action(pageTarget);
            if (page.BindingContext is T viewModelTarget && done.Add(page.BindingContext))
                action(viewModelTarget);
        }

        internal static void NavigatedFrom(Page page, NavigationParameters parameters)
        {
            var done = new HashSet<object>();
            foreach (var target in PathToCurrent(page, intoNavigationPage: true))
                Invoke<INavigatedAware>(target, done, x => x.OnNavigatedFrom(parameters));
        }

        private static void NavigatedTo(Page page, NavigationParameters parameters, bool intoNavigationPage)
        {
            var done = new HashSet<object>();
            foreach (var target in PathToCurrent(page, intoNavigationPage))
                Invoke<INavigatedAware>(target, done, x => x.OnNavigatedTo(parameters));
        }

        /// <summary>The page, then the current page of a TabbedPage (and of a NavigationPage when asked), downwards.</summary>
        private static IEnumerable<Page> PathToCurrent(Page page, bool intoNavigationPage)
        {
            while (page != null)
            {
                yield return page;
                if (page is TabbedPage tabbedPage)
                    page = tabbedPage.CurrentPage;
                else if (intoNavigationPage && page is NavigationPage navigationPage)
                    page = navigationPage.CurrentPage;
                else
                    page = null;
            }
        }

        /// <summary>Destroys the page's inner pages, then its view model and itself, and lets go of the view model.</summary>
        internal static void Destroy(Page page)
        {
            Destroy(page, new HashSet<object>());
        }

        private static void Destroy(Page page, HashSet<object> done)
        {
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                    Destroy(child, done);
            }
            else if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children.ToList())
                    Destroy(child, done);
            }

            Invoke<IDestructible>(page, done, x => x.Destroy());
            page.Behaviors?.Clear();
            page.BindingContext = null;
        }

        #endregion
    }
}
