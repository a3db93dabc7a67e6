using System.Collections.Generic;
using Favorite.Platform.Controls;
using Plugin.Iconize;
using Xamarin.Forms;

namespace RenviTro.Templates
{
    public partial class ProfileCreationTemplates : ResourceDictionary
    {
        private sealed partial class lg
        {
            /// <summary>
            /// Builds the specialties step of the profile wizard in code, returning a new scroll
            /// view each time it is called. Every FindStaticResource call throws if its key is
            /// missing, so one missing resource makes the whole template fail to load.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ExtendedScrollView scrollView = new ExtendedScrollView();
                scrollView.Style = (Style)FindStaticResource("profileItemScrollView");

                Grid grid = new Grid();
                grid.Style = (Style)FindStaticResource("profileItemGridStyle");

                IconLabel headerIcon = new IconLabel();
                // Rows 0 to 3 hold the icon, title, subtitle and data area in that order. The row
                // definitions themselves come from profileItemGridStyle.
                headerIcon.SetValue(Grid.RowProperty, 0);
                headerIcon.Text = "md-account-circle";
                headerIcon.HorizontalOptions = LayoutOptions.Center;
                headerIcon.VerticalOptions = LayoutOptions.Center;
                headerIcon.Style = (Style)FindStaticResource("profileWizardIconStyle");
                grid.Children.Add(headerIcon);

                Label titleLabel = new Label();
                titleLabel.SetValue(Grid.RowProperty, 1);
                titleLabel.Text = "Specialties";
                titleLabel.Style = (Style)FindStaticResource("profileItemTitle");
                grid.Children.Add(titleLabel);

                Label subTitleLabel = new Label();
                subTitleLabel.SetValue(Grid.RowProperty, 2);
                subTitleLabel.Text = "Tell us what makes you special...";
                subTitleLabel.Style = (Style)FindStaticResource("profileItemSubTitle");
                grid.Children.Add(subTitleLabel);

                StackLayout dataContainer = new StackLayout();
                dataContainer.SetValue(Grid.RowProperty, 3);
                dataContainer.Style = (Style)FindStaticResource("profileItemDataContainer");
                // Shown only when IsLoading is false. loadingContainer sits in the same grid row 3
                // with the opposite binding, so exactly one of the two is visible at a time.
                dataContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsLoading", converter: (IValueConverter)FindStaticResource("booleanInverseConverter")));

                Label disciplineLabel = new Label();
                disciplineLabel.Text = "Discipline/Degree";
                disciplineLabel.Style = (Style)FindStaticResource("profileItemFieldLabel");
                dataContainer.Children.Add(disciplineLabel);

                StackLayout disciplineRow = new StackLayout();
                disciplineRow.Style = (Style)FindStaticResource("profileItemDataContainerRow");
                TapGestureRecognizer disciplineTap = new TapGestureRecognizer();
                // The command comes from the binding context, so tapping anywhere in the row opens
                // the picker. If the context has no such command, taps do nothing.
                disciplineTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenClassificationsModalCommand"));
                disciplineRow.GestureRecognizers.Add(disciplineTap);

                IconLabel disciplineIcon = new IconLabel();
                disciplineIcon.Text = "md-add-circle";
                disciplineIcon.HorizontalOptions = LayoutOptions.Center;
                disciplineIcon.VerticalOptions = LayoutOptions.Start;
                disciplineIcon.Style = (Style)FindStaticResource("iconLabelStyle");
                // An explicit value takes precedence over any colour set by iconLabelStyle.
                disciplineIcon.TextColor = (Color)FindStaticResource("SecondaryColor");
                disciplineRow.Children.Add(disciplineIcon);

                Label disciplineValue = new Label();
                disciplineValue.SetBinding(Label.TextProperty, new Binding("SelectedClassificationsText"));
                // Sets the baseline that the trigger's Italic setter temporarily overrides.
                // Without it, the non-italic state would depend on whatever the style gives.
                disciplineValue.FontAttributes = FontAttributes.None;
                disciplineValue.FontSize = (double)FindStaticResource("mediumFont");
                disciplineValue.HorizontalOptions = LayoutOptions.Start;
                disciplineValue.VerticalOptions = LayoutOptions.Center;
                DataTrigger disciplineTrigger = new DataTrigger(typeof(Label));
                disciplineTrigger.Binding = new Binding("ClassificationsSelected");
                // While ClassificationsSelected matches "False", the label is italic. When it
                // stops matching, the setter is removed and the label goes back to the
                // FontAttributes.None set above.
                disciplineTrigger.Value = "False";
                disciplineTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
                disciplineValue.Triggers.Add(disciplineTrigger);
                disciplineRow.Children.Add(disciplineValue);
                dataContainer.Children.Add(disciplineRow);

