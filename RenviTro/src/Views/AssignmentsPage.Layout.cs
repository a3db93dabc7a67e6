/*
 * Builds the assignments page in code: theme resources, toolbar items, then a grid with a header,
 * two tabs, and an empty state and two lists sharing one row, all driven by view-model bindings.
 */
using System;
using Xamarin.Forms;
using Plugin.Iconize;
using Xamarin.Forms.Xaml;
using Favorite.Platform.Controls;
using RenviTro.Controls;
using RenviTro.TempleteSelectors;
using RenviTro.Behaviors;
using RenviTro.Converters;
using RenviTro.Themes;

namespace RenviTro.Views
{
    /// <summary>A page for Assignments.</summary>
    public partial class AssignmentsPage : ContentPage
    {
        private ListView AssignmentsListView;

        /// <summary>
        /// Resources are set first because every later FindStaticResource call reads them
        /// immediately.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedDictionaries.Add(new StandardTheme());
            resources.MergedDictionaries.Add(new PageHeaderTheme());
            resources.Add("ItemTappedConverter", new ItemTappedEventToItemConverter());
            resources.Add("invertBoolConverter", new BooleanInverseConverter());

            var tabBoxViewStyle = new Style(typeof(BoxView));
            tabBoxViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindStaticResource("MediumGray") });
            tabBoxViewStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 2d });
            tabBoxViewStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            tabBoxViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            resources.Add("tabBoxViewStyle", tabBoxViewStyle);

            Title = "Assignments";
            AutomationId = "Page_Title";

            var searchToolbarItem = new ToolbarItem
            {
                Text = "Search",
                Order = ToolbarItemOrder.Default,
                Priority = 0,
                IconImageSource = ImageSource.FromFile("ic_menu_search.png")
            };
            searchToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("SearchCommand"));
            ToolbarItems.Add(searchToolbarItem);

            var editToolbarItem = new IsVisibleToolbarItem
            {
                Text = "Edit",
                IconImageSource = ImageSource.FromFile("ic_menu_pencil.png"),
                Order = ToolbarItemOrder.Default,
                Priority = 1
            };
            editToolbarItem.SetBinding(IsVisibleToolbarItem.IsVisibleProperty, new Binding("SavedSearchEditable"));
            editToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteSearchesCommand"));
            ToolbarItems.Add(editToolbarItem);

            var grid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 3
            };

            var navigationBarTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("NavigationBarIsVisible"),
                Value = "True"
            };
            navigationBarTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 10, 0, 0) });
            grid.Triggers.Add(navigationBarTrigger);

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.75, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(9.25, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            // Page header, shown when the navigation bar is hidden
            var headerBackground = new BoxView();
            Grid.SetRow(headerBackground, 0);
            Grid.SetColumnSpan(headerBackground, 2);
            headerBackground.Style = (Style)FindStaticResource("pageHeaderBackgroundStyle");
            headerBackground.SetBinding(VisualElement.IsVisibleProperty, new Binding("NavigationBarIsVisible", converter: (IValueConverter)FindStaticResource("invertBoolConverter")));
            grid.Children.Add(headerBackground);

            var headerContainer = new StackLayout();
            Grid.SetRow(headerContainer, 0);
            Grid.SetColumnSpan(headerContainer, 2);
            headerContainer.Style = (Style)FindStaticResource("pageHeaderTitleContainerStyle");
            headerContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("NavigationBarIsVisible", converter: (IValueConverter)FindStaticResource("invertBoolConverter")));

            var headerTitle = new Label
            {
                Text = "Assignments",
                Style = (Style)FindStaticResource("pageHeaderTitleLabelStyle"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            headerContainer.Children.Add(headerTitle);

            var headerSearchButton = new IconButton { Text = "md-search" };
            headerSearchButton.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
            headerSearchButton.Style = (Style)FindStaticResource("pageHeaderIconButtonStyle");
            headerContainer.Children.Add(headerSearchButton);

            var headerEditButton = new IconButton { Text = "md-edit" };
            headerEditButton.SetBinding(Button.CommandProperty, new Binding("DeleteSearchesCommand"));
            headerEditButton.Style = (Style)FindStaticResource("pageHeaderIconButtonStyle");
            headerEditButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SavedSearchEditable"));
            headerContainer.Children.Add(headerEditButton);

            grid.Children.Add(headerContainer);

            var headerUnderline = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(headerUnderline, 0);
            Grid.SetColumnSpan(headerUnderline, 2);
            headerUnderline.BackgroundColor = (Color)FindStaticResource("ThemeColorHighlight");
            headerUnderline.SetBinding(VisualElement.IsVisibleProperty, new Binding("NavigationBarIsVisible", converter: (IValueConverter)FindStaticResource("invertBoolConverter")));
            grid.Children.Add(headerUnderline);

            // Tabs
            var savedSearchTab = new Label { Text = "Saved Searches" };
            Grid.SetRow(savedSearchTab, 1);
            Grid.SetColumn(savedSearchTab, 0);
            savedSearchTab.Style = (Style)FindStaticResource("mediumFieldLabelStyle");
            savedSearchTab.HorizontalTextAlignment = TextAlignment.Center;
            savedSearchTab.VerticalTextAlignment = TextAlignment.Center;
            savedSearchTab.AutomationId = "AssignmentPage_SavedSearchButton";
            var savedSearchTap = new TapGestureRecognizer();
            savedSearchTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SavedSearchCommand"));
            savedSearchTab.GestureRecognizers.Add(savedSearchTap);
            grid.Children.Add(savedSearchTab);

            var savedSearchIndicator = new BoxView { Margin = new Thickness(5, 0) };
            Grid.SetRow(savedSearchIndicator, 1);
            Grid.SetColumn(savedSearchIndicator, 0);
            savedSearchIndicator.Style = (Style)FindStaticResource("tabBoxViewStyle");
            savedSearchIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("SavedSearchSelected"));
            grid.Children.Add(savedSearchIndicator);

            var submittalsTab = new Label { Text = "Submittals" };
            Grid.SetRow(submittalsTab, 1);
            Grid.SetColumn(submittalsTab, 1);
            submittalsTab.Style = (Style)FindStaticResource("mediumFieldLabelStyle");
            submittalsTab.HorizontalTextAlignment = TextAlignment.Center;
            submittalsTab.VerticalTextAlignment = TextAlignment.Center;
            submittalsTab.AutomationId = "AssignmentPage_SubmittalsButton";
            var submittalsTap = new TapGestureRecognizer();
            submittalsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SubmittalCommand"));
            submittalsTab.GestureRecognizers.Add(submittalsTap);
            grid.Children.Add(submittalsTab);

            var submittalsIndicator = new BoxView { Margin = new Thickness(5, 0) };
            Grid.SetRow(submittalsIndicator, 1);
            Grid.SetColumn(submittalsIndicator, 1);
            submittalsIndicator.Style = (Style)FindStaticResource("tabBoxViewStyle");
            submittalsIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("SubmittalSelected"));
            grid.Children.Add(submittalsIndicator);

            // Empty state
            var emptyState = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(emptyState, 2);
            Grid.SetColumnSpan(emptyState, 2);
            emptyState.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowEmpty"));
            emptyState.AutomationId = "AssignmentPage_EmptyState";

            var emptyIcon = new IconLabel { Text = "md-search" };
            emptyIcon.Style = (Style)FindStaticResource("largeIconLabelStyle");
            emptyIcon.TextColor = (Color)FindStaticResource("MediumGray");
            emptyIcon.HorizontalTextAlignment = TextAlignment.Center;
            emptyIcon.VerticalOptions = LayoutOptions.Center;
            emptyState.Children.Add(emptyIcon);

            var emptyMessage = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var emptyText = new FormattedString();
            var titleSpan = new Span();
            titleSpan.SetBinding(Span.TextProperty, new Binding("NoResultsTitle", BindingMode.OneWay));
            titleSpan.Style = (Style)FindStaticResource("emptyStateTitleStyle");
            emptyText.Spans.Add(titleSpan);
            emptyText.Spans.Add(new Span { Text = "\n" });
            var messageSpan = new Span();
            messageSpan.SetBinding(Span.TextProperty, new Binding("NoResultsMessage", BindingMode.OneWay));
            messageSpan.Style = (Style)FindStaticResource("emptyStateSubTitleStyle");
            emptyText.Spans.Add(messageSpan);
            emptyMessage.FormattedText = emptyText;
            emptyState.Children.Add(emptyMessage);

            var startSearchButton = new Button();
            startSearchButton.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
            startSearchButton.Text = "Start Search";
            startSearchButton.Style = (Style)FindStaticResource("buttonStyle");
            startSearchButton.Padding = new Thickness(5);
            startSearchButton.VerticalOptions = LayoutOptions.Center;
            startSearchButton.HorizontalOptions = LayoutOptions.Center;
            emptyState.Children.Add(startSearchButton);

            grid.Children.Add(emptyState);

            // Saved searches
            var savedSearchList = new ExtendedListView();
            Grid.SetRow(savedSearchList, 2);
            Grid.SetColumnSpan(savedSearchList, 2);
            savedSearchList.SetBinding(ListView.ItemsSourceProperty, new Binding("SavedSearches"));
            savedSearchList.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSavedSearchList"));
            savedSearchList.IsPullToRefreshEnabled = true;
            savedSearchList.SetBinding(ListView.IsRefreshingProperty, new Binding("ListIsRefreshing"));
            savedSearchList.SetBinding(ListView.RefreshCommandProperty, new Binding("SavedSearchRefreshCommand"));
            savedSearchList.SetValue(ExtendedListView.DisableSelectedItemProperty, true);
            savedSearchList.DisableiOSScrollsToTop = true;
            savedSearchList.HasUnevenRows = true;
            savedSearchList.HorizontalOptions = LayoutOptions.FillAndExpand;
            savedSearchList.VerticalOptions = LayoutOptions.FillAndExpand;
            savedSearchList.AutomationId = "AssignmentPage_SavedSearchList";

            var itemTappedBehavior = new EventToCommandBehavior();
            itemTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SavedSearchItemCommand"));
            itemTappedBehavior.Converter = (IValueConverter)FindStaticResource("ItemTappedConverter");
            savedSearchList.Behaviors.Add(itemTappedBehavior);

            savedSearchList.ItemTemplate = new DataTemplate(LoadSavedSearchTemplate);
            grid.Children.Add(savedSearchList);

            // Submittals
            var submittalList = new ExtendedListView();
            Grid.SetRow(submittalList, 2);
            Grid.SetColumnSpan(submittalList, 2);
            submittalList.SetBinding(ListView.ItemsSourceProperty, new Binding("GroupedSubmittals"));
            submittalList.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSubmittalList"));
            submittalList.IsPullToRefreshEnabled = true;
            submittalList.SetBinding(ListView.IsRefreshingProperty, new Binding("ListIsRefreshing"));
            submittalList.SetBinding(ListView.RefreshCommandProperty, new Binding("SubmittalRefreshCommand"));
            submittalList.IsGroupingEnabled = true;
            submittalList.GroupDisplayBinding = new Binding("Key");
            submittalList.SetValue(ExtendedListView.DisableSelectedItemProperty, true);
            submittalList.DisableiOSScrollsToTop = true;
            submittalList.HasUnevenRows = true;
            submittalList.AutomationId = "AssignmentPage_SubmittalsList";

            submittalList.GroupHeaderTemplate = new DataTemplate(LoadSubmittalGroupHeaderTemplate);

            var submittalTemplateSelector = new SubmittalItemTemplateSelector
            {
                PerDiemTemplate = new DataTemplate(LoadPerDiemTemplate),
                ContractTemplate = new DataTemplate(LoadContractTemplate),
                DirectHireTemplate = new DataTemplate(LoadDirectHireTemplate)
            };
            submittalList.ItemTemplate = submittalTemplateSelector;
            grid.Children.Add(submittalList);
            AssignmentsListView = submittalList;

            Content = grid;
        }

        private object FindStaticResource(string key)
        {
            object value;
            // Page keys, including merged themes, win over application keys of the same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
