using Xamarin.Forms;

namespace RenviTro.Controls
{
	/// <summary>
	/// A toolbar item that can be hidden: while IsVisible is false it is taken off its page's
	/// toolbar, and it goes back at its former place when IsVisible turns true again.
	/// </summary>
	public class IsVisibleToolbarItem : ToolbarItem
	{
		public static readonly BindableProperty IsVisibleProperty =
			BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(IsVisibleToolbarItem), true, propertyChanged: OnIsVisibleChanged);

		Page _page;
		int _index;

		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// The page is remembered, because a hidden item has no parent to find it through.
			if (Parent is Page page)
			{
				_page = page;
			}
		}

		static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Done on the next turn of the main loop: the value often changes while the page is
			// handing its binding context to its toolbar items, and the list can't change then.
			var item = (IsVisibleToolbarItem)bindable;
			Device.BeginInvokeOnMainThread(item.UpdateVisibility);
		}

		void UpdateVisibility()
		{
			if (_page == null)
			{
				return;
			}

			var items = _page.ToolbarItems;
			if (IsVisible)
			{
				if (!items.Contains(this))
				{
					items.Insert(System.Math.Min(_index, items.Count), this);
				}
			}
			else if (items.Contains(this))
			{
				// Taken off the page, the item keeps its binding context, so it comes back when the
				// bound value turns true.
				_index = items.IndexOf(this);
				items.Remove(this);
			}
		}
	}
}
