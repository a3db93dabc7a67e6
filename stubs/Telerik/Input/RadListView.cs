// Stand-in for the Telerik.XamarinForms.DataControls.ListView namespace (and its .Commands namespace,
// which the app imports but uses nothing from): RadListView with ScrollItemIntoView, the one call the
// app makes on it (TimecardReviewPage scrolls its list to the selected item).
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    /// <summary>A Xamarin.Forms list that can scroll an item into view.</summary>
    public class RadListView : Xamarin.Forms.ListView
    {
        public void ScrollItemIntoView(object item)
        {
            ScrollTo(item, ScrollToPosition.MakeVisible, false);
        }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView.Commands
{
    /// <summary>Base of list view commands; present so that the imported namespace exists.</summary>
    public abstract class ListViewCommand
    {
    }
}
