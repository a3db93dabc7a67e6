/*
 * A page that, when shown as a tab, tells its view model once that the tab was activated, and
 * hands out its list item templates by calling CreateContent on each.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentsPage : ContentPage
    {
        /// <summary>
        /// Set on the first qualifying appearance so the activation call runs at most once per page
        /// instance, although OnAppearing fires on every showing.
        /// </summary>
        private bool _tabIsLoaded = false;

        public bool PageIsTab
        {
            get => (bool)GetValue(PageIsTabProperty);
            set => SetValue(PageIsTabProperty, value);
        }

        // The code-built InitializeComponent (.2) asks for its list templates under these names;
        // the templates themselves are built in .3, .4, .5, .7 and .8.
        private object LoadSavedSearchTemplate() => CreateSavedSearchItemTemplate().CreateContent();
        private object LoadSubmittalGroupHeaderTemplate() => CreateGroupHeaderTemplate().CreateContent();
        private object LoadPerDiemTemplate() => CreateAssignmentTemplate().CreateContent();
        /// <summary>
        /// Returns the created cell itself rather than calling CreateContent.
        /// </summary>
        private object LoadContractTemplate() => CreateAssignmentCell();
        private object LoadDirectHireTemplate() => new AssignmentItemTemplate().LoadDataTemplate();

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag is set even when BindingContext is not a BaseViewModel, so later
            // appearances will not retry the call.
            if (PageIsTab && !_tabIsLoaded)
            {
                _tabIsLoaded = true;
                (this.BindingContext as ViewModels.BaseViewModel)?.OnTabActivated(null);
            }
        }
    }
}
