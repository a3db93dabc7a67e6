/*
 * Builds, in code, the list-item template for saved searches on the assignments page, and declares
 * a bindable flag for whether the page is shown as a tab. Each generated cell is a tappable
 * transparent cell that stacks a name label above an order-type label. The labels are styled
 * through a lookup that tries the page's resources first and then the application's.
 */
using Favorite.Platform.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    public partial class AssignmentsPage : ContentPage
    {
        /// <summary>
        /// Defaults to false and binds one way, from source to page.
        /// </summary>
        public static readonly BindableProperty PageIsTabProperty = BindableProperty.Create(
            "PageIsTab",
            typeof(bool),
            typeof(AssignmentsPage),
            false,
            BindingMode.OneWay);

        private DataTemplate CreateSavedSearchItemTemplate()
        {
            // The factory runs once for each cell created, so every item gets its own views, and
            // the bindings resolve against that item's BindingContext.
            return new DataTemplate(() =>
            {
                var cell = new TransparentViewCell();
                cell.SetValue(TransparentViewCell.RippleOnTapProperty, true);
                cell.iOSRippleColor = (Color)GetStaticResource("ComplementaryColorLight");

                var layout = new StackLayout
                {
                    Padding = new Thickness(20, 10),
                    Spacing = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    AutomationId = "AssignmentPage_SavedSearchListItem"
                };

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.Style = (Style)GetStaticResource("mediumFieldLabelStyle");
                layout.Children.Add(nameLabel);

                var orderTypeLabel = new Label();
                orderTypeLabel.SetBinding(Label.TextProperty, "OrderType");
                orderTypeLabel.Style = (Style)GetStaticResource("fieldLabelStyle");
                // This local value overrides any font attributes set by the shared style.
                orderTypeLabel.FontAttributes = FontAttributes.None;
                layout.Children.Add(orderTypeLabel);

                cell.View = layout;
                return cell;
            });
        }

        private object GetStaticResource(string key)
        {
            // A page-level entry shadows an application-wide entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
