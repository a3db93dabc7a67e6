using System.Collections.Generic;
using Favorite.Platform.Controls;
using RenviTro.Controls;
using Plugin.Iconize;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileCreationTemplates : ResourceDictionary
	{
		public ProfileCreationTemplates()
		{
			this.InitializeComponent();
		}

		internal DataTemplate CreateWorkTypeTemplate()
		{
			// Passes the factory method rather than a built view, so each item the template is
			// applied to gets its own view tree.
			return new DataTemplate(this.LoadWorkTypeView);
		}

		private object LoadWorkTypeView()
		{
			var scrollView = new ExtendedScrollView();
			var grid = new Grid();

			scrollView.Style = (Style)this.FindResource("profileItemScrollView");
			grid.Style = (Style)this.FindResource("profileItemGridStyle");

			var icon = new IconLabel
			{
				Text = "md-account-circle",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Style = (Style)this.FindResource("profileWizardIconStyle")
			};
			// Rows 0 to 3 fix the order icon, title, subtitle, list.
			Grid.SetRow(icon, 0);
			grid.Children.Add(icon);

			var title = new Label
			{
				Text = "What type of work are you interested in?",
				Style = (Style)this.FindResource("profileItemTitle")
			};
			Grid.SetRow(title, 1);
			grid.Children.Add(title);

			var subTitle = new Label
			{
				Text = "Select which type of work you are interested in...",
				Style = (Style)this.FindResource("profileItemSubTitle")
			};
			Grid.SetRow(subTitle, 2);
			grid.Children.Add(subTitle);

			var repeater = new RepeaterView
			{
				Margin = new Thickness(15d, 0d)
			};
			Grid.SetRow(repeater, 3);
			// Bindings resolve against the inherited BindingContext, which must expose ListItems
			// and ItemTappedCommand.
			repeater.SetBinding(RepeaterView.ItemsSourceProperty, "ListItems");
			repeater.ItemTemplate = (DataTemplate)this.FindResource("checkboxListItemTemplate");
			repeater.SetBinding(RepeaterView.SelectedItemCommandProperty, "ItemTappedCommand");
			grid.Children.Add(repeater);

			scrollView.Content = grid;
			return scrollView;
		}

		/// <summary>
		/// Looks in this dictionary first, then in the application's resources, so a style defined
		/// here takes precedence over an app-wide one with the same key. A missing key throws
		/// KeyNotFoundException rather than returning null, so a wrong key fails when the template
		/// builds, not later as a null cast.
		/// </summary>
		private object FindResource(string key)
		{
			object value;
			if (this.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException("StaticResource not found for key " + key);
		}
	}
}
