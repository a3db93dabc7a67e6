/*
 * Formats phone input as 3-3-4 digit groups on a telephone keyboard, without masking.
 */
using System.Linq;

using Xamarin.Forms;

using Favorite.Platform.Controls;

namespace RenviTro.Behaviors
{
	public class EntryPhoneNumberBehavior : FormattedEntryBehaviorBase
	{
		public override string ApplyInputMaskToValue(string value)
		{
			return value;
		}

		public override string FormatValue(string newValue, string oldValue = null)
		{
			// Non-digits are dropped before grouping, so "(555) 123 4567" becomes "5551234567" and
			// then "555-123-4567".
			var numbers = new string(newValue?.Where(char.IsDigit).ToArray());
			long nr;
			if (long.TryParse(numbers, out nr))
			{
				if (numbers.Length <= 3)
				{
					return numbers;
				}
				else if (numbers.Length > 3 && numbers.Length <= 6)
				{
					return numbers.Insert(3, "-");
				}
				else if (numbers.Length > 6 && numbers.Length <= 10)
				{
					return numbers.Insert(3, "-").Insert(7, "-");
				}
			}

			// Input with no digits or more than ten digits ends here: blank text passes through,
			// anything else keeps the previous value, so extra digits are rejected.
			return string.IsNullOrWhiteSpace(newValue) ? newValue : oldValue;
		}

		public override void SetKeyboardForEntry(ExtendedEntry extendedEntry)
		{
			extendedEntry.Keyboard = Keyboard.Telephone;
		}
	}
}
