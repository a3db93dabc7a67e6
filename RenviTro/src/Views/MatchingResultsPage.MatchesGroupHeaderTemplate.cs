/*
 * Builds the header row for each group of matching results: a template factory creates a coloured
 * horizontal bar whose left label shows the group's start date and whose right label shows
 * availability text, both bound through the group's Key object.
 */
using RenviTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    public partial class MatchingResultsPage : ContentPage
    {
        public MatchingResultsPage()
        {
            InitializeComponent();

        }

        private MatchingResultsPage MatchResultsPage;

        /// <summary>
        /// Expression-bodied, so each read returns a new DataTemplate, and its lambda runs once per
        /// header cell created.
        /// </summary>
        private DataTemplate MatchesGroupHeaderTemplate => new DataTemplate(() =>
        {
            var header = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(15, 10, 10, 10),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = (Color)GetStaticResource("MatchesGroupHeader")
            };

            // StartAndExpand lets this label take the spare width, pushing the availability label
            // to the right edge.
            var startDateLabel = new Label
            {
                TextColor = (Color)GetStaticResource("LightColorText"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // Paths start at Key, so the cell's binding context must expose a Key with these
            // properties, or the label stays empty without an error.
            startDateLabel.SetBinding(Label.TextProperty, "Key.StartDateText");
            header.Children.Add(startDateLabel);

            var availabilityLabel = new Label
            {
                TextColor = (Color)GetStaticResource("LightColorText"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            availabilityLabel.SetBinding(Label.TextProperty, "Key.AvailabilityText");
            // When ShowAvailabilityText is false the label is hidden and the date label fills the
            // row.
            availabilityLabel.SetBinding(VisualElement.IsVisibleProperty, "Key.ShowAvailabilityText");
            header.Children.Add(availabilityLabel);

            return new ViewCell { View = header };
        });
    }
}
