/*
 * Builds the messaging page in code, binding its search header, filter drawer and conversation
 * list to view-model properties; NavigationBarIsVisible decides which of the two search-header
 * variants is shown.
 */
using System.Collections.Generic;
using Favorite.Platform.Controls;
using RenviTro.Controls;
using RenviTro.Themes;
using Plugin.Iconize;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.Primitives.SideDrawer;
using Xamarin.Forms;

namespace RenviTro.Views
{
    public partial class MessagingPage : ContentPage
    {
        /// <summary>
        /// Theme dictionaries and the converter are added first because every later Resources[...]
        /// lookup reads keys from them.
        /// </summary>
        private void InitializeComponent()
        {
            this.Resources = new ResourceDictionary();
            this.Resources.MergedDictionaries.Add(new StandardTheme());
            this.Resources.MergedDictionaries.Add(new MessagingTheme());
            this.Resources.MergedDictionaries.Add(new PageHeaderTheme());
            this.Resources.Add("booleanInverseConverter", new Converters.BooleanInverseConverter());
            Title = "Messages";

            // Filter options menu button in the toolbar
            IsVisibleToolbarItem filterButton = new IsVisibleToolbarItem
            {
                AutomationId = "MessagingPage_ToolbarFilterButton",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                IconImageSource = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("ic_tune_white.png"),
                Text = "Filter Messages"
            };

            filterButton.Clicked += OnMenuTapped;

            filterButton.SetBinding(IsVisibleToolbarItem.IsVisibleProperty, new Binding("ShowToolbarFilter"));

            ToolbarItems.Add(filterButton);

            var viewContainer = new Grid();

            viewContainer.AutomationId = "MessagingPage_ViewContainer";

            viewContainer.Margin = new Thickness(0);

            viewContainer.Padding = new Thickness(0);

            viewContainer.RowSpacing = 0;
            viewContainer.ColumnSpacing = 15;

            // Adjust the top margin of the UI below the header if the nav bar is visible
            viewContainer.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("NavigationBarIsVisible"),
                Value = "True",
                Setters = {
                    new Setter {Property=View.MarginProperty, Value=new Thickness(0, 10, 0, 0)}
                }
            });

            viewContainer.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            viewContainer.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            viewContainer.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            // Page header background
            var pageHeaderBackground = new BoxView
            {
                Style = (Style)Resources["pageHeaderBackgroundStyle"]
            };

            Grid.SetRowSpan(pageHeaderBackground, 2);

            pageHeaderBackground.SetBinding(IsVisibleProperty, new Binding("NavigationBarIsVisible", converter: (IValueConverter)Resources["booleanInverseConverter"]));

            viewContainer.Children.Add(pageHeaderBackground);

            // Page header control
            var titleContainer = new StackLayout
            {
                Style = (Style)Resources["pageHeaderTitleContainerStyle"]
            };

            Grid.SetRow(titleContainer, 0);

            titleContainer.SetBinding(IsVisibleProperty, new Binding("NavigationBarIsVisible", converter: (IValueConverter)Resources["booleanInverseConverter"]));

