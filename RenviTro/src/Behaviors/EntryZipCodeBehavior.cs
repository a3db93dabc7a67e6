/*
 * Formats ZIP codes on a numeric keyboard without masking: up to five digits stay as typed, six to
 * nine become "12345-6789" style, and longer input keeps the previous value.
 */
using System.Linq;

using Xamarin.Forms;

using Favorite.Platform.Controls;

namespace RenviTro.Behaviors
{
	public class EntryZipCodeBehavior : FormattedEntryBehaviorBase
	{
		public override string ApplyInputMaskToValue(string value)
		{
			return value;
		}

		public override string FormatValue(string newValue, string oldValue = null)
		{
			// Non-digits are stripped first, so "12345 67" formats as "12345-67".
			var numbers = new string(newValue?.Where(char.IsDigit).ToArray());
			long nr;
			if (long.TryParse(numbers, out nr))
			{
				if (numbers.Length <= 5)
				{
					return numbers;
				}
				else if (numbers.Length > 5 && numbers.Length <= 9)
				{
					return numbers.Insert(5, "-");
				}
			}

			return string.IsNullOrWhiteSpace(newValue) ? newValue : oldValue;
		}

		public override void SetKeyboardForEntry(ExtendedEntry extendedEntry)
		{
			extendedEntry.Keyboard = Keyboard.Numeric;
		}
	}
}
