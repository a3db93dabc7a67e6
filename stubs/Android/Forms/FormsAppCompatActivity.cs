// Stands in for the Android platform (Xamarin.Forms.Platform.Android.FormsAppCompatActivity),
// written from the app's calls: the activity that hosts a Xamarin.Forms Application. It makes the
// application current, starts, sleeps and resumes it with the activity's lifecycle, hands Back to
// the page, shows the pages (appearing and disappearing, modal pages over the main page, the
// selected tab of a tabbed page), and shows the pages' alerts and action sheets as Android dialogs.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;
using XFApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        XFApplication application;
        ModalNavigation modals;
        Page shownMainPage;
        readonly ConditionalWeakTable<TabbedPage, object> watchedTabs = new ConditionalWeakTable<TabbedPage, object>();
        readonly ConditionalWeakTable<NavigationPage, object> watchedStacks = new ConditionalWeakTable<NavigationPage, object>();
        bool started;
        bool sleeping;

        /// <summary>The application this activity hosts (stand-in: read by the device).</summary>
        public XFApplication FormsApplication => application;

        /// <summary>The page on screen: the top modal page, else the main page.</summary>
        public Page CurrentPage => modals?.ModalStack.LastOrDefault() ?? application?.MainPage;

        protected void LoadApplication(XFApplication application)
        {
            if (!Forms.IsInitialized)
                throw new System.InvalidOperationException("Call Forms.Init (Activity, Bundle) before LoadApplication.");
            this.application = application ?? throw new System.ArgumentNullException(nameof(application));
            XFApplication.Current = application;
            modals = new ModalNavigation(this);
            application.NavigationProxy.Inner = modals;
            foreach (var element in application.Descendants())
                Enable(element);
            application.DescendantAdded += (s, e) => Enable(e.Element);
            application.PropertyChanged += OnApplicationPropertyChanged;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => RunOnUiThread(() => ShowAlert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => RunOnUiThread(() => ShowActionSheet(args)));
            if (State == ActivityState.Started || State == ActivityState.Resumed)
                Start();
        }

        protected override void OnStart()
        {
            base.OnStart();
            Start();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application != null && sleeping)
            {
                sleeping = false;
                application.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (application != null && started && !sleeping)
            {
                sleeping = true;
                application.SendSleep();
            }
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            base.OnDestroy();
        }

        /// <summary>The page on screen handles Back first (a navigation page pops); else a modal
        /// page is popped; otherwise the activity's own Back finishes it.</summary>
        public override void OnBackPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true)
                return;
            if (modals?.ModalStack.Count > 0)
            {
                modals.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }

        void Start()
        {
            if (application == null || started)
                return;
            started = true;
            application.SendStart();
            ShowMainPage();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(XFApplication.MainPage))
                return;
            EnableTree(application.MainPage);
            if (started)
                ShowMainPage();
        }

        /// <summary>A shown page and everything in it is platform-enabled (its alerts wait until
        /// it is); a new main page or modal page raises no DescendantAdded, so it is walked here.</summary>
        void EnableTree(Page page)
        {
            if (page == null)
                return;
            Enable(page);
            foreach (var element in page.Descendants())
                Enable(element);
        }

        void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
                visual.IsPlatformEnabled = true;
            if (element is NavigationPage stack && !watchedStacks.TryGetValue(stack, out _))
            {
                watchedStacks.Add(stack, null);
                // A page pushed on a shown stack appears over the one it covers; a popped page
                // disappears and uncovers the one under it.
                stack.Pushed += (s, e) =>
                {
                    if (!started || !IsShown(stack))
                        return;
                    var pages = stack.Navigation.NavigationStack;
                    if (pages.Count > 1)
                        pages[pages.Count - 2].SendDisappearing();
                    e.Page.SendAppearing();
                };
                void Uncover(Page gone)
                {
                    if (!started || !IsShown(stack))
                        return;
                    gone?.SendDisappearing();
                    stack.CurrentPage?.SendAppearing();
                }
                stack.Popped += (s, e) => Uncover(e.Page);
                stack.PoppedToRoot += (s, e) => Uncover((e as PoppedToRootEventArgs)?.PoppedPages.LastOrDefault());
            }
            if (element is TabbedPage tabs && !watchedTabs.TryGetValue(tabs, out _))
            {
                watchedTabs.Add(tabs, null);
                var selected = tabs.CurrentPage;
                tabs.CurrentPageChanged += (s, e) =>
                {
                    var old = selected;
                    selected = tabs.CurrentPage;
                    if (!started || !IsShown(tabs))
                        return;
                    // The tab that goes appears and disappears like a page (a navigation page in
                    // it passes this on to its current page).
                    old?.SendDisappearing();
                    selected?.SendAppearing();
                };
            }
        }

        /// <summary>The page is on screen: the current page or a page it shows as its current one.</summary>
        bool IsShown(Page page)
        {
            for (var shown = CurrentPage; shown != null; shown = (shown as IPageContainer<Page>)?.CurrentPage)
                if (shown == page)
                    return true;
            return false;
        }

        void ShowMainPage()
        {
            if (shownMainPage == application.MainPage)
                return;
            shownMainPage?.SendDisappearing();
            shownMainPage = application.MainPage;
            if (modals.ModalStack.Count == 0)
                shownMainPage?.SendAppearing();
        }

        void ShowAlert(AlertArguments args)
        {
            var dialog = new AlertDialog(this) { Title = args.Title, Message = args.Message };
            if (args.Accept != null)
                dialog.SetButton(DialogButtonType.Positive, args.Accept, () => args.SetResult(true));
            if (args.Cancel != null)
                dialog.SetButton(DialogButtonType.Negative, args.Cancel, () => args.SetResult(false));
            dialog.CancelEvent += (s, e) => args.SetResult(false);
            dialog.Show();
        }

        void ShowActionSheet(ActionSheetArguments args)
        {
            var buttons = args.Buttons ?? Enumerable.Empty<string>();
            var items = (args.Destruction == null ? buttons : new[] { args.Destruction }.Concat(buttons)).ToArray();
            var dialog = new AlertDialog(this) { Title = args.Title };
            dialog.SetItems(items, index => args.SetResult(items[index]));
            if (args.Cancel != null)
                dialog.SetButton(DialogButtonType.Negative, args.Cancel, () => args.SetResult(args.Cancel));
            dialog.CancelEvent += (s, e) => args.SetResult(args.Cancel);
            dialog.Show();
        }

        /// <summary>Modal pages shown over the main page; they join the application's logical
        /// tree while shown. Page stacks belong to NavigationPage, as on Android.</summary>
        sealed class ModalNavigation : INavigation
        {
            readonly FormsAppCompatActivity activity;
            readonly List<Page> stack = new List<Page>();

            public ModalNavigation(FormsAppCompatActivity activity) { this.activity = activity; }

            public IReadOnlyList<Page> ModalStack => stack.ToList();

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                var covered = activity.CurrentPage;
                page.Parent = activity.application;
                activity.EnableTree(page);
                stack.Add(page);
                covered?.SendDisappearing();
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                if (stack.Count == 0)
                    throw new System.InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                page.SendDisappearing();
                page.Parent = null;
                activity.CurrentPage?.SendAppearing();
                return Task.FromResult(page);
            }

            static System.InvalidOperationException NotSupported(string what) => new System.InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

            public void InsertPageBefore(Page page, Page before) => throw NotSupported("InsertPageBefore");
            public Task<Page> PopAsync() => throw NotSupported("PopAsync");
            public Task<Page> PopAsync(bool animated) => throw NotSupported("PopAsync");
            public Task PopToRootAsync() => throw NotSupported("PopToRootAsync");
            public Task PopToRootAsync(bool animated) => throw NotSupported("PopToRootAsync");
            public Task PushAsync(Page page) => throw NotSupported("PushAsync");
            public Task PushAsync(Page page, bool animated) => throw NotSupported("PushAsync");
            public void RemovePage(Page page) => throw NotSupported("RemovePage");
        }
    }
}
