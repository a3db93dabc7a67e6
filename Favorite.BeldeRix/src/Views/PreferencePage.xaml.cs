/*
 * Fades the fHome element out and back in around toggling the view model's IsFrontFace flag
 * whenever the bound view model raises HomeCardFliped, listening only while the page is shown.
 */
using System;
using System.Runtime.CompilerServices;
using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencePage : ContentPage
    {
		private MainPageViewModel ViewModel { get; set; }  
		
        public PreferencePage()
        {
            InitializeComponent();
        }
		protected override bool OnBackButtonPressed()
		{
			// Returning false leaves the back press unhandled, so default back navigation
			// proceeds.
			return false;
		}

		protected override void OnAppearing()
		{
			var vm = BindingContext as MainPageViewModel;
			ViewModel = vm;
			vm.HomeCardFliped += Vm_HomeCardFliped;
		}

		private void Vm_HomeCardFliped(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				await fHome.FadeTo(0, 900);
				// The face switches while fHome is fully transparent, hiding the change.
				ViewModel.IsFrontFace = !ViewModel.IsFrontFace;
				await fHome.FadeTo(1, 1100);
			});			
		}

		protected override void OnDisappearing()
		{
			if (ViewModel == null)
				return;
			// Detaching here keeps repeated appearances from stacking duplicate handlers.
			ViewModel.HomeCardFliped -= Vm_HomeCardFliped;
		}
	}
}
