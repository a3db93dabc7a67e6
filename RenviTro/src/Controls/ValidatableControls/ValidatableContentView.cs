/*
 * Declares the bindable properties shared by the validating entries; the class itself builds no
 * view. Each property is a plain wrapper over GetValue and SetValue. ValidatableObject defaults to
 * two-way binding, the styles and placeholder default to null, and Orientation defaults to
 * Vertical.
 */
using RenviTro.Models.Validation;
using Xamarin.Forms;

namespace RenviTro.Controls.ValidatableControls
{
	/// <summary>
	/// Base of the validating entries: an entry bound to ValidatableObject's Value, its error text
	/// under it (ErrorLabelStyle), the entry styled by ExtendedEntryStyle, both laid out by
	/// Orientation.
	/// </summary>
	public class ValidatableContentView : ContentView
	{
		/// <summary>
		/// TwoWay as the default mode means a binding set without a mode also writes changes of
		/// this property back to its source.
		/// </summary>
		public static readonly BindableProperty ValidatableObjectProperty =
			BindableProperty.Create(nameof(ValidatableObject), typeof(ValidatableObject<string>), typeof(ValidatableContentView), null, BindingMode.TwoWay);

		public static readonly BindableProperty PlaceholderProperty =
			BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(ValidatableContentView), null);

		public static readonly BindableProperty ExtendedEntryStyleProperty =
			BindableProperty.Create(nameof(ExtendedEntryStyle), typeof(Style), typeof(ValidatableContentView), null);

		public static readonly BindableProperty ErrorLabelStyleProperty =
			BindableProperty.Create(nameof(ErrorLabelStyle), typeof(Style), typeof(ValidatableContentView), null);

		/// <summary>
		/// Vertical is the default, so entry and error text stack unless Horizontal is set.
		/// </summary>
		public static readonly BindableProperty OrientationProperty =
			BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(ValidatableContentView), StackOrientation.Vertical);

		public ValidatableObject<string> ValidatableObject
		{
			get { return (ValidatableObject<string>)GetValue(ValidatableObjectProperty); }
			set { SetValue(ValidatableObjectProperty, value); }
		}

		public string Placeholder
		{
			get { return (string)GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}

		public Style ExtendedEntryStyle
		{
			get { return (Style)GetValue(ExtendedEntryStyleProperty); }
			set { SetValue(ExtendedEntryStyleProperty, value); }
		}

		public Style ErrorLabelStyle
		{
			get { return (Style)GetValue(ErrorLabelStyleProperty); }
			set { SetValue(ErrorLabelStyleProperty, value); }
		}

		public StackOrientation Orientation
		{
			get { return (StackOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
	}
}
