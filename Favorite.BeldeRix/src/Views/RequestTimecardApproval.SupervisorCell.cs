/*
 * Builds a list cell showing one item as a single left-indented, vertically centered text label.
 */
using RenviTro.Models;
using Xamarin.Forms;

namespace Favorite.BeldeRix.Views
{
  public partial class RequestTimecardApproval : ContentPage
  {
    private static ViewCell CreateSupervisorCell()
    {
        var label = new Label
        {
            Margin = new Thickness(15, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center
        };
        // Binds by the name AllInfo, so the text comes from that property of whatever object is
        // the cell's binding context.
        label.SetBinding(Label.TextProperty, nameof(SupervisorInfo.AllInfo));

        return new ViewCell { View = label };
    }
  }
}
