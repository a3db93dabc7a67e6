using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class OrderTemplates : ResourceDictionary {
        public OrderTemplates () { InitializeComponent(); }

        /// <summary>
        /// Builds a new cell tree on every call, with all bindings resolved against the cell's
        /// BindingContext, which is expected to expose IsSelected, IsDisabled and the text
        /// properties.
        /// </summary>
        internal TransparentViewCell CreateDirectHireItemCell () {
            var cell = new TransparentViewCell();

            var container = new Grid {
                Style = (Style)FindResource("orderTemplateContainerGrid"),
                AutomationId = "SearchResults_DirectHireItem"
            };

            // The selected and disabled triggers both set BackgroundColor on the same grid.
            var selectedTrigger = new DataTrigger(typeof(Grid)) {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            selectedTrigger.Setters.Add(new Setter {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("MatchesSelected")
            });
            container.Triggers.Add(selectedTrigger);

            var disabledTrigger = new DataTrigger(typeof(Grid)) {
                Binding = new Binding("IsDisabled"),
                Value = "true"
            };
            // The disabled background is a DynamicResource, so it follows later changes to that
            // key. The selected background is read once, when the cell is built.
            disabledTrigger.Setters.Add(new Setter {
                Property = VisualElement.BackgroundColorProperty,
                Value = new DynamicResource("DisabledLightGreyColor")
            });
            container.Triggers.Add(disabledTrigger);

            container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The middle column is 1 unit wide to hold the separator, and the last column is a
            // fixed 50 units for the icons. Details take the rest of the width.
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            var details = new StackLayout {
                Spacing = 3,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(details, 0);

            var worksiteLabel = new Label {
                Style = (Style)FindResource("orderTemplateLabelMediumDarkText"),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            worksiteLabel.SetBinding(Label.TextProperty, new Binding("WorksiteCityState"));
            details.Children.Add(worksiteLabel);

            var positionLabel = new Label {
                Style = (Style)FindResource("orderTemplateLabelMediumDarkText"),
                VerticalOptions = LayoutOptions.Center
            };
            positionLabel.SetBinding(Label.TextProperty, new Binding("PositionType"));
            details.Children.Add(positionLabel);

            var classLabel = new Label {
                Style = (Style)FindResource("orderTemplateLabelSmallGrayText"),
                VerticalOptions = LayoutOptions.Center
            };
            classLabel.SetBinding(Label.TextProperty, new Binding("ClassName"));
            details.Children.Add(classLabel);

            var areaLabel = new Label {
                Style = (Style)FindResource("orderTemplateLabelSmallGrayText"),
                VerticalOptions = LayoutOptions.Center
            };
            areaLabel.SetBinding(Label.TextProperty, new Binding("AreaName"));
            details.Children.Add(areaLabel);

            var disabledReasonLabel = new Label {
                Style = (Style)FindResource("orderTemplateLabelMicroRedText")
            };
            disabledReasonLabel.SetBinding(Label.TextProperty, new Binding("DisabledReason"));
            // The red reason line is only shown while the order is disabled, so enabled orders
            // keep four lines.
            disabledReasonLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDisabled"));
            details.Children.Add(disabledReasonLabel);

            container.Children.Add(details);

            // The separator's width matches the 1-unit column it sits in.
            var separator = new BoxView {
                WidthRequest = 1,
                Opacity = 0.5,
                BackgroundColor = (Color)FindResource("Gray")
            };
            Grid.SetColumn(separator, 1);
            container.Children.Add(separator);

            // The selection icons and the clear icon share column 2. They are toggled by
            // IsDisabled and its inverse, so exactly one of the two grids shows at a time.
            var selectionGrid = new Grid();
            Grid.SetColumn(selectionGrid, 2);
            selectionGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsDisabled", converter: (IValueConverter)FindResource("BooleanInverseConverter")));

            var uncheckedImage = new Image {
                Source = ImageSource.FromFile("ic_checked_grey"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The grey and green checks show on opposite values of IsSelected, so only one image
            // is visible while the order is enabled.
            uncheckedImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsSelected", converter: (IValueConverter)FindResource("BooleanInverseConverter")));
            selectionGrid.Children.Add(uncheckedImage);

            var checkedImage = new Image {
                Source = ImageSource.FromFile("ic_checked_green"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            checkedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            selectionGrid.Children.Add(checkedImage);

            container.Children.Add(selectionGrid);

            // The clear icon carries no binding of its own. Its visibility comes only from this
            // grid.
            var disabledGrid = new Grid();
            Grid.SetColumn(disabledGrid, 2);
            disabledGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDisabled"));

            var clearImage = new Image {
                Source = ImageSource.FromFile("ic_clear_orgage"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            disabledGrid.Children.Add(clearImage);

            container.Children.Add(disabledGrid);

            cell.View = container;
            return cell;
        }

        /// <summary>
        /// Looks up this dictionary first, then the application's resources. A key found in neither
        /// makes the application indexer throw, and the casts at the call sites throw if the stored
        /// value has another type.
        /// </summary>
        private object FindResource (string key) {
            if (TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
