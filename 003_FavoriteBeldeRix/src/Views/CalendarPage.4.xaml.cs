using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Builds each calendar list row in code: a fixed date column on the left and a shift
        /// summary frame on the right. The factory runs once per created cell, so every row gets
        /// its own set of views.
        /// </summary>
        readonly DataTemplate loadDataTemplate = new DataTemplate(() =>
        {
            //Column Definitions
            var itemGrid = new Grid()
            {
                Padding = new Thickness(0, 10),
                ColumnSpacing = 10,
                AutomationId = "CalendarPage_ListItem",
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // Fixed width keeps shift frames aligned across rows whether or not the
                        // date column is visible.
                        Width = new GridLength(75)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star) //Enable star sizing
                    }
                },
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)//Enable star sizing
                    }
                }
            };

            //Day of Week
            var dateLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["CalendarDateTextColor"],
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
            };
            // Both date labels bind the same StartDateTime; the converter parameter picks the
            // format, for example "d MMM" gives "5 Mar" and "ddd" gives "Tue".
            dateLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", converter: (IValueConverter)Application.Current.Resources["DatePartConverter"], converterParameter: "d MMM"));

            var weekDayLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["CalendarDateTextColor"],
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
            };
            weekDayLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", converter: (IValueConverter)Application.Current.Resources["DatePartConverter"], converterParameter: "ddd"));

            var todayLabel = new Label
            {
                Text = "(Today)",
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Micro")
            };
            // Shown only when the entry's IsToday is true.
            todayLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsToday"));

            var dayOfWeekLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    dateLabel,
                    weekDayLabel,
                    todayLabel
                }
            };
            // The date column shows only on the first entry of a day, so later entries that day
            // leave the 75-wide column blank and line up under it.
            dayOfWeekLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstEntryForDay"));
            itemGrid.Children.Add(dayOfWeekLayout);

            //Shift Summary
            //New Shift Highlight Color
            var shiftFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                HasShadow = false,
                Padding = new Thickness(5, 10),
                AutomationId = "CalendarPage_ListItemWithSchedule"
            };
            Grid.SetRow(shiftFrame, 0);
            Grid.SetColumn(shiftFrame, 1);
            // The converter gets the whole entry ("."), not one property, so it can choose the
            // colour from any of the entry's fields.
            shiftFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: (IValueConverter)Application.Current.Resources["EntryToColorBackgroundConverter"]));
            // Border uses the same converter as the background so the frame edge never shows a
            // different colour from its fill.
            shiftFrame.SetBinding(Frame.BorderColorProperty, new Binding(".", converter: (IValueConverter)Application.Current.Resources["EntryToColorBackgroundConverter"]));
            // When ShowDetails is false the whole shift frame is hidden, leaving only the date
            // column for that row.
            shiftFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDetails"));

            //Shift Start and End Time
            var startEndLabel = new Label
            {
                Style = (Style)Application.Current.Resources["CalendarEntryLabelStyle"]
            };
            startEndLabel.SetBinding(Label.TextProperty, new Binding("FormattedStartEndDateText"));

            //Schedule Area
            var areaClassLabel = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                TextColor = Color.Black,
                Triggers =
                {
                    new DataTrigger(typeof(Label))
                    {
                        // Binds to the label's own Text.Length so an empty area name collapses the
                        // label instead of leaving a blank line; a null Text yields no length and
                        // leaves it visible.
                        Binding = new Binding("Text.Length", source: RelativeBindingSource.Self),
                        Value = "0",
                        Setters =
                        {
                            new Setter
                            {
                                Property = VisualElement.IsVisibleProperty,
                                Value = false
                            }
                        }
                    }
                }
            };
            areaClassLabel.SetBinding(Label.TextProperty, new Binding("WinnerAreaClassName"));

            //Client Name
            var clientNameLabel = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Small")
            };
            clientNameLabel.SetBinding(Label.TextProperty, new Binding("ClientName"));
            // Client name colour, like the frame background, comes from the whole entry through
            // its own converter.
            clientNameLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)Application.Current.Resources["EntryToColorLocationConverter"]));

            var priorityPayLabel = new Label
            {
                Style = (Style)Application.Current.Resources["CalendarEntryLabelStyle"]
            };
            priorityPayLabel.SetBinding(Label.TextProperty, new Binding("PriorityPayText"));
            // The priority pay line appears only when IsPriorityPay is true; PriorityPayText is
            // bound regardless.
            priorityPayLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPriorityPay"));

            //Shift Details
            var shiftDetailsLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    startEndLabel,
                    areaClassLabel,
                    clientNameLabel,
                    priorityPayLabel
                }
            };

            //Timecard status images
            var pastSignedImage = new Image
            {
                Source = "timecard_checked.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "CalendarPage_PastSignedSchedule"
            };
            // Each timecard icon has its own visibility flag; if more than one flag is true, the
            // icons sit side by side after the details.
            pastSignedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPastSignedSchedule"));

            var pastUnsignedImage = new Image
            {
                Source = "timecard_edit.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "CalendarPage_PastUnsignedSchedule"
            };
            pastUnsignedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPastUnsignedSchedule"));

            var unsubmittedImage = new Image
            {
                Source = "timecard_unchecked.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "CalendarPage_UnsubmittedTimecard"
            };
            unsubmittedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUnsubmittedTimecard"));

            var shiftRowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    shiftDetailsLayout,
                    pastSignedImage,
                    pastUnsignedImage,
                    unsubmittedImage
                }
            };

            //Clock In Button
            var clockInFrame = new Frame
            {
                Padding = 3,
                BorderColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 40, 0),
                CornerRadius = 3,
                Content = new Label
                {
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Micro"),
                    TextColor = (Color)Application.Current.Resources["ButtonTextColor"],
                    Text = "Clock In for Shift"
                }
            };
            // Dynamic resource so a theme change to AlertOrange recolours live rows.
            clockInFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "AlertOrange");
            // Shown only when this entry can clock in and the page's view model has clock-in
            // enabled; the FindAncestor source reaches the page's BindingContext because the row's
            // own context is the entry.
            clockInFrame.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding("CanClockIn"),
                    new Binding("BindingContext.IsClockInEnabled", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CalendarPage)))
                },
                Converter = (IMultiValueConverter)Application.Current.Resources["AllTrueMultiConverter"]
            });

            //Clocked In Button
            var clockedInFrame = new Frame
            {
                Padding = 3,
                BorderColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 40, 0),
                CornerRadius = 3,
                Content = new Label
                {
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Micro"),
                    TextColor = (Color)Application.Current.Resources["ButtonTextColor"],
                    Text = "Clocked In"
                }
            };
            // Dynamic resource so a theme change to PrimaryColor recolours live rows.
            clockedInFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            // Uses the same page-level IsClockInEnabled gate as the clock-in frame, so turning
            // clock-in off on the page hides both frames, even for an entry that can clock out.
            clockedInFrame.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding("CanClockOut"),
                    new Binding("BindingContext.IsClockInEnabled", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CalendarPage)))
                },
                Converter = (IMultiValueConverter)Application.Current.Resources["AllTrueMultiConverter"]
            });

            // Both clock frames share the row's single grid cell with the details stack, so they
            // overlay it at the top right; the 40 right margin keeps them clear of the timecard
            // icons.
            shiftFrame.Content = new Grid
            {
                Children =
                {
                    shiftRowLayout,
                    clockInFrame,
                    clockedInFrame
                }
            };
            itemGrid.Children.Add(shiftFrame);

            // The returned cell type is not a stock ViewCell; it is used here as the row
            // container.
            return new Favorite.Platform.Controls.TransparentViewCell()
            {
                View = itemGrid
            };
        });
    }
}