            var titleLabel = new Label
            {
                Text = "Messages",
                Style = (Style)Resources["pageHeaderTitleLabelStyle"],
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            titleContainer.Children.Add(titleLabel);

            menuButton = new IconButton
            {
                Text = "md-tune",
                Style = (Style)Resources["pageHeaderIconButtonStyle"]
            };

            titleContainer.Children.Add(menuButton);

            viewContainer.Children.Add(titleContainer);

            var entryContainer = new Frame
            {
                Style = (Style)Resources["pageHeaderEntryFrameStyle"]
            };

            Grid.SetRow(entryContainer, 1);

            entryContainer.SetBinding(IsVisibleProperty, new Binding("NavigationBarIsVisible", converter: (IValueConverter)Resources["booleanInverseConverter"]));

            var innerEntryContainer = new StackLayout
            {
                Style = (Style)Resources["pageHeaderEntryStackLayoutStyle"]
            };

            // Search icon
            var entrySearchIcon = new IconLabel
            {
                Text = "md-search",
                Style = (Style)Resources["pageHeaderEntryActionIconStyle"]
            };

            innerEntryContainer.Children.Add(entrySearchIcon);

            // Divider
            var entryDivider = new BoxView
            {
                Style = (Style)Resources["pageHeaderEntryDividerStyle"]
            };

            innerEntryContainer.Children.Add(entryDivider);

            // Text entry
            var entry = new ExtendedEntry
            {
                AutomationId = "MessagingPage_FilterTextEntry",
                Style = (Style)Resources["pageHeaderExtendedEntryStyle"]
            };

            entry.SetBinding(ExtendedEntry.TextProperty, new Binding("FilterMessagesText"));

            entry.Placeholder = "Contact or client name";

            innerEntryContainer.Children.Add(entry);

            // Clear icon
            var entryClearIcon = new IconLabel
            {
                Text = "md-clear",
                Style = (Style)Resources["pageHeaderClearIconStyle"]
            };

            entryClearIcon.SetBinding(IsVisibleProperty, new Binding("ShowClearMessagesFilterButton"));

            var entryGestureRecognizer = new TapGestureRecognizer();
            entryGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearMessagesFilterCommand"));

            entryClearIcon.GestureRecognizers.Add(entryGestureRecognizer);

            innerEntryContainer.Children.Add(entryClearIcon);

            entryContainer.Content = innerEntryContainer;

            viewContainer.Children.Add(entryContainer);

            var titleContainerStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new OnIdiom<Thickness>
                {
                    Phone = new Thickness(10, 5),
                    Tablet = new Thickness(10, 25)
                }
            };

            Grid.SetRow(titleContainerStackLayout, 0);

            titleContainerStackLayout.SetBinding(IsVisibleProperty, new Binding("NavigationBarIsVisible"));

            var titleContainerStackLayoutTitleLabel = new IconLabel
            {
                Text = "md-search",
                Style = (Style)Resources["iconLabelStyle"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            titleContainerStackLayout.Children.Add(titleContainerStackLayoutTitleLabel);

            var titleContainerStackLayoutEntry = new ExtendedEntry
            {
                AutomationId = "MessagingPage_FilterTextEntry",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                DisplayBorder = false,
                FontSize = 18
            };

            titleContainerStackLayoutEntry.SetBinding(Entry.TextProperty, new Binding("FilterMessagesText"));

            titleContainerStackLayoutEntry.Placeholder = "Contact or client name";

            titleContainerStackLayout.Children.Add(titleContainerStackLayoutEntry);

            var titleContainerStackLayoutClearIcon = new IconLabel
            {
                Text = "md-clear",
                Style = (Style)Resources["iconLabelStyle"],
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            titleContainerStackLayoutClearIcon.SetBinding(IsVisibleProperty, new Binding("ShowClearMessagesFilterButton"));

            var titleContainerStackLayoutTitleClearIconGestureRecognizer = new TapGestureRecognizer();
            titleContainerStackLayoutTitleClearIconGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearMessagesFilterCommand"));

            titleContainerStackLayoutClearIcon.GestureRecognizers.Add(titleContainerStackLayoutTitleClearIconGestureRecognizer);

            titleContainerStackLayout.Children.Add(titleContainerStackLayoutClearIcon);

            viewContainer.Children.Add(titleContainerStackLayout);

            var noFilterMatchesStateBackground = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 2,
                BackgroundColor = (Color) Resources["ThemeColorHighlight"]
            };

            Grid.SetRowSpan(noFilterMatchesStateBackground, 2);

            viewContainer.Children.Add(noFilterMatchesStateBackground);

            // Filter options drawer
            var filterOptions = new RadSideDrawer
            {
                DrawerLocation = SideDrawerLocation.Left,
                DrawerLength = 100,
                DrawerTransitionType =
                    new OnPlatform<SideDrawerTransitionType>
                    {
                        Platforms =
                        {
                            new On
                            {
                                Platform = new List<string>{"iOS"},
                                Value = SideDrawerTransitionType.Reveal
                            },
                            new On
                            {
                                Platform = new List<string>{"Android"},
                                Value = SideDrawerTransitionType.Push
                            }
                        }
                    },
            };

            Grid.SetRow(filterOptions, 2);

            filterMessagesMenu = filterOptions;

            var filterOptionsContainer = new Grid
            {
                AutomationId = "MessagingPage_FilterOptionsViewContainer",
                RowSpacing = 10,
                ColumnSpacing = 10,
                Padding = 10,
                RowDefinitions =
                {
                    new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*") },
                    new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*") }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*") },
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*") }
                },
                BackgroundColor = (Color)Resources["MessagingPageSlideDrawerBackgroundColor"]
            };

