using System;
using System.Globalization;
using RenviTro.Models;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Places the supervisor autocomplete list under the field being typed in: the constraint
	/// given for that field (first name, last name or title).
	/// </summary>
	public class FieldPositionToConstraintConverter : IValueConverter
	{
		public Constraint FirstNameConstraint { get; set; }

		public Constraint LastNameConstraint { get; set; }

		public Constraint TitleConstraint { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value)
			{
				case SupervisorInfoAutocompleteField.LastName:
					return LastNameConstraint;
				case SupervisorInfoAutocompleteField.Title:
					return TitleConstraint;
				default:
					return FirstNameConstraint;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
