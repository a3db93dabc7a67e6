/*
 * On the first attach of an ExtendedListView, sets both native scroll bars from its single
 * EnableScrollBars flag. The class has no property-change handler, so later changes to the flag
 * are not applied.
 */
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Favorite.Platform.Controls;
using Xamarin.Forms;

namespace Favorite.Droid.Renderers
{
    public class ExtendedListViewRenderer : ListViewRenderer
    {
        public ExtendedListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // Element swaps and removals are skipped.
            if (e.NewElement != null && e.OldElement == null)
            {
                var listView = Control;
                if (listView != null && e.NewElement is ExtendedListView element)
                {
                    listView.VerticalScrollBarEnabled = element.EnableScrollBars;
                    listView.HorizontalScrollBarEnabled = element.EnableScrollBars;
                }
            }
        }
    }
}
