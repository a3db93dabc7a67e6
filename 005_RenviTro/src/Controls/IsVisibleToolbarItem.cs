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
			((IsVisibleToolbarItem)bindable).UpdateVisibility((bool)newValue);
		}

		void UpdateVisibility(bool isVisible)
		{
			if (_page == null)
			{
				return;
			}

			var items = _page.ToolbarItems;
			if (isVisible)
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
