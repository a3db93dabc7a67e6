/*
 * Builds the row template for per-work-site earnings on the pay history detail page, where each
 * row shows five bound values side by side in equal-width columns.
 */
using System.Runtime.CompilerServices;
using Prism.Mvvm;
using Prism.Navigation;
using RenviTro.Dtos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    public partial class PayHistoryDetailPage : ContentPage
    {
        private DataTemplate CreateEarningsPerWorkSiteTemplate()
        {
            // The factory lambda runs once for each row that is created, so every row gets its own
            // grid and labels rather than shared instances.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Five star-sized columns split the row width evenly, so each column gets one
                // fifth.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var worksiteLabel = new Label();
                // No converter or format string is given, so each label shows its bound property's
                // default string form.
                worksiteLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.Worksite));
                // Each label goes in row 0, so columns 0 to 4 follow the order of the bindings.
                grid.Children.Add(worksiteLabel, 0, 0);

                var amountLabel = new Label();
                amountLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.Amount));
                grid.Children.Add(amountLabel, 1, 0);

                var unitsLabel = new Label();
                unitsLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.UnitsValue));
                grid.Children.Add(unitsLabel, 2, 0);

                var rateLabel = new Label();
                rateLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.Rate));
                grid.Children.Add(rateLabel, 3, 0);

                var yearToDateLabel = new Label();
                yearToDateLabel.SetBinding(Label.TextProperty, nameof(EarningsPerWorkSiteDto.YearToDate));
                grid.Children.Add(yearToDateLabel, 4, 0);

                // The grid is returned inside a ViewCell, the cell type that cell-based lists such
                // as ListView expect.
                return new ViewCell { View = grid };
            });
        }
    }
}
