using System.Collections.Generic;
using RenviTro.Models;
using RenviTro.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentsPage : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once per header instance the list creates, so each group gets its
            // own layout and label, and resource lookups happen at that time rather than when the
            // template is built.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindStaticResource("SubmittalsGroupHeader")
                };

                var label = new Label();
                // Binds to the group's Key, so the header text is whatever value the items were
                // grouped by.
                label.SetBinding(Label.TextProperty, "Key");
                label.TextColor = (Color)FindStaticResource("LightColorText");
                label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                label.FontAttributes = FontAttributes.Bold;
                label.VerticalOptions = LayoutOptions.Center;

                layout.Children.Add(label);

                return new ViewCell { View = layout };
            });
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first so a page-level entry with the same key overrides
            // the application-wide one.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A missing key fails loudly here instead of returning null, because the callers unbox
            // the result straight to Color.
            throw new KeyNotFoundException($"Resource '{key}' not found.");
        }
    }
}