                Label specialtiesLabel = new Label();
                specialtiesLabel.Text = "Specialties";
                specialtiesLabel.Style = (Style)FindStaticResource("profileItemFieldLabel");
                dataContainer.Children.Add(specialtiesLabel);

                StackLayout specialtiesRow = new StackLayout();
                specialtiesRow.Style = (Style)FindStaticResource("profileItemDataContainerRow");
                TapGestureRecognizer specialtiesTap = new TapGestureRecognizer();
                specialtiesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenSpecialtiesModalCommand"));
                specialtiesRow.GestureRecognizers.Add(specialtiesTap);

                IconLabel specialtiesIcon = new IconLabel();
                specialtiesIcon.Text = "md-add-circle";
                specialtiesIcon.HorizontalOptions = LayoutOptions.Center;
                specialtiesIcon.VerticalOptions = LayoutOptions.Start;
                specialtiesIcon.Style = (Style)FindStaticResource("iconLabelStyle");
                specialtiesIcon.TextColor = (Color)FindStaticResource("SecondaryColor");
                specialtiesRow.Children.Add(specialtiesIcon);

                Label specialtiesValue = new Label();
                specialtiesValue.SetBinding(Label.TextProperty, new Binding("SelectedAreasText"));
                specialtiesValue.FontAttributes = FontAttributes.None;
                specialtiesValue.FontSize = (double)FindStaticResource("mediumFont");
                specialtiesValue.HorizontalOptions = LayoutOptions.Start;
                specialtiesValue.VerticalOptions = LayoutOptions.Center;
                DataTrigger specialtiesTrigger = new DataTrigger(typeof(Label));
                specialtiesTrigger.Binding = new Binding("AreasSelected");
                // Same rule as the discipline field: italic while AreasSelected matches "False",
                // plain otherwise.
                specialtiesTrigger.Value = "False";
                specialtiesTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
                specialtiesValue.Triggers.Add(specialtiesTrigger);
                specialtiesRow.Children.Add(specialtiesValue);
                dataContainer.Children.Add(specialtiesRow);

                grid.Children.Add(dataContainer);

                StackLayout loadingContainer = new StackLayout();
                // Row 3 is shared with dataContainer on purpose. The two swap places through their
                // opposite IsLoading bindings.
                loadingContainer.SetValue(Grid.RowProperty, 3);
                loadingContainer.HorizontalOptions = LayoutOptions.CenterAndExpand;
                loadingContainer.VerticalOptions = LayoutOptions.CenterAndExpand;
                loadingContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));

                ActivityIndicator loadingIndicator = new ActivityIndicator();
                // IsRunning is bound as well as the container's visibility, so the spinner stops
                // animating when it is hidden.
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                loadingContainer.Children.Add(loadingIndicator);

                Label loadingLabel = new Label();
                loadingLabel.Text = "Loading Specialties";
                loadingLabel.Style = (Style)FindStaticResource("profileItemSubTitle");
                loadingContainer.Children.Add(loadingLabel);

                grid.Children.Add(loadingContainer);

                scrollView.Content = grid;
                return scrollView;
            }

            /// <summary>
            /// Resolves a key the way a StaticResource would. The parent dictionaries are searched
            /// first, then the application resources. A missing key throws KeyNotFoundException.
            /// The callers' casts throw if the stored value has a different type, for example a
            /// non-double "mediumFont".
            /// </summary>
            private object FindStaticResource(string key)
            {
                // The first dictionary that holds the key wins, so a parent entry shadows an
                // application-level entry with the same key. Parents that are not
                // ResourceDictionary instances are skipped.
                foreach (object parent in parentValues)
                {
                    ResourceDictionary resources = parent as ResourceDictionary;
                    if (resources != null && resources.TryGetValue(key, out object value))
                        return value;
                }

                // Application.Current and its Resources can be null, for example before the app is
                // set up. In that case the lookup falls through to the exception.
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
