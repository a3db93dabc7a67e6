/*
 * Builds, in code, the list cell for a direct-hire order on the matching results page: a dated
 * header strip above a grid that holds the worksite details, a thin separator and a check image.
 * Every label and image binds by property name to the cell's binding context. The item object must
 * therefore expose DayOfWeek, Month, Day, WorksiteCityState, PositionType, ClassName, AreaName and
 * WasBookingError. Styles, colors and the converter are looked up with FindResource, so those keys
 * must resolve when the template is built.
 */
using System;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
	public partial class MatchingResultsPage : ContentPage
	{
		/// <summary>
		/// Builds a new view tree and cell on every call; the object return type matches the
		/// Func&lt;object&gt; that a Xamarin.Forms DataTemplate constructor accepts.
		/// </summary>
		private object LoadDirectHireOrderTemplate ()
		{
			// One style instance is shared by the three header labels, which sit side by side in
			// the horizontal stack in day-of-week, month, day order.
			var headerStyle = (Style)FindResource ("ContractDirectHireHeaderLabelStyle");

			var header = new StackLayout {
				Spacing = 5,
				Padding = new Thickness (15, 10, 10, 10),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = (Color)FindResource ("MatchesGroupHeader")
			};

			var dayOfWeekLabel = new Label { Style = headerStyle };
			dayOfWeekLabel.SetBinding (Label.TextProperty, new Binding ("DayOfWeek"));
			header.Children.Add (dayOfWeekLabel);

			var monthLabel = new Label { Style = headerStyle };
			monthLabel.SetBinding (Label.TextProperty, new Binding ("Month"));
			header.Children.Add (monthLabel);

			var dayLabel = new Label { Style = headerStyle };
			dayLabel.SetBinding (Label.TextProperty, new Binding ("Day"));
			header.Children.Add (dayLabel);

			var grid = new Grid {
				Style = (Style)FindResource ("orderTemplateContainerGrid")
			};

			// The trigger reads WasBookingError through the BooleanInverseConverter resource and
			// applies the MatchesSelected background while that converted value equals the
			// trigger's Value; otherwise the grid keeps the background from its style.
			var selectedTrigger = new DataTrigger (typeof (Grid)) {
				Binding = new Binding ("WasBookingError", converter: (IValueConverter)FindResource ("BooleanInverseConverter")),
				Value = "true"
			};
			selectedTrigger.Setters.Add (new Setter {
				Property = VisualElement.BackgroundColorProperty,
				Value = FindResource ("MatchesSelected")
			});
			grid.Triggers.Add (selectedTrigger);

			// One star row and three columns: details take the remaining width, column 1 is one
			// unit wide to fit the separator, and column 2 is a fixed 50 units for the check
			// image, so a 360-unit grid leaves 309 units for details before any column spacing.
			grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (50) });

			var details = new StackLayout {
				Spacing = 3,
				Padding = new Thickness (0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow (details, 0);
			Grid.SetColumn (details, 0);

			var cityStateLabel = new Label {
				Style = (Style)FindResource ("orderTemplateLabelMediumDarkText"),
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center
			};
			cityStateLabel.SetBinding (Label.TextProperty, new Binding ("WorksiteCityState"));
			details.Children.Add (cityStateLabel);

			var positionTypeLabel = new Label {
				Style = (Style)FindResource ("orderTemplateLabelMediumDarkText"),
				VerticalOptions = LayoutOptions.Center
			};
			positionTypeLabel.SetBinding (Label.TextProperty, new Binding ("PositionType"));
			details.Children.Add (positionTypeLabel);

			var classNameLabel = new Label {
				Style = (Style)FindResource ("orderTemplateLabelSmallGrayText"),
				VerticalOptions = LayoutOptions.Center
			};
			classNameLabel.SetBinding (Label.TextProperty, new Binding ("ClassName"));
			details.Children.Add (classNameLabel);

			var areaNameLabel = new Label {
				Style = (Style)FindResource ("orderTemplateLabelSmallGrayText"),
				VerticalOptions = LayoutOptions.Center
			};
			areaNameLabel.SetBinding (Label.TextProperty, new Binding ("AreaName"));
			details.Children.Add (areaNameLabel);

			grid.Children.Add (details);

			var separator = new BoxView {
				WidthRequest = 1,
				Opacity = 0.5,
				BackgroundColor = (Color)FindResource ("Gray")
			};
			Grid.SetRow (separator, 0);
			Grid.SetColumn (separator, 1);
			grid.Children.Add (separator);

			// The grey and green images are layered in the same cell of column 2; the grey one is
			// shown when WasBookingError is true.
			var greyCheck = new Image {
				Source = ImageSource.FromFile ("ic_checked_grey"),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow (greyCheck, 0);
			Grid.SetColumn (greyCheck, 2);
			greyCheck.SetBinding (VisualElement.IsVisibleProperty, new Binding ("WasBookingError"));
			grid.Children.Add (greyCheck);

			var greenCheck = new Image {
				Source = ImageSource.FromFile ("ic_checked_green"),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow (greenCheck, 0);
			Grid.SetColumn (greenCheck, 2);
			// The green image uses the same converter as the trigger, so its visibility follows
			// the converted value, not the raw flag.
			greenCheck.SetBinding (VisualElement.IsVisibleProperty, new Binding ("WasBookingError", converter: (IValueConverter)FindResource ("BooleanInverseConverter")));
			grid.Children.Add (greenCheck);

			// Zero spacing keeps the header flush against the grid, and adding the header first
			// places it above.
			var content = new StackLayout {
				Spacing = 0,
				Orientation = StackOrientation.Vertical
			};
			content.Children.Add (header);
			content.Children.Add (grid);

			var cell = new TransparentViewCell ();
			cell.View = content;
			return cell;
		}
	}
}
