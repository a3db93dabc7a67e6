/*
 * Formats social security numbers as 3-2-4 digits on a numeric keyboard and, once complete, shows
 * a masked form that keeps only the last four digits, while the full number stays in
 * FormattedText.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Xamarin.Forms;

using Favorite.Platform.Controls;

namespace RenviTro.Behaviors
{
	public class EntrySocialSecurityNumberBehavior : FormattedEntryBehaviorBase
	{
		const string MaskedSSNRegex = @"^\D{3}-\D{2}-\d{4}$";
		const string SSNRegex = @"^\d{3}-\d{2}-\d{4}$";

		public override string ApplyInputMaskToValue(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}

			_inputMaskIsApplied = true;

			// Keeps the part after the last hyphen; with no hyphen LastIndexOf gives -1, so the
			// whole value is kept. Example: "123-45-6789" becomes "XXX-XX-6789".
			var lastSegment = value.Substring(value.LastIndexOf(@"-") + 1);
			return "XXX-XX-" + lastSegment;
		}

		public override bool CanApplyInputMask(string value)
		{
			return base.CanApplyInputMask(value) && Regex.IsMatch(value, SSNRegex, RegexOptions.None, TimeSpan.FromMilliseconds(250));
		}

		public override string FormatValue(string newValue, string oldValue = null)
		{
			var numbers = new string(newValue?.Where(char.IsDigit).ToArray());
			long nr;
			if (long.TryParse(numbers, out nr))
			{
				if (numbers.Length <= 3)
				{
					return numbers;
				}
				else if (numbers.Length > 3 && numbers.Length <= 5)
				{
					return numbers.Insert(3, "-");
				}
				else if (numbers.Length > 5 && numbers.Length <= 9)
				{
					return numbers.Insert(3, "-").Insert(6, "-");
				}
			}

			return string.IsNullOrWhiteSpace(newValue) ? newValue : oldValue;
		}

		public override void HandleTextChanged(object sender, TextChangedEventArgs e)
		{
			// Text already in masked form, such as "XXX-XX-6789", sets the flag so the base
			// handler skips FormatValue, which would otherwise reduce it to "6789"; any other text
			// clears the flag.
			_inputMaskIsApplied = !string.IsNullOrEmpty(e.NewTextValue) && Regex.IsMatch(e.NewTextValue, MaskedSSNRegex, RegexOptions.None, TimeSpan.FromMilliseconds(250));

			base.HandleTextChanged(sender, e);
		}

		public override void SetKeyboardForEntry(ExtendedEntry extendedEntry)
		{
			extendedEntry.Keyboard = Keyboard.Numeric;
		}
	}
}
