using RenviTro.ViewModels;
using StaffingDTO.OutputModels;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MatchingResultsPage : ContentPage
{
    private bool _searchPageRemoved;

    public MatchingResultsPage(MatchingResultsViewModel viewModel)
    {
        BindingContext = viewModel;

        InitializeComponent();

        // Tablets and desktops get fixed-width date buttons.
        if (Device.Idiom != TargetIdiom.Phone)
        {
            StartDateSelectButton.WidthRequest = 130;
            EndDateSelectButton.WidthRequest = 130;
        }

        // Stops the drawer from opening by swipe.
        RadSideDrawer.OpenGestureMode = SideDrawerOpenGestureMode.None;
    }

    protected override void OnAppearing()
    {
        // Removes the entry just below this page once, so going back skips the search page. It only
        // does so when the stack holds at least two pages.
        if (!_searchPageRemoved && Shell.Current.Navigation.NavigationStack.Count >= 2)
        {
            _searchPageRemoved = true;
            Shell.Current.Navigation.RemovePage(Shell.Current.Navigation.NavigationStack[Shell.Current.Navigation.NavigationStack.Count - 2]);
        }

        base.OnAppearing();
    }
}
