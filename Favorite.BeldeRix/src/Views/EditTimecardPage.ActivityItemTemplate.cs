/*
 * Builds the row template for the activities list, where each row is a transparent cell wrapping a
 * plain label.
 */
using Favorite.Platform.Controls;
using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Favorite.BeldeRix.Views
{
    public partial class EditTimecardPage : ContentPage
    {
        private ContentPage EditPage;
        private ExtendedListView ActivitiesListView;

        private DataTemplate CreateActivityItemTemplate()
        {
            // The list calls this factory for each row it creates, so every row gets its own label
            // and cell.
            return new DataTemplate(() =>
            {
                var label = new Label();
                var cell = new TransparentViewCell();
                // Each cell gets its own name scope, so name lookups inside one row stay apart
                // from the page and other rows.
                NameScope.SetNameScope(cell, new NameScope());
                cell.View = label;
                return cell;
            });
        }
    }
}
