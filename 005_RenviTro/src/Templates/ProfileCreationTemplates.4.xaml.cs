using System.Collections.Generic;
using Favorite.Platform.Controls;
using Plugin.Iconize;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileCreationTemplates : ResourceDictionary
    {
        public ProfileCreationTemplates()
        {
            InitializeComponent();
        }

        private sealed partial class LocationPreferencesTemplate
        {
            /// <summary>
            /// Builds the location-preferences page in code: a four-row grid whose fourth row holds
            /// both the choice list and the loading panel, only one of which is visible at a time.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ExtendedScrollView
                {
                    Style = (Style)FindResource("profileItemScrollView")
                };

                var grid = new Grid
                {
                    Style = (Style)FindResource("profileItemGridStyle")
                };

                var wizardIcon = new IconLabel
                {
                    Text = "md-account-circle",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)FindResource("profileWizardIconStyle")
                };
                Grid.SetRow(wizardIcon, 0);
                grid.Children.Add(wizardIcon);

                var titleLabel = new Label
                {
                    Text = "Where would you like to work?",
                    Style = (Style)FindResource("profileItemTitle")
                };
                Grid.SetRow(titleLabel, 1);
                grid.Children.Add(titleLabel);

                var subTitleLabel = new Label
                {
                    Text = "Select where you would like to work...",
                    Style = (Style)FindResource("profileItemSubTitle")
                };
                Grid.SetRow(subTitleLabel, 2);
                grid.Children.Add(subTitleLabel);

                var dataContainer = new StackLayout
                {
                    Style = (Style)FindResource("profileItemDataContainer")
                };
                Grid.SetRow(dataContainer, 3);
                // The choice list is shown only while IsLoading is false, through the inverse
                // converter; the loading panel below binds the same flag directly, so the two
                // never show together.
                dataContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsLoading", converter: (IValueConverter)FindResource("booleanInverseConverter")));

                // Each call adds a field label and a tappable row; the three calls differ only in
                // their binding paths, which must match property names on the binding context or
                // the rows stay blank and do nothing.
                AddLocationChoice(dataContainer, "First Choice", "OpenFirstLocationModalCommand",
                    "DefaultFirstLocationText", "FirstLocationPreference.Text", "FirstLocationSelected");
                AddLocationChoice(dataContainer, "Second Choice", "OpenSecondLocationModalCommand",
                    "DefaultSecondLocationText", "SecondLocationPreference.Text", "SecondLocationSelected");
                AddLocationChoice(dataContainer, "Third Choice", "OpenThirdLocationModalCommand",
                    "DefaultThirdLocationText", "ThirdLocationPreference.Text", "ThirdLocationSelected");

                grid.Children.Add(dataContainer);

                var loadingContainer = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Shares row 3 with the choice list; the two panels overlap, and their opposite
                // IsVisible bindings keep only one on screen.
                Grid.SetRow(loadingContainer, 3);
                loadingContainer.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

                var activityIndicator = new ActivityIndicator();
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
                loadingContainer.Children.Add(activityIndicator);

                loadingContainer.Children.Add(new Label
                {
                    Text = "Loading Locations",
                    Style = (Style)FindResource("profileItemSubTitle")
                });

                grid.Children.Add(loadingContainer);

                scrollView.Content = grid;
                return scrollView;
            }

            /// <summary>
            /// All path arguments are binding paths resolved against the inherited binding context,
            /// not literal text; only the title is shown as given.
            /// </summary>
            private void AddLocationChoice(StackLayout container, string title, string commandPath,
                string defaultTextPath, string preferenceTextPath, string selectedPath)
            {
                container.Children.Add(new Label
                {
                    Text = title,
                    Style = (Style)FindResource("profileItemFieldLabel")
                });

                var row = new StackLayout
                {
                    Style = (Style)FindResource("profileItemDataContainerRow")
                };

                var tapGesture = new TapGestureRecognizer();
                // The whole row is the tap target, so tapping the icon or either label runs the
                // command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                row.GestureRecognizers.Add(tapGesture);

                row.Children.Add(new IconLabel
                {
                    Text = "md-add-circle",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)FindResource("iconLabelStyle"),
                    TextColor = (Color)FindResource("SecondaryColor")
                });

                var defaultLabel = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    FontSize = (double)FindResource("mediumFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // The prompt and the chosen text sit side by side in one row; binding both
                // IsVisible values to the same flag, one inverted, means exactly one of them
                // shows.
                defaultLabel.SetBinding(Label.TextProperty, defaultTextPath);
                defaultLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(selectedPath, converter: (IValueConverter)FindResource("booleanInverseConverter")));
                row.Children.Add(defaultLabel);

                var preferenceLabel = new Label
                {
                    FontAttributes = FontAttributes.None,
                    FontSize = (double)FindResource("mediumFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                preferenceLabel.SetBinding(Label.TextProperty, preferenceTextPath);
                preferenceLabel.SetBinding(VisualElement.IsVisibleProperty, selectedPath);
                row.Children.Add(preferenceLabel);

                container.Children.Add(row);
            }

            /// <summary>
            /// Looks a key up in each entry of parentValues in turn, then in the application
            /// resources, and returns the first match, so a nearer dictionary hides an
            /// application-wide value with the same key.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    // An entry may itself be a dictionary or an element that carries one; entries
                    // that are neither, or elements with no resources, are skipped.
                    ResourceDictionary resources = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out object value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;

                // A missing key stops template creation here rather than leaving a control
                // unstyled; the casts at each call site also throw if a value has the wrong type.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