            filterOptionsGrid = filterOptionsContainer;

            var filterTypeDescriptionLabel = new Label
            {
                Text = "Show Archived Conversations",
                Style = (Style)Resources["fieldLabelStyle"],
                TextColor = (Color)Resources["MessagingPageSlideDrawerTextColor"],
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            filterOptionsContainer.Children.Add(filterTypeDescriptionLabel, 0, 0);

            var filterTypeDescriptionSwitch = new Switch
            {
                Style = (Style)Resources["switchStyle"],
                AutomationId = "MessagingPage_ShowArchivedConversationsToggle",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            filterTypeDescriptionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ShowArchivedConversations"));

            filterOptionsContainer.Children.Add(filterTypeDescriptionSwitch, 1, 0);

            var unreadMessagesFilterTypeDescriptionLabel = new Label
            {
                Text = "Show Unread Messages Only",
                Style = (Style)Resources["fieldLabelStyle"],
                TextColor = (Color)Resources["MessagingPageSlideDrawerTextColor"],
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            filterOptionsContainer.Children.Add(unreadMessagesFilterTypeDescriptionLabel, 0, 1);

            var unreadMessagesFilterTypeDescriptionSwitch = new Switch
            {
                Style = (Style)Resources["switchStyle"],
                AutomationId = "MessagingPage_ShowUnreadMessagesOnlyToggle",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            unreadMessagesFilterTypeDescriptionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ShowUnreadMessagesOnly"));

            filterOptionsContainer.Children.Add(unreadMessagesFilterTypeDescriptionSwitch, 1, 1);

            filterOptions.DrawerContent = filterOptionsContainer;

            viewContainer.Children.Add(filterOptions);

            var messageContainer = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var noMatchesEmptyStateLabel = new Label
            {
                AutomationId = "MessagingPage_FilterEmptyStateLabel",
                Text = "No Matching Conversations Found",
                Style = (Style)Resources["filterEmptyStateLabel"]
            };

            noMatchesEmptyStateLabel.SetBinding(IsVisibleProperty, new Binding("ShowNoFilterMatchesText"));

            messageContainer.Children.Add(noMatchesEmptyStateLabel);

            // Empty state with no Messages
            var emptyState = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            emptyState.SetBinding(IsVisibleProperty, new Binding("ShowEmptyState"));

            var emptyStateIcon = new IconLabel
            {
                AutomationId = "MessagingPage_EmptyStateIcon",
                Text = "md-mail-outline",
                Style = (Style)Resources["largeIconLabelStyle"],
                TextColor = (Color)Resources["MediumGray"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            emptyStateIcon.SetBinding(IsVisibleProperty, new Binding("MessageListIsRefreshing", converter: (IValueConverter)Resources["booleanInverseConverter"]));

            emptyState.Children.Add(emptyStateIcon);

            var emptyStateLabel = new Label
            {
                AutomationId = "MessagingPage_EmptyStateLabel",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            emptyStateLabel.SetBinding(IsVisibleProperty, new Binding("MessageListIsRefreshing", converter: (IValueConverter)Resources["booleanInverseConverter"]));

            emptyStateLabel.FormattedText = new FormattedString();

            var emptyStateLabelSpanTitle = new Span
            {
                Text = "No Messages Found",
                Style = (Style)Resources["emptyStateTitleStyle"]
            };

            emptyStateLabel.FormattedText.Spans.Add(emptyStateLabelSpanTitle);
            emptyStateLabel.FormattedText.Spans.Add(new Span { Text = "\n" });

            var emptyStateLabelSpanSubTitle = new Span
            {
                Text = "Tap the \"+\" button below to start a conversation",
                Style = (Style)Resources["emptyStateSubTitleStyle"],
            };

            emptyStateLabel.FormattedText.Spans.Add(emptyStateLabelSpanSubTitle);

            emptyState.Children.Add(emptyStateLabel);

            var emptyStateRefreshButton = new Button
            {
                AutomationId = "MessagingPage_RefreshMessagesButton",
                Text =  "Refresh Messages",
                Style = (Style)Resources["buttonStyle"],
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Center
            };

            emptyStateRefreshButton.SetBinding(Button.CommandProperty, new Binding("RefreshMessagesCommand"));

            emptyStateRefreshButton.SetBinding(IsVisibleProperty, new Binding("MessageListIsRefreshing", converter: (IValueConverter)Resources["booleanInverseConverter"]));
            emptyState.Children.Add(emptyStateRefreshButton);

            var emptyStateRefreshingIndicator = new ActivityIndicator
            {
                AutomationId = "MessagingPage_RefreshingActivityIndicator",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            emptyStateRefreshingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("MessageListIsRefreshing"));

            emptyStateRefreshingIndicator.SetBinding(IsVisibleProperty, new Binding("MessageListIsRefreshing"));

            emptyState.Children.Add(emptyStateRefreshingIndicator);

            var emptyStateRefreshingLabel = new Label
            {
                AutomationId = "MessagingPage_RefreshingLabel",
                Text = "Loading Messages",
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            emptyStateRefreshingLabel.SetBinding(IsVisibleProperty, new Binding("MessageListIsRefreshing"));

            emptyState.Children.Add(emptyStateRefreshingLabel);

            messageContainer.Children.Add(emptyState);

            var list = new ExtendedListView
            {
                AutomationId = "MessagingPage_MessageGroupsList",
                SeparatorColor = Color.Gray,
                DisableSelectedItem = true,
                DisableiOSScrollsToTop = true,
                HasUnevenRows = true
            };

            list.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("DisplayedMessages"));

            list.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMessageGroupsList"));

            list.IsPullToRefreshEnabled = true;
            list.SetBinding(ListView.IsRefreshingProperty, new Binding("MessageListIsRefreshing"));

            list.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshMessagesCommand"));

            DataTemplate customCellTemplate = new DataTemplate(() =>
            {
                var rootContainer = new StackLayout
                {
                    Style = (Style)Resources["messageCellContainer"],

                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,

                    HorizontalOptions = LayoutOptions.FillAndExpand,

                    Triggers =
                    {
                        new DataTrigger(typeof(StackLayout))
                        {
                            Binding = new Binding("IsSelected"),
                            Value = true,
                            Setters = {
                                new Setter {Property = BackgroundColorProperty, Value = (Color) Resources["ThemeColorHighlight"] }
                            }
                        },
                    }
                };

                var cell = new ViewCell { View = rootContainer };

                // Context menu option
                cell.ContextActions.Add(new MenuItem
                {
                    AutomationId = "MessagingPage_ArchiveMessageGroupButton",
                    IconImageSource = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("ic_archive.xml"),
                    Text = "Archive"
                });

                cell.ContextActions[0].SetBinding(MenuItem.CommandParameterProperty, new Binding
                {
                    Path = "."
                });

                cell.ContextActions[0].SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.ArchiveMessageGroupCommand", source: this));

                var senderContainer = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 30 },
                        new RowDefinition { Height = 30 },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 30 },
                        new ColumnDefinition { Width = 30 },
                    },
                    RowSpacing = 0
                };

                // Sender label
                senderContainer.Children.Add(new Label
                {
                    Style = (Style)Resources["messageGroupLabel"],
                    Margin = new Thickness(5, 5, 5, 0)
                }, 0, 2, 0, 1);

                // Last message sent date
                senderContainer.Children.Add(new Label
                {
                    Style = (Style)Resources["messageGroupLabel"],
                    FontSize = 16
                }, 0, 1);

                senderContainer.Children.Add(new IconLabel
                {
                    Style = (Style)Resources["messageGroupAttachIcon"],
                    IsVisible = false
                }, 1, 1);

                var topBorder = new StackLayout
                {
                    Children =
                    {
                        senderContainer
                    }
                };

                if (Device.RuntimePlatform == Device.iOS)
                {
                    topBorder.SetDynamicResource(StackLayout.StyleProperty, "messageCellTopBorderContainerStyle");
                }

                rootContainer.Children.Add(topBorder);

                var detailsContainer = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 30 },
                        new RowDefinition { Height = 20 },
                        new RowDefinition { Height = 20 },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 210 },
                        new ColumnDefinition { Width = 90 },
                    },
                    RowSpacing = 0
                };

                // Message subject line label
                detailsContainer.Children.Add(new Label
                {
                    Style = (Style)Resources["messageGroupLabel"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(5, 0, 0, 0),
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                Style = (Style)Resources["messageCellSubjectSpan"]
                            },
                            new Span
                            {
                                Style = (Style)Resources["messageCellMessageSummarySpan"]
                            },
                        },
                    },
                }, 0, 2, 0, 1);

                var jobsContainer = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                        new ColumnDefinition()
                    },

                    ColumnSpacing = 5,
                    Margin = new Thickness(5, 0, 0, 0)
                };

                jobsContainer.Children.Add(new Label
                {
                    Text = "Jobs:",
                    Style = (Style)Resources["messageCardLabel"],
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                }, 0, 0);

                jobsContainer.Children.Add(new Label
                {
                    Style = (Style)Resources["messageCardLabel"],
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = 0,
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                }, 1, 0);

                detailsContainer.Children.Add(jobsContainer, 0, 1);

                detailsContainer.Children.Add(new Label
                {
                    Style = (Style)Resources["messageGroupLabel"],
                    VerticalOptions = LayoutOptions.End,
                    FontSize = 16,
                    Margin = new Thickness(5, 0, 0, 0)
                }, 0, 2);

                var messageCountContainer = new Grid
                {
                    Margin = new Thickness(5, 10),

                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.End,

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") }
                    }
                };

                messageCountContainer.Children.Add(new IconLabel
                {
                    Style = (Style)Resources["messageGroupMessagesIcon"],
                }, 0, 0);

                messageCountContainer.Children.Add(new Label
                {
                    Style = (Style)Resources["messageGroupLabel"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 16,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                }, 1, 0);

                detailsContainer.Children.Add(messageCountContainer, 1, 2);

                if (Device.RuntimePlatform == Device.iOS)
                {
                    detailsContainer.SetDynamicResource(StackLayout.StyleProperty, "messageCellDetailsContainerStyle");
                }

                rootContainer.Children.Add(detailsContainer);

                return cell;
            });

            list.ItemTemplate = new DataTemplate(new ConversationRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

            messageContainer.Children.Add(list);

            filterOptions.MainContent = messageContainer;

            // New conversation button
            var newConversationButton = new Button
            {
                AutomationId = "MessagingPage_NewConversationButton",
                Style = (Style)Resources["fabButtonStyle"]
            };

            Grid.SetRowSpan(newConversationButton, 3);

            newConversationButton.SetBinding(Button.CommandProperty, new Binding("NewMessageCommand"));

            viewContainer.Children.Add(newConversationButton);

            Content = viewContainer;
        }
    }
}
