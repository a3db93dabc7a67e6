/*
 * Builds the grouped list's header template: each header becomes a ViewCell holding a padded,
 * resource-coloured StackLayout with one bold small label showing the group's Key.
 */
using System.Collections.Generic;
using RenviTro.Models;
using RenviTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    public partial class AssignmentsPage : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once for each header cell created, so no layout or label is shared
            // between headers.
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
                // Text binds to Key on each header's binding context; if that property is missing,
                // the label stays empty.
                label.SetBinding(Label.TextProperty, "Key");
                label.TextColor = (Color)FindStaticResource("LightColorText");
                label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                label.FontAttributes = FontAttributes.Bold;
                label.VerticalOptions = LayoutOptions.Center;

                layout.Children.Add(label);

                // ListView headers must be Cells, so the layout is wrapped in a ViewCell.
                return new ViewCell { View = layout };
            });
        }
    }
}
