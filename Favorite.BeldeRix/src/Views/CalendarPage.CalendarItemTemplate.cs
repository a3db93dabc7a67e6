/*
 * Builds the item template for the calendar list. Each item is a ViewCell holding a two-column
 * grid, with a day header on the left and entry details on the right. Every label and marker is
 * bound by property name to CalendarPageItemViewModel, and boolean properties decide what is
 * visible. The factory lambda makes new controls for each cell, so cells share no controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Favorite.Staffing.Enums;
using Favorite.Staffing.Models;
using Favorite.Staffing.Helpers;
using RenviTro.Statics;
using RenviTro.Extensions;
using RenviTro.ViewModels;

namespace Favorite.BeldeRix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarPage : ContentPage
	{
		/// <summary>
		/// Static, so the template can be built without a page instance. The lambda runs each time
		/// the list needs a new cell.
		/// </summary>
		private static DataTemplate CreateCalendarItemTemplate()
		{
			return new DataTemplate(() =>
			{
				// The Auto column sizes itself to the day header. The Star column takes the
				// remaining width for the details.
				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var dayStack = new StackLayout();
				// The day header shows only on an entry flagged as the first for its day, so the
				// date appears once above that day's entries.
				dayStack.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.IsFirstEntryForDay));

				var dayNumberLabel = new Label();
				// "dd" gives a two-digit day, e.g. the 5th renders as "05". "ddd" below gives the
				// culture's abbreviated weekday name.
				dayNumberLabel.SetBinding(Label.TextProperty, nameof(CalendarPageItemViewModel.StartDateTime), stringFormat: "{0:dd}");
				dayStack.Children.Add(dayNumberLabel);

				var dayNameLabel = new Label();
				dayNameLabel.SetBinding(Label.TextProperty, nameof(CalendarPageItemViewModel.StartDateTime), stringFormat: "{0:ddd}");
				dayStack.Children.Add(dayNameLabel);

				var todayMarker = new BoxView { HeightRequest = 2 };
				todayMarker.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.IsToday));
				dayStack.Children.Add(todayMarker);

				grid.Children.Add(dayStack, 0, 0);

				var detailsStack = new StackLayout();
				detailsStack.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.ShowDetails));

				var timeLabel = new Label();
				timeLabel.SetBinding(Label.TextProperty, nameof(CalendarPageItemViewModel.FormattedStartEndDateText));
				detailsStack.Children.Add(timeLabel);

				var areaLabel = new Label();
				areaLabel.SetBinding(Label.TextProperty, nameof(CalendarPageItemViewModel.WinnerAreaClassName));
				detailsStack.Children.Add(areaLabel);

				var clientLabel = new Label();
				clientLabel.SetBinding(Label.TextProperty, nameof(CalendarPageItemViewModel.ClientName));
				detailsStack.Children.Add(clientLabel);

				var priorityPayLabel = new Label();
				priorityPayLabel.SetBinding(Label.TextProperty, nameof(CalendarPageItemViewModel.PriorityPayText));
				// Text and visibility are bound separately, so the pay text appears only when
				// IsPriorityPay is true.
				priorityPayLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.IsPriorityPay));
				detailsStack.Children.Add(priorityPayLabel);

				// These three markers differ only by their bound flag. No colour is set here.
				var signedMarker = new BoxView { HeightRequest = 4 };
				signedMarker.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.IsPastSignedSchedule));
				detailsStack.Children.Add(signedMarker);

				var unsignedMarker = new BoxView { HeightRequest = 4 };
				unsignedMarker.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.IsPastUnsignedSchedule));
				detailsStack.Children.Add(unsignedMarker);

				var unsubmittedMarker = new BoxView { HeightRequest = 4 };
				unsubmittedMarker.SetBinding(VisualElement.IsVisibleProperty, nameof(CalendarPageItemViewModel.IsUnsubmittedTimecard));
				detailsStack.Children.Add(unsubmittedMarker);

				grid.Children.Add(detailsStack, 1, 0);

				return new ViewCell { View = grid };
			});
		}
	}
}
