using RenviTro.Converters;
using RenviTro.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OrderTemplates : ResourceDictionary
{
    public OrderTemplates()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The theme is merged first so the this["LightColorText"] and this["MatchesGroupHeader"]
    /// lookups find it. A missing key throws, and a value that is not a Color fails the cast.
    /// </summary>
    private void InitializeComponent()
    {
        MergedDictionaries.Add(new StandardTheme());
        Add("BooleanInverseConverter", new BooleanInverseConverter());
        Add("MatchesGroupHeaderTemplate", new DataTemplate(CreateMatchesGroupHeader));
        Add("PerDiemOrderTemplate", new DataTemplate(CreatePerDiemOrderCell));
        Add("DirectHireOrderTemplate", new DataTemplate(CreateDirectHireOrderCell));
        Add("ContractOrderTemplate", new DataTemplate(CreateContractOrderCell));
    }

    /// <summary>
    /// Builds one header per group. The "Key." paths expect the binding context to be a group whose
    /// Key carries the header texts.
    /// </summary>
    private object CreateMatchesGroupHeader()
    {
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
        // When hidden, only the date shows. Its StartAndExpand otherwise pushes the availability
        // text to the right edge.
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
}
