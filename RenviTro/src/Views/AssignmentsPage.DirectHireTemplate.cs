/*
 * Shows a list of assignments, hands each tapped entry to the page's view model and then clears
 * the selection. The nested template class builds one row per entry in code: a two-column,
 * four-row grid of labels bound by property name to the entry, wrapped in a transparent view cell.
 * The first row puts the city and state on the left and the start date on the right. The three
 * rows below span the full width.
 */
using Favorite.Platform.Controls;
using RenviTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    public partial class AssignmentsPage : ContentPage
    {
        public AssignmentsPage()
        {
            InitializeComponent();
            AssignmentsListView.ItemSelected += OnItemSelected;
        }

        /// <summary>
        /// Clearing SelectedItem at the end raises ItemSelected again with a null item, so the null
        /// check stops that second call from doing anything.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem;
            if (item == null)
                return ;

            // The handler expects the page's BindingContext to be a BaseViewModel, because it
            // awaits SelectItem on it.
            var viewModel = BindingContext as BaseViewModel;
            // The scroll is asked for before the view model is handed the item, so the entry is
            // centred in view when the page's logic runs.
            AssignmentsListView.ScrollTo(item, ScrollToPosition.Center, true);
            await viewModel.SelectItem(item);
            // This runs only after SelectItem completes, so the row stays highlighted until then.
            // Resetting the selection lets the same row fire ItemSelected when tapped again.
            AssignmentsListView.SelectedItem = null;
        }

        private sealed class AssignmentItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // Column 0 takes the remaining width and column 1 is sized to the start date. Each
                // of the four rows is only as tall as its text.
                var grid = new Grid { Padding = new Thickness(10d) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var cityStateLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                // Bindings use property names as strings, so they resolve against the cell's
                // BindingContext, which is the list entry for that row.
                cityStateLabel.SetBinding(Label.TextProperty, "CityState");
                grid.Children.Add(cityStateLabel, 0, 0);

                var startDateLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                startDateLabel.SetBinding(Label.TextProperty, "StartDateTimeFormatted");
                grid.Children.Add(startDateLabel, 1, 0);

                var positionLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                positionLabel.SetBinding(Label.TextProperty, "PositionTypeAndShifts");
                // Spanning both columns lets these lines use the width under the start date too.
                Grid.SetColumnSpan(positionLabel, 2);
                grid.Children.Add(positionLabel, 0, 1);

                var classesLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                classesLabel.SetBinding(Label.TextProperty, "Classes");
                Grid.SetColumnSpan(classesLabel, 2);
                grid.Children.Add(classesLabel, 0, 2);

                var areasLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                areasLabel.SetBinding(Label.TextProperty, "Areas");
                Grid.SetColumnSpan(areasLabel, 2);
                grid.Children.Add(areasLabel, 0, 3);

                // The finished grid becomes the cell's view.
                var cell = new TransparentViewCell();
                cell.View = grid;
                return cell;
            }
        }
    }
}
