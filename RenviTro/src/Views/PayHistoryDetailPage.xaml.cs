/*
 * Builds, in code, the row layouts for a pay history detail list: each earnings-per-worksite item
 * gets a five-row card, and each sick time item gets a one-line, four-column row. The constructor
 * loads the XAML first, then sets the list's item template and stores the sick time template in
 * the page resources under a fixed key. Styles and colours come from FindResource, which checks
 * the page's own resources before the application's. Both templates bind by property name, so they
 * depend on the matching DTO property names.
 */
using RenviTro.Dtos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    /// <summary>
    /// Pay history detail page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayHistoryDetailPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent must run first because PayHistoryDetailListView and the page's XAML
        /// resources only exist after it.
        /// </summary>
        public PayHistoryDetailPage()
        {
            InitializeComponent();

            // The factory runs once for each cell the list creates, not here, so each FindResource
            // call inside it happens at that point.
            PayHistoryDetailListView.ItemTemplate = new DataTemplate(() =>
            {
                // The casts to Color and, further down, to Style throw if a resource with that key
                // holds a different type.
                var cell = new Favorite.Platform.Controls.TransparentViewCell() { RippleOnTap = true, iOSRippleColor = (Color)FindResource("ComplementaryColorLight") };

                var grid = new Grid();
                
                // Row 0 holds the worksite title and rows 1 to 4 hold the label/value pairs. Auto
                // height lets each row fit its text.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // There are two equal columns: captions right-aligned in column 0 and values
                // left-aligned in column 1, so each pair meets at the centre line.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The worksite name spans both columns (set below) so it can be centred across the
                // whole card.
                var worksiteLabel = new Label { Style = (Style)FindResource("mediumFieldLabelStyle"), HorizontalOptions = LayoutOptions.CenterAndExpand };
                Grid.SetRow(worksiteLabel, 0);
                Grid.SetColumn(worksiteLabel, 0);
                Grid.SetColumnSpan(worksiteLabel, 2);
                worksiteLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.Worksite));
                grid.Children.Add(worksiteLabel);

                var amountLabel = new Label { Style = (Style)FindResource("fieldLabelStyle"), Text = "Amount", HorizontalOptions = LayoutOptions.EndAndExpand };
                Grid.SetRow(amountLabel, 1);
                Grid.SetColumn(amountLabel, 0);
                grid.Children.Add(amountLabel);

                var amountValueLabel = new Label { Style = (Style)FindResource("valueLabelStyle"), HorizontalOptions = LayoutOptions.StartAndExpand };
                Grid.SetRow(amountValueLabel, 1);
                Grid.SetColumn(amountValueLabel, 1);
                // The format only puts a dollar sign in front of the bound value and adds no
                // rounding, so an Amount of 12.5 shows as "$12.5".
                amountValueLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.Amount), stringFormat: "${0}");
                grid.Children.Add(amountValueLabel);

                var hoursLabel = new Label { Style = (Style)FindResource("fieldLabelStyle"), Text = "Hours", HorizontalOptions = LayoutOptions.EndAndExpand };
                Grid.SetRow(hoursLabel, 2);
                Grid.SetColumn(hoursLabel, 0);
                grid.Children.Add(hoursLabel);

                var hoursValueLabel = new Label { Style = (Style)FindResource("valueLabelStyle"), HorizontalOptions = LayoutOptions.StartAndExpand };
                Grid.SetRow(hoursValueLabel, 2);
                Grid.SetColumn(hoursValueLabel, 1);
                // Hours is the only value with no currency format, so UnitsValue appears exactly
                // as bound.
                hoursValueLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.UnitsValue));
                grid.Children.Add(hoursValueLabel);

                var rateLabel = new Label { Style = (Style)FindResource("fieldLabelStyle"), Text = "Rate", HorizontalOptions = LayoutOptions.EndAndExpand };
                Grid.SetRow(rateLabel, 3);
                Grid.SetColumn(rateLabel, 0);
                grid.Children.Add(rateLabel);

                var rateValueLabel = new Label { Style = (Style)FindResource("valueLabelStyle"), HorizontalOptions = LayoutOptions.StartAndExpand };
                Grid.SetRow(rateValueLabel, 3);
                Grid.SetColumn(rateValueLabel, 1);
                rateValueLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.Rate), stringFormat: "${0}");
                grid.Children.Add(rateValueLabel);

                var ytdLabel = new Label { Style = (Style)FindResource("fieldLabelStyle"), Text = "Year To Date", HorizontalOptions = LayoutOptions.EndAndExpand };
                Grid.SetRow(ytdLabel, 4);
                Grid.SetColumn(ytdLabel, 0);
                grid.Children.Add(ytdLabel);

                var ytdValueLabel = new Label { Style = (Style)FindResource("valueLabelStyle"), HorizontalOptions = LayoutOptions.StartAndExpand };
                Grid.SetRow(ytdValueLabel, 4);
                Grid.SetColumn(ytdValueLabel, 1);
                ytdValueLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.YearToDate), stringFormat: "${0}");
                grid.Children.Add(ytdValueLabel);

                // The StackLayout only adds 10 units of horizontal padding and 5 of vertical
                // padding around the grid.
                cell.View = new StackLayout { Padding = new Thickness(10, 5), Children = { grid } };

                return cell;
            });

            // Stored after InitializeComponent, so the template is only available from the page
            // resources from this point on.
            Resources["SickTimeTemplate"] = CreateSickTimeTemplate();
        }

        /// <summary>
        /// Page-level keys override application-level keys with the same name.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // This fallback reads the application dictionary directly, so the key is expected to
            // exist there when the page does not define it.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Static because it uses no page resources or styles, and its labels have default
        /// appearance.
        /// </summary>
        private static DataTemplate CreateSickTimeTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // The plan name column gets a weight of 2 against 1 for the three number columns,
                // so it takes 2/5 of the width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var planNameLabel = new Label();
                planNameLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.PlanName));
                // This overload takes the column first and the row second, so the four values fill
                // columns 0 to 3 of the single row 0.
                grid.Children.Add(planNameLabel, 0, 0);

                var accruedLabel = new Label();
                accruedLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.Accrued));
                grid.Children.Add(accruedLabel, 1, 0);

                var reducedLabel = new Label();
                reducedLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.Reduced));
                grid.Children.Add(reducedLabel, 2, 0);

                var balanceLabel = new Label();
                balanceLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.Balance));
                grid.Children.Add(balanceLabel, 3, 0);

                // A plain ViewCell is used here, unlike the tappable cell in the earnings
                // template.
                return new ViewCell { View = grid };
            });
        }
    }
}
