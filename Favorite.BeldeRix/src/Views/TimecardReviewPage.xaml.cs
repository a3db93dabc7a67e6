/*
 * Code-behind that scrolls the headerList control to whatever item is published with
 * RadListViewScrollItemIntoViewEvent through Prism's event aggregator. The constructor subscribes,
 * and Destroy, from Prism's IDestructible, removes that subscription when the page is torn down.
 */
using System;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using RenviTro.Helpers;

namespace Favorite.BeldeRix.Views
{
	public partial class TimecardReviewPage : ContentPage, IDestructible
	{
		readonly IEventAggregator _eventAggregator;
		public TimecardReviewPage(IEventAggregator eventAggregator)
		{
			InitializeComponent();
			_eventAggregator = eventAggregator;
			_eventAggregator.GetEvent<RadListViewScrollItemIntoViewEvent>().Subscribe(ScrollRadListViewToSelectedItem);
		}

		void ScrollRadListViewToSelectedItem(object selectedItem)
		{
			headerList.ScrollItemIntoView(selectedItem);
		}

		public void Destroy()
		{
			// Passing the same method group as in the constructor lets the aggregator match and
			// remove this page's handler.
			_eventAggregator.GetEvent<RadListViewScrollItemIntoViewEvent>().Unsubscribe(ScrollRadListViewToSelectedItem);
		}
	}
}
