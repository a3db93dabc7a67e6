/*
 * Builds in code the list cell for a per-diem order on the matching results page: a coloured date
 * header above a grid of order details, a thin divider and a booking-status image. Every text and
 * visibility is bound by property name to the cell's binding context, so one template serves each
 * item. Colours, styles and the inverse converter all come through FindResource, which looks in
 * the page's resources before the application's.
 */
using System;
using System.Runtime.CompilerServices;
using Favorite.Platform.Controls;
using RenviTro.Models;
using RenviTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views {
	public partial class MatchingResultsPage : ContentPage {

		private ViewCell LoadPerDiemOrderTemplate() {
			var headerLayout = new StackLayout {
				Spacing = 5,
				Padding = new Thickness(15, 10, 10, 10),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = (Color)FindResource("MatchesGroupHeader")
			};

			var monthLabel = new Label { Style = (Style)FindResource("ContractDirectHireHeaderLabelStyle") };
			Grid.SetRow(monthLabel, 0);
			monthLabel.SetBinding(Label.TextProperty, "Month");
			// The header is a horizontal StackLayout, so month, day and weekday appear left to
			// right in the order they are added.
			headerLayout.Children.Add(monthLabel);

			var dayLabel = new Label { Style = (Style)FindResource("ContractDirectHireHeaderLabelStyle") };
			Grid.SetRow(dayLabel, 1);
			dayLabel.SetBinding(Label.TextProperty, "Day");
			headerLayout.Children.Add(dayLabel);

			var dayOfWeekLabel = new Label { Style = (Style)FindResource("ContractDirectHireHeaderLabelStyle") };
			Grid.SetRow(dayOfWeekLabel, 2);
			dayOfWeekLabel.SetBinding(Label.TextProperty, "DayOfWeek");
			headerLayout.Children.Add(dayOfWeekLabel);

			var containerGrid = new Grid { Style = (Style)FindResource("orderTemplateContainerGrid") };

			// The trigger watches WasBookingError through the inverse converter with Value "true",
			// so the MatchesSelected background follows the opposite of WasBookingError.
			var bookingTrigger = new DataTrigger(typeof(Grid)) {
				Binding = new Binding("WasBookingError", converter: (IValueConverter)FindResource("BooleanInverseConverter")),
				Value = "true"
			};
			bookingTrigger.Setters.Add(new Setter {
				Property = VisualElement.BackgroundColorProperty,
				Value = FindResource("MatchesSelected")
			});
			containerGrid.Triggers.Add(bookingTrigger);

			// Column 0 takes whatever width is left after the 1-unit divider column and the fixed
			// 50-unit image column, less any spacing the container style sets.
			containerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
			containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

			var detailsLayout = new StackLayout {
				Spacing = 3,
				Padding = new Thickness(0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(detailsLayout, 0);
			Grid.SetColumn(detailsLayout, 0);

			var hoursLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var hoursLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };
			hoursLabel.SetBinding(Label.TextProperty, "Hours");
			hoursLayout.Children.Add(hoursLabel);

			// End alignment pushes the distance toward the right of the hours row, opposite the
			// large hours text.
			var distanceLabel = new Label {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				TextColor = (Color)FindResource("MediumGray")
			};
			distanceLabel.SetBinding(Label.TextProperty, "Distance");
			hoursLayout.Children.Add(distanceLabel);

			detailsLayout.Children.Add(hoursLayout);

			var facilityLabel = new Label();
			facilityLabel.SetBinding(Label.TextProperty, "Facility");
			detailsLayout.Children.Add(facilityLabel);

			var positionLabel = new Label();
			positionLabel.SetBinding(Label.TextProperty, "Position");
			detailsLayout.Children.Add(positionLabel);

			var payDateLabel = new Label();
			// The d format prints the pay date as a short date in the current culture.
			payDateLabel.SetBinding(Label.TextProperty, "ExpectedPayDate", stringFormat: "Expected Pay Date: {0:d}");
			// The pay date line is shown only while ShowExpectedPayDate is true.
			payDateLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowExpectedPayDate");
			detailsLayout.Children.Add(payDateLabel);

			containerGrid.Children.Add(detailsLayout);

			var separator = new BoxView {
				WidthRequest = 1,
				Opacity = 0.5,
				BackgroundColor = (Color)FindResource("Gray")
			};
			Grid.SetRow(separator, 0);
			Grid.SetColumn(separator, 1);
			containerGrid.Children.Add(separator);

			var errorCheckImage = new Image {
				Source = "ic_checked_grey",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(errorCheckImage, 0);
			Grid.SetColumn(errorCheckImage, 2);
			// This grey image and the green one below share column 2 and bind visibility to
			// WasBookingError and its inverse, so only one of them shows at a time.
			errorCheckImage.SetBinding(VisualElement.IsVisibleProperty, "WasBookingError");
			containerGrid.Children.Add(errorCheckImage);

			var bookedCheckImage = new Image {
				Source = "ic_checked_green",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(bookedCheckImage, 0);
			Grid.SetColumn(bookedCheckImage, 2);
			bookedCheckImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("WasBookingError", converter: (IValueConverter)FindResource("BooleanInverseConverter")));
			containerGrid.Children.Add(bookedCheckImage);

			// Zero spacing keeps the header directly on top of the details grid.
			var cellLayout = new StackLayout {
				Spacing = 0,
				Orientation = StackOrientation.Vertical
			};
			cellLayout.Children.Add(headerLayout);
			cellLayout.Children.Add(containerGrid);

			return new TransparentViewCell { View = cellLayout };
		}

		/// <summary>
		/// Page-level resources take precedence over application resources with the same key. If
		/// neither has the key, the application dictionary's indexer throws, and the casts at the
		/// call sites throw if the value has another type.
		/// </summary>
		private object FindResource(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
