/*
 * Builds, in code, the list cell for a contract order match: a date header above a grid that holds
 * the order details, a thin divider and a status icon, all bound to properties of the cell's
 * binding context. Styles, colors and the converter are fetched by key through
 * GetMatchTemplateResource, which checks the page's resources before the application's.
 * WasBookingError drives both a background trigger on the grid and which of two icons is shown.
 */
using System;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    public partial class MatchingResultsPage : ContentPage
    {
        /// <summary>
        /// A key in the page's own resources wins over the same key at application level. If
        /// neither has it, the application ResourceDictionary indexer throws KeyNotFoundException
        /// instead of returning null, and the casts at the call sites fail if a key holds a value
        /// of another type.
        /// </summary>
        private object GetMatchTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private object LoadContractOrderTemplate()
        {
            // Each label gets its style from the resource lookup and a text binding whose path is
            // resolved against the cell's binding context, so "Facility" reads that item's
            // Facility property.
            Label CreateLabel(string styleKey, string path)
            {
                var label = new Label
                {
                    Style = (Style)GetMatchTemplateResource(styleKey)
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            // Each call builds a new, separate view tree, and nothing is cached between cells.
            var cell = new TransparentViewCell();

            var container = new StackLayout
            {
                Spacing = 0d,
                Orientation = StackOrientation.Vertical
            };

            var header = new StackLayout
            {
                Spacing = 5d,
                Padding = new Thickness(15d, 10d, 10d, 10d),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = (Color)GetMatchTemplateResource("MatchesGroupHeader")
            };
            header.Children.Add(CreateLabel("ContractDirectHireHeaderLabelStyle", "DayOfWeek"));
            header.Children.Add(CreateLabel("ContractDirectHireHeaderLabelStyle", "Month"));
            header.Children.Add(CreateLabel("ContractDirectHireHeaderLabelStyle", "Day"));
            container.Children.Add(header);

            var grid = new Grid
            {
                Style = (Style)GetMatchTemplateResource("orderTemplateContainerGrid")
            };

            // The binding runs WasBookingError through BooleanInverseConverter and compares the
            // result with Value. When they match, the grid background becomes the MatchesSelected
            // color; otherwise the background from the grid's style stays.
            var bookingErrorTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("WasBookingError", converter: (IValueConverter)GetMatchTemplateResource("BooleanInverseConverter")),
                Value = "true"
            };
            bookingErrorTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = GetMatchTemplateResource("MatchesSelected")
            });
            grid.Triggers.Add(bookingErrorTrigger);

            // The grid has one row and three columns. Details take the remaining width, the
            // divider 1 unit and the icon 50, so on a 300-wide grid the details get 249.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50d) });

            var details = new StackLayout
            {
                Spacing = 3d,
                Padding = new Thickness(0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(details, 0);
            Grid.SetColumn(details, 0);

            var facilityLabel = CreateLabel("orderTemplateLabelMediumDarkText", "Facility");
            facilityLabel.FontAttributes = FontAttributes.Bold;
            facilityLabel.VerticalOptions = LayoutOptions.Center;
            details.Children.Add(facilityLabel);

            var worksiteLabel = CreateLabel("orderTemplateLabelMediumDarkText", "WorksiteCityState");
            worksiteLabel.VerticalOptions = LayoutOptions.Center;
            details.Children.Add(worksiteLabel);

            var classLabel = CreateLabel("orderTemplateLabelSmallGrayText", "ClassName");
            classLabel.VerticalOptions = LayoutOptions.Center;
            details.Children.Add(classLabel);

            var areaLabel = CreateLabel("orderTemplateLabelSmallGrayText", "AreaName");
            areaLabel.VerticalOptions = LayoutOptions.Center;
            details.Children.Add(areaLabel);

            var contractLengthLabel = CreateLabel("orderTemplateLabelSmallGrayText", "ContractLength");
            contractLengthLabel.VerticalOptions = LayoutOptions.Center;
            details.Children.Add(contractLengthLabel);

            grid.Children.Add(details);

            // The 1-unit WidthRequest matches the column the divider sits in, so it stays a
            // hairline at half opacity.
            var separator = new BoxView
            {
                WidthRequest = 1d,
                Opacity = 0.5,
                BackgroundColor = (Color)GetMatchTemplateResource("Gray")
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 1);
            grid.Children.Add(separator);

            // This icon is visible only while WasBookingError is true.
            var errorIcon = new Image
            {
                Source = "ic_checked_grey",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(errorIcon, 0);
            Grid.SetColumn(errorIcon, 2);
            errorIcon.SetBinding(VisualElement.IsVisibleProperty, "WasBookingError");
            grid.Children.Add(errorIcon);

            // This icon shares column 2 with the grey icon but binds through the converter, so the
            // two swap visibility as WasBookingError changes.
            var bookedIcon = new Image
            {
                Source = "ic_checked_green",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(bookedIcon, 0);
            Grid.SetColumn(bookedIcon, 2);
            bookedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("WasBookingError", converter: (IValueConverter)GetMatchTemplateResource("BooleanInverseConverter")));
            grid.Children.Add(bookedIcon);

            container.Children.Add(grid);

            // The container becomes the cell's only view, and callers receive the cell typed as
            // object.
            cell.View = container;
            return cell;
        }
    }
}
