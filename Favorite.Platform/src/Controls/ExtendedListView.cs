/*
 * Extends the Forms list view with bindable flags and a load-more command. The constructor
 * subscribes the control to its own ItemSelected and ItemAppearing events. A selection is cleared
 * at once when DisableSelectedItem is set. Each item that appears is compared with the last entry
 * of ItemsSource, so LoadMoreItemsCommand runs when the final row comes into view. The iOS and
 * scroll-bar flags are only stored here, and nothing in this class reads them.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class ExtendedListView : ListView
    {
        public ExtendedListView()
        {
            // Subscribing in the constructor gives every instance the selection-clearing and
            // infinite-scroll behavior without any wiring in XAML.
            this.ItemSelected += OnItemSelected;
            this.ItemAppearing += OnItemAppearing;
        }

        ~ExtendedListView()
        {
            this.ItemSelected -= OnItemSelected;
            this.ItemAppearing -= OnItemAppearing;
        }

        /// <summary>
        /// DisableiOSScrollsToTop, EnableiOSBounceEffect and EnableScrollBars default to true.
        /// Selection clearing and infinite scroll stay off unless a page sets them.
        /// </summary>
        public static readonly BindableProperty DisableSelectedItemProperty =
            BindableProperty.Create(nameof(DisableSelectedItem), typeof(bool), typeof(ExtendedListView), false);

        public static readonly BindableProperty DisableiOSScrollToTopProperty =
            BindableProperty.Create(nameof(DisableiOSScrollsToTop), typeof(bool), typeof(ExtendedListView), true);

        public static readonly BindableProperty EnableiOSBounceEffectProperty =
            BindableProperty.Create(nameof(EnableiOSBounceEffect), typeof(bool), typeof(ExtendedListView), true);

        public static readonly BindableProperty EnableScrollBarsProperty =
            BindableProperty.Create(nameof(EnableScrollBars), typeof(bool), typeof(ExtendedListView), true);

        public static readonly BindableProperty EnableInfiniteScrollProperty =
            BindableProperty.Create(nameof(EnableInfiniteScroll), typeof(bool), typeof(ExtendedListView), false);

        public static readonly BindableProperty LoadMoreItemsCommandProperty =
            BindableProperty.Create(nameof(LoadMoreItemsCommand), typeof(ICommand), typeof(ExtendedListView), null);

        public bool EnableiOSBounceEffect
        {
            get { return (bool)GetValue(EnableiOSBounceEffectProperty); }
            set { SetValue(EnableiOSBounceEffectProperty, value); }
        }

        public bool DisableSelectedItem
        {
            get { return (bool)GetValue(DisableSelectedItemProperty); }
            set { SetValue(DisableSelectedItemProperty, value); }
        }

        public bool DisableiOSScrollsToTop
        {
            get { return (bool)GetValue(DisableiOSScrollToTopProperty); }
            set { SetValue(DisableiOSScrollToTopProperty, value); }
        }

        public bool EnableScrollBars
        {
            get { return (bool)GetValue(EnableScrollBarsProperty); }
            set { SetValue(EnableScrollBarsProperty, value); }
        }

        public bool EnableInfiniteScroll
        {
            get { return (bool)GetValue(EnableInfiniteScrollProperty); }
            set { SetValue(EnableInfiniteScrollProperty, value); }
        }

        public ICommand LoadMoreItemsCommand
        {
            get { return (ICommand)GetValue(LoadMoreItemsCommandProperty); }
            set { SetValue(LoadMoreItemsCommandProperty, value); }
        }

        protected void OnItemSelected(object sender, System.EventArgs e)
        {
            if (DisableSelectedItem)
            {
                var lv = sender as ExtendedListView;
                if (lv != null)
                {
                    // Clearing the selection right away leaves no row in the selected state.
                    // Because of the cast, the selection is cleared only when the sender is an
                    // ExtendedListView.
                    lv.SelectedItem = null;
                }
            }
        }

        protected void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            HandleInfiniteScroll(e.Item);
        }

        private void HandleInfiniteScroll(object item)
        {
            // Both conditions are needed, so with the flag off or no command bound, appearing
            // items are ignored.
            if (!EnableInfiniteScroll || LoadMoreItemsCommand == null)
            {
                return;
            }

            // Only an ItemsSource that implements IList can be checked, so a null source or any
            // other enumerable never triggers loading.
            var items = ItemsSource as System.Collections.IList;
            // The match is by reference, and Count > 0 keeps an empty list from indexing at -1.
            // For example, with 20 items only the item at index 19 appearing fires the command. It
            // runs only if CanExecute(null) is true, which lets the command refuse repeat loads
            // while one is still running.
            if (items != null && items != null && items.Count > 0 && items[items.Count - 1] == item &&
                LoadMoreItemsCommand.CanExecute(null))
            {
                LoadMoreItemsCommand.Execute(null);
            }
        }
    }
}
