/*
 * Email entry formatting: shows an email keyboard, trims surrounding whitespace, turns null into
 * an empty string and never masks the value.
 */
using Xamarin.Forms;

using Favorite.Platform.Controls;

namespace RenviTro.Behaviors
{
	public class EntryEmailBehavior : FormattedEntryBehaviorBase
	{
		public override string ApplyInputMaskToValue(string value)
		{
			return value;
		}

		public override string FormatValue(string newValue, string oldValue = null)
		{
			return newValue?.Trim() ?? string.Empty;
		}

		public override void SetKeyboardForEntry(ExtendedEntry extendedEntry)
		{
			extendedEntry.Keyboard = Keyboard.Email;
		}
	}
}
