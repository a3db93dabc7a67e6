using System;
using Favorite.Platform.Controls;
using RenviTro.Behaviors;
using RenviTro.Controls;
using RenviTro.Converters;
using RenviTro.Themes;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Favorite.BeldeRix.Views
{
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
            // Prism pairs this page with its view model so the bindings below resolve.
            ViewModelLocator.SetAutowireViewModel(this, true);
            Title = "Calendar";
            AutomationId = "Page_Title";
        }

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

            var groupHeaderBuilder = new GroupHeaderTemplateBuilder();
            var groupHeaderTemplate = new DataTemplate(groupHeaderBuilder.LoadDataTemplate);
            groupHeaderBuilder.parentValues = new object[] { groupHeaderTemplate, calendarItems, grid, this };
            groupHeaderBuilder.root = this;
            calendarItems.GroupHeaderTemplate = groupHeaderTemplate;

            var itemBuilder = new ItemTemplateBuilder();
            var itemTemplate = new DataTemplate(itemBuilder.LoadDataTemplate);
            itemBuilder.parentValues = new object[] { itemTemplate, calendarItems, grid, this };
            itemBuilder.root = this;
            calendarItems.ItemTemplate = itemTemplate;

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
        /// Looks up the page's own dictionary first, then the application's, so page entries win.
        /// Returns null when neither has the key; callers casting to Color will then throw.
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
    }
}
