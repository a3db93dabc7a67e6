/*
 * Builds the row template for a list of assignments. Each row is a tappable cell with a ripple
 * effect, holding a three-row grid. The grid's labels bind to the item's worksite name, formatted
 * start time, classes and areas. The template's factory runs once per row it creates, so each row
 * gets its own cell, grid and labels.
 */
namespace RenviTro.Views
{
    using global::Xamarin.Forms;
    using Favorite.Platform.Controls;

    public partial class AssignmentsPage : global::Xamarin.Forms.ContentPage
    {
        private DataTemplate CreateAssignmentTemplate()
        {
            // The factory is stored rather than run here. Bindings set below resolve against
            // whichever item becomes the cell's binding context.
            return new DataTemplate(() =>
            {
                var cell = new TransparentViewCell();
                cell.SetValue(TransparentViewCell.RippleOnTapProperty, true);

                object rippleColor;
                // Looks up the color in the page's resources first, then falls back to the
                // application's. That indexer throws if neither holds the key.
                if (!Resources.TryGetValue("ComplementaryColorLight", out rippleColor))
                    rippleColor = Application.Current.Resources["ComplementaryColorLight"];
                // The cast throws if the resource found is not a Color.
                cell.iOSRippleColor = (Color)rippleColor;

                // Column 0 takes the leftover width and column 1 fits the start label. A long
                // worksite name therefore wraps instead of pushing the date out of the row.
                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var worksiteLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                worksiteLabel.SetBinding(Label.TextProperty, "WorksiteName");
                Grid.SetRow(worksiteLabel, 0);
                Grid.SetColumn(worksiteLabel, 0);
                grid.Children.Add(worksiteLabel);

                var startLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                startLabel.SetBinding(Label.TextProperty, "StartDateTimeFormatted");
                Grid.SetRow(startLabel, 0);
                Grid.SetColumn(startLabel, 1);
                grid.Children.Add(startLabel);

                var classesLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                classesLabel.SetBinding(Label.TextProperty, "Classes");
                Grid.SetRow(classesLabel, 1);
                Grid.SetColumn(classesLabel, 0);
                // Spanning both columns gives the classes line the full row width beneath the
                // header line.
                Grid.SetColumnSpan(classesLabel, 2);
                grid.Children.Add(classesLabel);

                var areasLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                areasLabel.SetBinding(Label.TextProperty, "Areas");
                Grid.SetRow(areasLabel, 2);
                Grid.SetColumn(areasLabel, 0);
                // Same span as the classes label, one row lower.
                Grid.SetColumnSpan(areasLabel, 2);
                grid.Children.Add(areasLabel);

                cell.View = grid;
                return cell;
            });
        }
    }
}
