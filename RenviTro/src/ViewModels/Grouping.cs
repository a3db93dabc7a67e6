using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RenviTro.Helpers
{
	/// <summary>
	/// One group of a grouped list: its Key (shown by the group header) and its items.
	/// </summary>
	public class Grouping<TKey, TElement> : ObservableCollection<TElement>
	{
		public Grouping(TKey key, IEnumerable<TElement> items)
			: base(items)
		{
			Key = key;
		}

		public TKey Key { get; }
	}
}
