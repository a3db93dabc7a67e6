using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentsPage : ContentPage
    {
        private bool _tabIsLoaded = false;

        public bool PageIsTab
        {
            get => (bool)GetValue(PageIsTabProperty);
            set => SetValue(PageIsTabProperty, value);
        }

        public AssignmentsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (PageIsTab && !_tabIsLoaded)
            {
                // Set first so the view model is notified only once, even if the binding context
                // isn't a BaseViewModel yet and nothing gets called.
                _tabIsLoaded = true;
                (this.BindingContext as ViewModels.BaseViewModel)?.OnTabActivated(null);
            }
        }
    }
}
