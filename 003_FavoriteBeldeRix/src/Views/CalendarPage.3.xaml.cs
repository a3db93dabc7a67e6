using Favorite.BeldeRix.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;

namespace Favorite.BeldeRix.Views
{
	public partial class CalendarPage : ContentPage
    {
        private const string SeparatorColorKey = "CalendarSeperatorColor";

        private void BindCalendarItems()
        {
            CalendarItems.SetBinding(ListView.ItemsSourceProperty, nameof(CalendarPageViewModel.Items));
        }

        private DataTemplate CreateSeparatorTemplate()
        {
            // The colour is looked up again for each separator cell, so it follows the resources
            // present when that cell is created.
            return new DataTemplate(() =>
            {
                var separator = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = FindSeparatorColor()
                };

                // Height 1 keeps the separator row a thin line.
                return new ViewCell
                {
                    Height = 1d,
                    View = separator
                };
            });
        }

        private Color FindSeparatorColor()
        {
            // Page resources are checked before application resources, so a colour on this page
            // overrides the app-wide one; a value under the key that is not a Color is skipped.
            if (PageRoot?.Resources != null && PageRoot.Resources.TryGetValue(SeparatorColorKey, out var pageValue) && pageValue is Color pageColor)
            {
                return pageColor;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(SeparatorColorKey, out var appValue) && appValue is Color appColor)
            {
                return appColor;
            }

            // With no Color under the key at either level, the separator uses the platform
            // default.
            return Color.Default;
        }
	}
}
