/*
 * Builds the calendar screen entirely in code: `InitializeComponent` registers converters, colors
 * and a label style in the page's resource dictionary. It then adds toolbar items bound to
 * view-model commands and lays out a grouped list, a floating add button and a "scheduled shifts
 * only" toggle. The constructor turns on Prism view-model autowiring, so every string path binds
 * against the view model it supplies. While the page is visible, it subscribes to a
 * `PubSubEvent<CalendarPageItemViewModel>` on the view model's event aggregator and scrolls the
 * list to each published item, unsubscribing when it disappears. Row and header templates read
 * converters and colors back from the resources by key, so those entries must exist before the
 * list creates cells.
 */
using System;
using System.Threading.Tasks;
using Favorite.BeldeRix.ViewModels;
using Favorite.Platform.Controls;
using RenviTro.Behaviors;
using RenviTro.Controls;
using RenviTro.Converters;
using RenviTro.Themes;
using RenviTro.ViewModels;
using Prism.Events;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Assigned at the end of `InitializeComponent`; `OnAppearing` uses it to scroll to
        /// published items.
        /// </summary>
        ExtendedListView CalendarItems;
        /// <summary>
        /// Always this page; `FindSeparatorColor` reads resources through it when header cells are
        /// created.
        /// </summary>
        CalendarPage PageRoot;

        /// <summary>
        /// `InitializeComponent` runs first so its path bindings are in place when autowiring sets
        /// `BindingContext` and they resolve.
        /// </summary>
        public CalendarPage()
        {
            InitializeComponent();
            ViewModelLocator.SetAutowireViewModel(this, true);
            Title = "Calendar";
            AutomationId = "Page_Title";
        }

        /// <summary>
        /// Order matters here: the color dictionaries are merged before any color lookup, and the
        /// time converter is registered before the label style fetches it by key. Reordering these
        /// would make `GetStaticResource` return null for those keys.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedDictionaries.Add(new Favorite.BeldeRix.Themes.Colors());
            resources.MergedDictionaries.Add(new StandardTheme());
            resources.Add("AllTrueMultiConverter", new AllTrueMultiConverter());
            resources.Add("DatePartConverter", new DateTimeToDatePartConverter());
            resources.Add("ItemTappedItemConverter", new ItemTappedEventToItemConverter());

            var backgroundConverter = new CalendarEntryTypeToColorConverter();
            backgroundConverter.AvailabilityItemColor = (Color)GetStaticResource("CalendarOpenAvailColor");
            backgroundConverter.NegativeAvailabilityItemColor = (Color)GetStaticResource("CalendarNegativeAvailColor");
            backgroundConverter.ScheduleItemColor = (Color)GetStaticResource("CalendarEntryColor");
            resources.Add("EntryToColorBackgroundConverter", backgroundConverter);

            var timeConverter = new CalendarEntryTypeToColorConverter();
            timeConverter.AvailabilityItemColor = (Color)GetStaticResource("CalendarOpenAvailTextColor");
            timeConverter.NegativeAvailabilityItemColor = (Color)GetStaticResource("CalendarNegativeTextColor");
            timeConverter.ScheduleItemColor = (Color)GetStaticResource("CalendarEntryTextColor");
            resources.Add("EntryToColorTimeConverter", timeConverter);

            var locationConverter = new CalendarEntryTypeToColorConverter();
            locationConverter.AvailabilityItemColor = (Color)GetStaticResource("CalendarOpenAvailLocationTextColor");
            locationConverter.NegativeAvailabilityItemColor = (Color)GetStaticResource("CalendarNegativeLocationTextColor");
            locationConverter.ScheduleItemColor = (Color)GetStaticResource("CalendarEntryLocationTextColor");
            resources.Add("EntryToColorLocationConverter", locationConverter);

            var entryLabelStyle = new Style(typeof(Label));
            entryLabelStyle.Setters.Add(new Setter
            {
                Property = Label.FontProperty,
                Value = new FontTypeConverter().ConvertFromInvariantString("Medium")
            });
            entryLabelStyle.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = new Binding(".", converter: (IValueConverter)GetStaticResource("EntryToColorTimeConverter"))
            });
            resources.Add("CalendarEntryLabelStyle", entryLabelStyle);

            var refreshItem = new ToolbarItem
            {
                Text = "Refresh",
                Order = ToolbarItemOrder.Default,
                IconImageSource = "btn_refresh.png",
                Priority = 0
            };
            refreshItem.SetBinding(MenuItem.CommandProperty, "RefreshCommand");
            ToolbarItems.Add(refreshItem);

            var matchItem = new IsVisibleToolbarItem();
            matchItem.Text = "Match";
            matchItem.Order = ToolbarItemOrder.Default;
            matchItem.IconImageSource = "ic_menu_match.png";
            matchItem.Priority = 1;
            matchItem.SetBinding(IsVisibleToolbarItem.IsVisibleProperty, "MatchToolbarButtonIsVisible");
            matchItem.SetBinding(MenuItem.CommandProperty, "MatchCommand");
            ToolbarItems.Add(matchItem);

            var traditionalCalendarItem = new ToolbarItem
            {
                Text = "TradCal",
                Order = ToolbarItemOrder.Default,
                IconImageSource = "ic_menu_calendar2.png",
                Priority = 2
            };
            traditionalCalendarItem.SetBinding(MenuItem.CommandProperty, "TraditionalCalendarCommand");
            ToolbarItems.Add(traditionalCalendarItem);

            var messagingItem = new IsVisibleToolbarItem();
            messagingItem.Text = "Messaging";
            messagingItem.Order = ToolbarItemOrder.Default;
            messagingItem.SetBinding(MenuItem.IconImageSourceProperty, "MessagingIcon");
            messagingItem.Priority = 2;
            messagingItem.SetBinding(IsVisibleToolbarItem.IsVisibleProperty, "IsMessagingFeatureEnabled");
            messagingItem.SetBinding(MenuItem.CommandProperty, "MessagingCommand");
            ToolbarItems.Add(messagingItem);

            var grid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(5, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var calendarItems = new ExtendedListView();
            Grid.SetRow(calendarItems, 0);
            calendarItems.SetBinding(ListView.ItemsSourceProperty, "Items");
            calendarItems.SetValue(ExtendedListView.DisableSelectedItemProperty, true);
            calendarItems.HasUnevenRows = true;
            calendarItems.SeparatorVisibility = SeparatorVisibility.None;
            calendarItems.SeparatorColor = Color.Transparent;
            calendarItems.IsGroupingEnabled = true;
            calendarItems.AutomationId = "CalendarPage_ListView";

            var itemTappedBehavior = new EventToCommandBehavior();
            itemTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "OpenItemCommand");
            itemTappedBehavior.Converter = (IValueConverter)GetStaticResource("ItemTappedItemConverter");
            calendarItems.Behaviors.Add(itemTappedBehavior);

            calendarItems.GroupHeaderTemplate = CreateSeparatorTemplate();
            calendarItems.ItemTemplate = loadDataTemplate;

            grid.Children.Add(calendarItems);

            var addAvailabilityButton = new Button
            {
                AutomationId = "CalendarPage_AddAvailabilityFAB",
                Margin = new Thickness(0, 0, 20, 20),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                ImageSource = "btn_pressed_add.png",
                WidthRequest = 50,
                HeightRequest = 50,
                BackgroundColor = Color.Transparent
            };
            addAvailabilityButton.SetBinding(VisualElement.IsVisibleProperty, "AllowAddAction");
            addAvailabilityButton.SetBinding(Button.CommandProperty, "ActionButtonCommand");
            grid.Children.Add(addAvailabilityButton);

            var scheduledShiftsLayout = new StackLayout
            {
                Margin = new Thickness(0, 5),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(scheduledShiftsLayout, 1);

            var scheduledShiftsLabel = new Label
            {
                Text = "Only Show Scheduled Shifts",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = (Color)GetStaticResource("CalendarShowShiftsTextColor")
            };
            scheduledShiftsLayout.Children.Add(scheduledShiftsLabel);

            var scheduledEntriesToggle = new Switch();
            scheduledEntriesToggle.SetBinding(Switch.IsToggledProperty, "OnlyShowScheduledEntries");
            scheduledEntriesToggle.HorizontalOptions = LayoutOptions.EndAndExpand;
            scheduledEntriesToggle.VerticalOptions = LayoutOptions.Center;
            scheduledEntriesToggle.AutomationId = "CalendarPage_ScheduledEntriesToggle";
            scheduledEntriesToggle.Style = (Style)GetStaticResource("switchStyle");
            scheduledShiftsLayout.Children.Add(scheduledEntriesToggle);

            grid.Children.Add(scheduledShiftsLayout);

            PageRoot = this;
            CalendarItems = calendarItems;
            Content = grid;
        }

        /// <summary>
        /// Looks in the page's dictionary first, then the application's, and returns the first
        /// match; a key found in neither yields null.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Non-null only between a subscription in `OnAppearing` and its release in
        /// `OnDisappearing`.
        /// </summary>
        SubscriptionToken SubscriptionToken;

        /// <summary>
        /// Subscribes anew on each appearance; `BindingContext` is expected to be the calendar view
        /// model by this point.
        /// </summary>
        protected override void OnAppearing()        
        {            
            var vm = BindingContext as CalendarPageViewModel;                        
            // The payload is the row to bring into view, so it must be an item of the bound
            // `Items` collection.
            this.SubscriptionToken = vm.EventAggregator.GetEvent<PubSubEvent<CalendarPageItemViewModel>>().Subscribe(item =>{
                // The 1 ms delay runs the scroll after the publishing call returns, and the
                // continuation runs off the UI thread, so `BeginInvokeOnMainThread` moves the
                // `ScrollTo` back onto it.
                Task.Delay(1).ContinueWith(t => { Device.BeginInvokeOnMainThread(()=>{
                    // Animates so the item lands at the top of the visible list.
                    this.CalendarItems.ScrollTo(item,ScrollToPosition.Start,true);
                });});                
            });
        }
        /// <summary>
        /// Releases the subscription so a hidden page does not keep scrolling.
        /// </summary>
        protected override void OnDisappearing()
        {            

            if(this.SubscriptionToken!=null)
            {
                var vm = BindingContext as CalendarPageViewModel;                        
                // If the context is no longer the calendar view model, the token is left as it is.
                if(vm == null)
                    return;
                vm.EventAggregator.GetEvent<PubSubEvent<CalendarPageItemViewModel>>().Unsubscribe(this.SubscriptionToken);
                // Clearing the token makes a repeated disappearance a no-op.
                this.SubscriptionToken = null;
            }
        }

        /// <summary>
        /// Key spelled as it stands in the resource dictionaries; changing it breaks the separator
        /// color lookup.
        /// </summary>
        private const string SeparatorColorKey = "CalendarSeperatorColor";

        /// <summary>
        /// Same binding as the one set in `InitializeComponent`, but the path comes from `nameof`,
        /// so renaming `Items` is caught at compile time.
        /// </summary>
        private void BindCalendarItems()
        {
            CalendarItems.SetBinding(ListView.ItemsSourceProperty, nameof(CalendarPageViewModel.Items));
        }

        /// <summary>
        /// The factory runs once per group header, so the separator color is looked up for each
        /// header created.
        /// </summary>
        private DataTemplate CreateSeparatorTemplate()
        {
            return new DataTemplate(() =>
            {
                var separator = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = FindSeparatorColor()
                };

                // A one-unit-high cell turns the `BoxView` into a thin line between day groups.
                return new ViewCell
                {
                    Height = 1d,
                    View = separator
                };
            });
        }

        /// <summary>
        /// Page resources win over application resources, and a value is accepted only if it is a
        /// `Color`. For example, a string stored under the key on the page falls through to the
        /// application lookup, then to `Color.Default`.
        /// </summary>
        private Color FindSeparatorColor()
        {
            if (PageRoot?.Resources != null && PageRoot.Resources.TryGetValue(SeparatorColorKey, out var pageValue) && pageValue is Color pageColor)
            {
                return pageColor;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(SeparatorColorKey, out var appValue) && appValue is Color appColor)
            {
                return appColor;
            }

            return Color.Default;
        }

        /// <summary>
        /// Each access creates a new template; the factory builds one row. Unlike
        /// `GetStaticResource`, its lookups use the page's `Resources` indexer, so every key it
        /// reads must be in the page dictionary or its merged dictionaries.
        /// </summary>
        DataTemplate loadDataTemplate => new DataTemplate(() =>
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
                        // Fixed-width date column; the star column beside it takes the remaining
                        // width for the shift card.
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
                TextColor = (Color)Resources["CalendarDateTextColor"],
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
            };
            // Both this label and the weekday label read `StartDateTime`; only the converter
            // parameter ("d MMM" here, "ddd" below) decides which part is shown.
            dateLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", converter: (IValueConverter)Resources["DatePartConverter"], converterParameter: "d MMM"));

            var weekDayLabel = new Label
            {
                TextColor = (Color)Resources["CalendarDateTextColor"],
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
            };
            weekDayLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", converter: (IValueConverter)Resources["DatePartConverter"], converterParameter: "ddd"));

            var todayLabel = new Label
            {
                Text = "(Today)",
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Micro")
            };
            // Shown only on the current day's first row, since its parent column is hidden on
            // later rows.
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
            // The date column appears only on a day's first entry, so later entries that day leave
            // it blank and read as one group.
            dayOfWeekLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstEntryForDay"));
            // No row or column is set, so it defaults to cell 0,0, the date column.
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
            // Fill and border use the same converter, so the border always matches the entry-type
            // color.
            shiftFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: (IValueConverter)Resources["EntryToColorBackgroundConverter"]));
            shiftFrame.SetBinding(Frame.BorderColorProperty, new Binding(".", converter: (IValueConverter)Resources["EntryToColorBackgroundConverter"]));
            // Without details the card hides, leaving only the date column in the row.
            shiftFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDetails"));

            //Shift Start and End Time
            var startEndLabel = new Label
            {
                Style = (Style)Resources["CalendarEntryLabelStyle"]
            };
            // The shared style binds the text color to the whole entry through the time converter,
            // so the color follows the entry type.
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
                        // Watches its own text length, so an empty area class name hides the label
                        // and takes no vertical space.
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
            // Colored per entry type with the location palette rather than the time palette.
            clientNameLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)Resources["EntryToColorLocationConverter"]));

            var priorityPayLabel = new Label
            {
                Style = (Style)Resources["CalendarEntryLabelStyle"]
            };
            priorityPayLabel.SetBinding(Label.TextProperty, new Binding("PriorityPayText"));
            // The pay line appears only for priority-pay entries.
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
            // Each timecard image has its own flag; which ones show is decided entirely by the
            // item's view model.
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
                    TextColor = (Color)Resources["ButtonTextColor"],
                    Text = "Clock In for Shift"
                }
            };
            // A dynamic resource, so the badge picks up a later change to `AlertOrange`.
            clockInFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "AlertOrange");
            // The row's context is the item, so a `FindAncestor` binding reaches the page's view
            // model. The badge needs both `CanClockIn` and the page-wide `IsClockInEnabled` to
            // pass `AllTrueMultiConverter`.
            clockInFrame.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding("CanClockIn"),
                    new Binding("BindingContext.IsClockInEnabled", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CalendarPage)))
                },
                Converter = (IMultiValueConverter)Resources["AllTrueMultiConverter"]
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
                    TextColor = (Color)Resources["ButtonTextColor"],
                    Text = "Clocked In"
                }
            };
            clockedInFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            // Same page-level gate as the clock-in badge, paired with `CanClockOut` instead.
            clockedInFrame.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding("CanClockOut"),
                    new Binding("BindingContext.IsClockInEnabled", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CalendarPage)))
                },
                Converter = (IMultiValueConverter)Resources["AllTrueMultiConverter"]
            });

            // The grid has no row or column definitions, so all three children share one cell. The
            // badges overlay the shift row at the top right, and their 40-unit right margin keeps
            // them off the status images.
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

            // Each row is wrapped in a `TransparentViewCell` whose view is the assembled grid.
            return new Favorite.Platform.Controls.TransparentViewCell()
            {
                View = itemGrid
            };
        });
    }
}
