/*
 * Checks an hours entry: text longer than five characters or not parseable as a decimal loses its
 * last character, and the text turns red unless its value is above zero and at most 24.
 */
using Favorite.Platform.Controls;

using Xamarin.Forms;

namespace RenviTro.Behaviors
{
	//Note: This class is to show the time as Red when it is greater than 24 hours.
	public class HoursEntryBehavior : BehaviorBase<Entry>
	{
		int MaxLength = 5;

		protected override void OnAttachedTo(Entry bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += OnEntryTextChanged;
		}

		protected override void OnDetachingFrom(Entry bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.TextChanged -= OnEntryTextChanged;
		}

		void OnEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			if (!(sender is Entry entry))
			{
				return;
			}
			if (entry.Text == null || entry.Text.Length == 0)
			{
				return;
			}

			bool isValid = false;

			if (entry.Text.Length > MaxLength)
			{
				isValid = true;
			}

			if (!decimal.TryParse(entry.Text, out decimal val))
				isValid = true;

			if (isValid)
			{
				var text = entry.Text;
				// Setting the shortened text raises TextChanged again, so the check repeats on the
				// shorter text.
				text = text.Remove(text.Length - 1);
				entry.Text = text;
			}

			// A failed parse leaves val at zero, so such text is shown in red.
			entry.TextColor = val > decimal.Zero && val <= 24 ? Color.Default : Color.Red;
		}
	}
}
