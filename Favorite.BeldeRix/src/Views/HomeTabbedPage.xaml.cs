/*
 * Hosts the main tabs with the Android tab bar placed at the bottom. It switches tabs whenever the
 * shared TabChanged event fires, and stops listening and clears the view model's root page on
 * back.
 */
using RenviTro;
using RenviTro.Views;
using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.Views
{

    public partial class HomeTabbedPage : global::Xamarin.Forms.TabbedPage
    {
        public enum TabbedPageIndex{
            DocumentCredential,
            PayHistoryPage,
            CalendarPage,
            AssignmentsPage,
            PreferencePage
        }

        public HomeTabbedPage()
        {
            InitializeComponent();

            this.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

            
            // The handler stays subscribed to this type-level event until OnBackButtonPressed
            // removes it.
            NavigationServiceExtensions.TabChanged+= NavigationServiceExtensions_TabChanged;
        }

        private void NavigationServiceExtensions_TabChanged(string sendername,int tabindex)
        {           

            // The switch is posted to the main thread so the event can come from any thread;
            // sendername is ignored, and tabindex must lie within Children.
            MainThread.BeginInvokeOnMainThread(() => CurrentPage = Children[tabindex]);
        }

        protected override bool OnBackButtonPressed()
        {
            NavigationServiceExtensions.TabChanged-=NavigationServiceExtensions_TabChanged;

            (this.BindingContext as HomeTabbedPageViewModel)?.EmptyRootPage();            

            return base.OnBackButtonPressed();
        }

        protected override void OnCurrentPageChanged()
        {            
            if (Device.RuntimePlatform == "Android")
            {
               // On Android, only the PreferencePage tab hides the navigation bar.
               if (CurrentPage is PreferencePage)
                    NavigationPage.SetHasNavigationBar(this, false);
                else
                    NavigationPage.SetHasNavigationBar(this, true);
            }

            base.OnCurrentPageChanged();
        }
    }
}
