using System.Linq;
using System.Text.RegularExpressions;

namespace RenviTro.Models.Validation
{
	/// <summary>
	/// Fails for null and for a value whose text is empty.
	/// </summary>
	public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return value != null && !string.IsNullOrEmpty(value.ToString());
		}
	}

	/// <summary>
	/// A US zip code: five digits, optionally a dash and four more ("12345", "12345-6789").
	/// </summary>
	public class ZipCodeRule<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return value != null && Regex.IsMatch(value.ToString(), @"^\d{5}(-\d{4})?$");
		}
	}

	/// <summary>
	/// Digits only, such as a routing or account number.
	/// </summary>
	public class IsNumericValue<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			var text = value?.ToString();
			return !string.IsNullOrEmpty(text) && text.All(char.IsDigit);
		}
	}

	/// <summary>
	/// At least eight characters.
	/// </summary>
	public class HasMinimumCharactersLength<T> : IValidationRule<T>
	{
		const int MinimumLength = 8;

		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return (value?.ToString()?.Length ?? 0) >= MinimumLength;
		}
	}

	/// <summary>
	/// Holds at least one digit.
	/// </summary>
	public class HasNumericValue<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return value?.ToString()?.Any(char.IsDigit) ?? false;
		}
	}

	/// <summary>
	/// Holds at least one upper case letter.
	/// </summary>
	public class HasUpperCaseValue<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return value?.ToString()?.Any(char.IsUpper) ?? false;
		}
	}

	/// <summary>
	/// Holds at least one lower case letter.
	/// </summary>
	public class HasLowerCaseValue<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return value?.ToString()?.Any(char.IsLower) ?? false;
		}
	}

	/// <summary>
	/// Holds at least one character that is neither a letter, a digit nor white space.
	/// </summary>
	public class HasSpecialCharacterValue<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			return value?.ToString()?.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)) ?? false;
		}
	}
}
