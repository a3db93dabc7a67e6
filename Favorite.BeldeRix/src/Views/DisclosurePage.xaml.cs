/*
 * Shows the disclosure HTML in a scroll view and enables Next only once the end of the text can be
 * seen. When the view model's DisclosureText changes, a new HTML label replaces the scroll view's
 * content on the main thread. Next is then rechecked when the label resizes and as the user
 * scrolls.
 */
using Favorite.BeldeRix.ViewModels;
using Prism.Mvvm;
using Rg.Plugins.Popup.Extensions;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
	public partial class DisclosurePage : ContentPage
	{
		public DisclosurePageViewModel Vm => (DisclosurePageViewModel)BindingContext;


		public DisclosurePage()
		{
			InitializeComponent();

			// Vm casts BindingContext, so InitializeComponent must have set a
			// DisclosurePageViewModel before this subscription.
			Vm.PropertyChanged += DisclosurePage_PropertyChanged;
		}

		private void DisclosurePage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(Vm.DisclosureText))
			{
				Dispatcher.BeginInvokeOnMainThread(() => 
				{
					var scrollView = mainGrid.Children[0] as ScrollView;
					var disclosurelbl1 = new Label
					{
						TextType = TextType.Html,
						Text = Vm.DisclosureText
					};
					disclosurelbl1.SizeChanged += disclosurelbl1_SizeChanged;
					scrollView.Content = disclosurelbl1;
				});
				
			}
		}

		void OnScrolled(object sender, ScrolledEventArgs e)
		{
			var view = sender as ScrollView;

			var viewContentHeight = view.ContentSize.Height;
			var scrollViewHeight = view.Height;

			var contentEndYPos = viewContentHeight - scrollViewHeight;

			// Enables Next within 20 units of the bottom, e.g. content 1000 and view 600 give 400,
			// so ScrollY 380 enables it.
			Next.IsEnabled = ( contentEndYPos - 20 <= e.ScrollY); 
		}

		private void disclosurelbl1_SizeChanged(object sender, EventArgs e)
		{
			var label = (Label)sender;
			// Text that fits without scrolling enables Next at once.
			Next.IsEnabled = !(label.Height > scrollview1.Height);
		}
	}
}
