/*
 * Base for entry behaviors that reformat typed text and can optionally mask it. Each text change
 * goes through the subclass's FormatValue, the result is stored in the two-way FormattedText
 * property and written back to the entry, and while the entry is unfocused the masked form from
 * ApplyInputMaskToValue is shown instead. Gaining focus restores the unmasked FormattedText and
 * losing focus applies the mask again. _inputMaskIsApplied is shared with subclasses and stops
 * reformatting while masked text is displayed.
 */
using Xamarin.Forms;
using Favorite.Platform.Controls;

using System;

namespace RenviTro.Behaviors
{
	public abstract class FormattedEntryBehaviorBase : BehaviorBase<ExtendedEntry>
	{
		internal bool _inputMaskIsApplied = false;

		/// <summary>
		/// Masking stays off unless EnableInputMask is set to true.
		/// </summary>
		public static readonly BindableProperty EnableInputMaskProperty = BindableProperty.Create(nameof(EnableInputMask), typeof(bool), typeof(FormattedEntryBehaviorBase), false, BindingMode.OneWay);

		public bool EnableInputMask
		{
			get { return (bool)GetValue(EnableInputMaskProperty); }
			set { SetValue(EnableInputMaskProperty, value); }
		}

		/// <summary>
		/// Two-way, so the formatted value flows back to the bound source; changes from either side
		/// are copied into the entry text.
		/// </summary>
		public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(
					nameof(FormattedText),
					typeof(string),
					typeof(FormattedEntryBehaviorBase),
					defaultBindingMode: BindingMode.TwoWay,
					propertyChanged: HandleFormattedValueChanged
			);

		public abstract string FormatValue(string newValue, string oldValue = null);
		public abstract string ApplyInputMaskToValue(string value);
		public abstract void SetKeyboardForEntry(ExtendedEntry extendedEntry);

		public string FormattedText
		{
			get { return (string)GetValue(FormattedTextProperty); }
			set { SetValue(FormattedTextProperty, value); }
		}

		protected override void OnAttachedTo(ExtendedEntry extendedEntry)
		{
			// The keyboard is set and handlers are subscribed before base.OnAttachedTo assigns
			// AssociatedObject and the binding context.
			SetKeyboardForEntry(extendedEntry);

			extendedEntry.TextChanged += HandleTextChanged;
			extendedEntry.Focused += HandleEntryFocused;
			extendedEntry.Unfocused += HandleEntryUnfocused;

			base.OnAttachedTo(extendedEntry);
		}

		protected override void OnDetachingFrom(ExtendedEntry extendedEntry)
		{
			extendedEntry.TextChanged -= HandleTextChanged;
			extendedEntry.Focused -= HandleEntryFocused;
			extendedEntry.Unfocused -= HandleEntryUnfocused;

			base.OnDetachingFrom(extendedEntry);
		}

		private static void HandleFormattedValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var behavior = bindable as FormattedEntryBehaviorBase;

			if (behavior != null)
			{
				var entry = behavior.AssociatedObject;

				// Before attachment or after detachment AssociatedObject is null, and the change
				// is not shown in any entry.
				if (entry != null)
				{
					entry.Text = (string)newValue;
				}
			}
		}

		private void HandleEntryFocused(object sender, FocusEventArgs e)
		{
			// Only undoes a mask that is currently applied, showing the full formatted value while
			// the user edits.
			if (EnableInputMask && _inputMaskIsApplied)
			{
				if (sender is ExtendedEntry entry)
				{
					entry.Text = FormattedText;
				}
			}
		}

		private void HandleEntryUnfocused(object sender, System.EventArgs e)
		{
			if (CanApplyInputMask(FormattedText))
			{
				if (sender is ExtendedEntry entry)
				{
					// updates the entry text back to the masked value
					entry.Text = ApplyInputMaskToValue(FormattedText);
				}
			}
		}

		/// <summary>
		/// Deal with the raw entry value changed and update the entry with the new text when the text is valid and the entry is not focused yet
		/// </summary>
		public virtual void HandleTextChanged(object sender, TextChangedEventArgs e)
		{
			// While masked text is displayed it is not reformatted, so the mask characters survive
			// and FormattedText keeps the full value.
			if (!_inputMaskIsApplied)
			{
				if (sender is ExtendedEntry entry)
				{
					// updates the entry text with a formatted value
					var newValue = FormatValue(e.NewTextValue, e.OldTextValue);
					FormattedText = newValue;

					// apply the mask if the entry is not focused yet
					if (CanApplyInputMask(newValue) && !entry.IsFocused)
					{
						// manipulate the text displayed
						entry.Text = ApplyInputMaskToValue(newValue);
					}
					else
					{
						// manipulate the text displayed
						entry.Text = newValue;
					}
				}
			}
		}

		public virtual bool CanApplyInputMask(string value)
		{
			// Blank values are never masked, and neither is text that is already masked.
			return EnableInputMask && !_inputMaskIsApplied && !string.IsNullOrWhiteSpace(value);
		}
	}
}
