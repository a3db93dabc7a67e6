/*
 * On attach, adds to the page the toolbar items from whichever list matches
 * Device.RuntimePlatform; each list starts empty and is filled through its public property.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace RenviTro.Behaviors
{
	public class OnPlatformToolbarItems : Behavior<Page>
	{
		public OnPlatformToolbarItems()
		{
			iOS = new List<ToolbarItem>();
			Android = new List<ToolbarItem>();
			WinPhone = new List<ToolbarItem>();
		}
		public IList<ToolbarItem> iOS { get; set; }
		public IList<ToolbarItem> Android { get; set; }
		public IList<ToolbarItem> WinPhone { get; set; }

		protected override void OnAttachedTo(Page bindable)
		{
			IList<ToolbarItem> items;

			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					items = iOS;
					break;
				case Device.Android:
					items = Android;
					break;
				// UWP uses the WinPhone list; any other platform throws NotSupportedException
				// before any item is added.
				case Device.UWP:
					items = WinPhone;
					break;
				default:
					throw new NotSupportedException();
			}

			foreach (ToolbarItem item in items)
			{
				bindable.ToolbarItems.Add(item);
			}

			base.OnAttachedTo(bindable);
		}
	}
}
