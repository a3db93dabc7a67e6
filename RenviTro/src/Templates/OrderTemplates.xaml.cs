/*
 * Builds a resource dictionary of list-cell templates for order search results. The constructor
 * loads the XAML-defined resources first, then adds a merged theme, a boolean inverse converter
 * and four templates under string keys; one of these keys reuses the existing "OrderItemTemplate"
 * entry. Each code-built template is a DataTemplate wrapping a factory, so every cell gets a
 * freshly built view tree bound to its item's properties, or to the group's Key for headers. The
 * direct-hire and per-diem cells share one frame: a text column, a one-unit separator, and a
 * 50-unit column whose selected, unselected and disabled icons swap through the IsSelected and
 * IsDisabled bindings. Resources are looked up in this dictionary first and in the application's
 * resources second.
 */
using System.Collections.Generic;
using Favorite.Platform.Controls;
using RenviTro.Converters;
using RenviTro.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OrderTemplates : ResourceDictionary
{
    public OrderTemplates()
    {
        // Must run before InitializeCodeTemplates, because that method reads
        // this["OrderItemTemplate"] through the indexer. The indexer throws KeyNotFoundException
        // unless the key is already in the dictionary, and InitializeComponent is what fills it
        // from the XAML.
        InitializeComponent();
        InitializeCodeTemplates();
    }

    private void InitializeCodeTemplates()
    {
        // The theme is merged before any template factory runs, so lookups through this[...] and
        // TryGetValue can also find keys the theme defines.
        MergedDictionaries.Add(new StandardTheme());
        // Registered here so that FindResource and FindStaticResource find it in this dictionary
        // while cells are built. Add throws ArgumentException on a duplicate key, so this method
        // may run only once per instance.
        Add("BooleanInverseConverter", new BooleanInverseConverter());
        // DataTemplate(Func<object>) calls the factory each time a cell is created, so no view
        // object is shared between rows.
        Add("MatchesGroupHeaderTemplate", new DataTemplate(CreateMatchesGroupHeader));
        Add("PerDiemOrderTemplate", new DataTemplate(CreatePerDiemOrderCell));
        Add("DirectHireOrderTemplate", new DataTemplate(CreateDirectHireOrderCell));
        // Stores the same template object under a second key, so contract orders render exactly
        // like items that use OrderItemTemplate.
        Add("ContractOrderTemplate", this["OrderItemTemplate"]);
    }

    /// <summary>
    /// Builds a group-header cell. Every binding path starts with Key, so the binding context must
    /// be a group object whose Key exposes StartDateText, AvailabilityText and
    /// ShowAvailabilityText.
    /// </summary>
    private object CreateMatchesGroupHeader()
    {
        // StartAndExpand lets this label take the spare width, which pushes the End-aligned
        // availability label to the right edge.
        var startDateLabel = new Label
        {
            TextColor = (Color)this["LightColorText"],
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        startDateLabel.SetBinding(Label.TextProperty, "Key.StartDateText");

        var availabilityLabel = new Label
        {
            TextColor = (Color)this["LightColorText"],
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center
        };
        availabilityLabel.SetBinding(Label.TextProperty, "Key.AvailabilityText");
        // When ShowAvailabilityText is false, the label is hidden and the start date sits alone in
        // the row.
        availabilityLabel.SetBinding(VisualElement.IsVisibleProperty, "Key.ShowAvailabilityText");

        var header = new StackLayout
        {
            Spacing = 0,
            Padding = new Thickness(15, 10, 10, 10),
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            BackgroundColor = (Color)this["MatchesGroupHeader"],
            AutomationId = "SearchResults_GroupHeader"
        };
        header.Children.Add(startDateLabel);
        header.Children.Add(availabilityLabel);

        return new ViewCell { View = header };
    }

    private object CreatePerDiemOrderCell()
    {
        // Passing this as the only parent makes FindStaticResource search this dictionary before
        // the application resources.
        return new PerDiemOrderCellTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate();
    }

    /// <summary>
    /// Builds one direct-hire row bound to an order item's properties. Every call returns a new
    /// cell, because this method is the factory behind DirectHireOrderTemplate.
    /// </summary>
    internal TransparentViewCell CreateDirectHireOrderCell () {
        var cell = new TransparentViewCell();

        // The casts in this method throw InvalidCastException if a key holds a value of another
        // type, for example a Style key that does not hold a Style.
        var container = new Grid {
            Style = (Style)FindResource("orderTemplateContainerGrid"),
            AutomationId = "SearchResults_DirectHireItem"
        };

        // Selected rows take the MatchesSelected background. The value is looked up once here and
        // stays fixed for this cell.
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
        // DynamicResource keeps the disabled background tied to the DisabledLightGreyColor key, so
        // a later change to that resource also updates existing cells.
        disabledTrigger.Setters.Add(new Setter {
            Property = VisualElement.BackgroundColorProperty,
            Value = new DynamicResource("DisabledLightGreyColor")
        });
        container.Triggers.Add(disabledTrigger);

        // Three columns: the text takes whatever width is left after the 1-unit separator column,
        // the 50-unit icon column and any column spacing.
        container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        container.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
        container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

        var details = new StackLayout {
            Spacing = 3,
            Padding = new Thickness(0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        // Only the column is set; the row defaults to 0, which is the single star row.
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
        // The reason text appears only for disabled orders.
        disabledReasonLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDisabled"));
        details.Children.Add(disabledReasonLabel);

        container.Children.Add(details);

        // A 1-unit BoxView in column 1 spans the row height and draws the vertical divider. Its
        // colour is cast to Color, so the Gray key must hold a Color.
        var separator = new BoxView {
            WidthRequest = 1,
            Opacity = 0.5,
            BackgroundColor = (Color)FindResource("Gray")
        };
        Grid.SetColumn(separator, 1);
        container.Children.Add(separator);

        var selectionGrid = new Grid();
        Grid.SetColumn(selectionGrid, 2);
        // The selection icons show only while IsDisabled is false, through the inverse converter.
        // disabledGrid below sits in the same column with the opposite binding, so each grid
        // replaces the other.
        selectionGrid.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("IsDisabled", converter: (IValueConverter)FindResource("BooleanInverseConverter")));

        var uncheckedImage = new Image {
            Source = ImageSource.FromFile("ic_checked_grey"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        // The grey and green ticks share one cell. Because they are bound to IsSelected and its
        // inverse, only one shows for a boolean value.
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

        var disabledGrid = new Grid();
        Grid.SetColumn(disabledGrid, 2);
        // Shown only for disabled orders, in place of the selection icons.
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
    /// Resolves a key from this dictionary first and otherwise from the application resources.
    /// Unlike FindStaticResource, a missing key surfaces as the application indexer's
    /// KeyNotFoundException. A null Application.Current throws NullReferenceException.
    /// </summary>
    private object FindResource (string key) {
        if (TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }

    private sealed partial class PerDiemOrderCellTemplate {
        
        /// <summary>
        /// FindStaticResource searches these sources in order. An entry may be a ResourceDictionary
        /// or a VisualElement whose Resources are used; any other object is skipped. The array must
        /// be set before LoadDataTemplate runs, because foreach over null throws.
        /// </summary>
        internal object[] parentValues;
        /// <summary>
        /// The owning dictionary, set by CreatePerDiemOrderCell together with parentValues.
        /// </summary>
        internal OrderTemplates root;
        
        /// <summary>
        /// Builds one per-diem row with the same frame, triggers and icons as
        /// CreateDirectHireOrderCell, but with a richer text column. It is called anew for every
        /// cell.
        /// </summary>
        internal object LoadDataTemplate() {
            TransparentViewCell cell = new TransparentViewCell();

            Grid containerGrid = new Grid();
            containerGrid.Style = (Style)FindStaticResource("orderTemplateContainerGrid");
            containerGrid.AutomationId = "SearchResults_PerDiemItem";

            DataTrigger selectedTrigger = new DataTrigger(typeof(Grid));
            selectedTrigger.Binding = new Binding("IsSelected");
            selectedTrigger.Value = "true";
            selectedTrigger.Setters.Add(new Setter {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindStaticResource("MatchesSelected")
            });
            containerGrid.Triggers.Add(selectedTrigger);

            DataTrigger disabledTrigger = new DataTrigger(typeof(Grid));
            disabledTrigger.Binding = new Binding("IsDisabled");
            disabledTrigger.Value = "true";
            disabledTrigger.Setters.Add(new Setter {
                Property = VisualElement.BackgroundColorProperty,
                Value = new DynamicResource("DisabledLightGreyColor")
            });
            containerGrid.Triggers.Add(disabledTrigger);

            containerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            // TEXT COLUMN
            StackLayout textColumn = new StackLayout {
                Spacing = 3,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(textColumn, 0);

            Label bestMatchLabel = new Label {
                Text = "Best Match",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            // The size is taken from the label instance, so the platform's medium size for Label
            // applies.
            bestMatchLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, bestMatchLabel);
            bestMatchLabel.TextColor = (Color)FindStaticResource("PrimaryColor");
            // Only the best-matching order shows this heading.
            bestMatchLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBestMatchingOrder"));
            textColumn.Children.Add(bestMatchLabel);

            // Zero spacing lets the start and end labels read as one range. Under a US culture,
            // start 9:00 and end 17:00 format as "9:00 AM" and " - 5:00 PM", which display
            // together as "9:00 AM - 5:00 PM".
            StackLayout timeRow = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            Label startLabel = new Label();
            startLabel.Style = (Style)FindStaticResource("orderTemplateLabelMediumDarkText");
            startLabel.FontAttributes = FontAttributes.Bold;
            startLabel.VerticalOptions = LayoutOptions.End;
            startLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", stringFormat: "{0:t}"));
            timeRow.Children.Add(startLabel);

            Label endLabel = new Label();
            endLabel.Style = (Style)FindStaticResource("orderTemplateLabelMediumDarkText");
            endLabel.FontAttributes = FontAttributes.Bold;
            endLabel.VerticalOptions = LayoutOptions.End;
            endLabel.SetBinding(Label.TextProperty, new Binding("EndDateTime", stringFormat: " - {0:t}"));
            timeRow.Children.Add(endLabel);

            Label distanceLabel = new Label();
            distanceLabel.Style = (Style)FindStaticResource("orderTemplateLabelSmallGrayText");
            distanceLabel.VerticalOptions = LayoutOptions.End;
            distanceLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            // EndAndExpand pushes the distance to the row's right end. The "#.00" format rounds to
            // two decimals and drops a leading zero: 3.456 shows as "3.46 mi", and 0.5 shows as
            // ".50 mi".
            distanceLabel.SetBinding(Label.TextProperty, new Binding("WorksiteDistance", stringFormat: "{0:#.00} mi"));
            timeRow.Children.Add(distanceLabel);

            textColumn.Children.Add(timeRow);

            Label worksiteNameLabel = new Label();
            worksiteNameLabel.Style = (Style)FindStaticResource("orderTemplateLabelMediumDarkText");
            worksiteNameLabel.VerticalOptions = LayoutOptions.Center;
            worksiteNameLabel.SetBinding(Label.TextProperty, new Binding("WorksiteName"));
            textColumn.Children.Add(worksiteNameLabel);

            Label worksiteAddressLabel = new Label();
            worksiteAddressLabel.Style = (Style)FindStaticResource("orderTemplateLabelSmallGrayText");
            worksiteAddressLabel.VerticalOptions = LayoutOptions.Center;
            worksiteAddressLabel.SetBinding(Label.TextProperty, new Binding("WorksiteAddress"));
            // The address line appears only when ShowWorksiteAddress is true.
            worksiteAddressLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowWorksiteAddress"));
            textColumn.Children.Add(worksiteAddressLabel);

            StackLayout areaRow = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            Label areaLabel = new Label();
            areaLabel.Style = (Style)FindStaticResource("orderTemplateLabelSmallGrayText");
            areaLabel.VerticalOptions = LayoutOptions.Center;
            areaLabel.SetBinding(Label.TextProperty, new Binding("AreaName"));
            areaRow.Children.Add(areaLabel);

            Label classLabel = new Label();
            classLabel.Style = (Style)FindStaticResource("orderTemplateLabelSmallGrayText");
            classLabel.VerticalOptions = LayoutOptions.Center;
            // The leading slash joins both labels as "AreaName/ClassName" with no gap, because
            // areaRow has zero spacing.
            classLabel.SetBinding(Label.TextProperty, new Binding("ClassName", stringFormat: "/{0}"));
            areaRow.Children.Add(classLabel);

            textColumn.Children.Add(areaRow);

            Label hourlyRateLabel = new Label();
            hourlyRateLabel.Style = (Style)FindStaticResource("orderTemplateLabelSmallGrayText");
            hourlyRateLabel.VerticalOptions = LayoutOptions.Center;
            // {0:C} formats the value as currency for the current culture, so 18.5 becomes
            // "$18.50/hr" under en-US. ShowHourlyRate hides the whole line.
            hourlyRateLabel.SetBinding(Label.TextProperty, new Binding("HourlyRate", stringFormat: "{0:C}/hr"));
            hourlyRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowHourlyRate"));
            textColumn.Children.Add(hourlyRateLabel);

            Label commentLabel = new Label();
            commentLabel.Style = (Style)FindStaticResource("orderTemplateLabelSmallGrayText");
            commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
            commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowComment"));
            textColumn.Children.Add(commentLabel);

            Label disabledReasonLabel = new Label();
            disabledReasonLabel.Style = (Style)FindStaticResource("orderTemplateLabelMicroRedText");
            disabledReasonLabel.SetBinding(Label.TextProperty, new Binding("DisabledReason"));
            disabledReasonLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDisabled"));
            textColumn.Children.Add(disabledReasonLabel);

            containerGrid.Children.Add(textColumn);

            // Separating line
            BoxView separator = new BoxView {
                WidthRequest = 1,
                Opacity = 0.5
            };
            Grid.SetColumn(separator, 1);
            separator.BackgroundColor = (Color)FindStaticResource("Gray");
            containerGrid.Children.Add(separator);

            // Right Column
            Grid selectionColumn = new Grid();
            Grid.SetColumn(selectionColumn, 2);
            selectionColumn.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDisabled",
                converter: (IValueConverter)FindStaticResource("BooleanInverseConverter")));

            // Assigning a string uses ImageSource's implicit conversion, which gives a file source
            // for a name that is not an absolute URI, as ImageSource.FromFile does in the
            // direct-hire cell.
            Image uncheckedImage = new Image {
                Source = "ic_checked_grey",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            uncheckedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected",
                converter: (IValueConverter)FindStaticResource("BooleanInverseConverter")));
            selectionColumn.Children.Add(uncheckedImage);

            Image checkedImage = new Image {
                Source = "ic_checked_green",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            checkedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            selectionColumn.Children.Add(checkedImage);

            containerGrid.Children.Add(selectionColumn);

            Grid disabledColumn = new Grid();
            Grid.SetColumn(disabledColumn, 2);
            disabledColumn.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDisabled"));

            Image clearImage = new Image {
                Source = "ic_clear_orgage",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            disabledColumn.Children.Add(clearImage);

            containerGrid.Children.Add(disabledColumn);

            cell.View = containerGrid;
            return cell;
        }

        /// <summary>
        /// Walks parentValues in order and returns the first match, then tries
        /// Application.Current's resources, skipping them when there is no current application. If
        /// nothing matches, it throws KeyNotFoundException naming the key, so a misspelt key fails
        /// while the cell is built rather than yielding null.
        /// </summary>
        private object FindStaticResource(string key) {
            foreach (object parent in parentValues) {
                ResourceDictionary resources = parent as ResourceDictionary;
                if (resources == null && parent is VisualElement element)
                    resources = element.Resources;
                if (resources != null && resources.TryGetValue(key, out object value))
                    return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                return applicationValue;
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}
