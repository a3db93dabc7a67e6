using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;
using Xamarin.Forms;

namespace RenviTro.Models.Validation
{
	/// <summary>
	/// A value checked by a list of rules. IsValid starts true, so no error shows before the first
	/// check. Validate() runs every rule: ErrorMessage holds the message of the first rule that
	/// fails, or the messages of all failing rules, one a line, when showAllErrors is set. With
	/// validateOnValueChanged the rules run on every change of Value.
	/// </summary>
	public class ValidatableObject<T> : BindableBase, IValidity
	{
		readonly List<IValidationRule<T>> _validations;
		readonly bool _validateOnValueChanged;
		readonly bool _showAllErrors;

		T _value;
		bool _isValid = true;
		string _errorMessage;

		public event EventHandler<T> OnValueChanged;

		public ValidatableObject()
			: this(new List<IValidationRule<T>>())
		{
		}

		public ValidatableObject(List<IValidationRule<T>> validations)
			: this(validations, false, false)
		{
		}

		public ValidatableObject(List<IValidationRule<T>> validations, bool validateOnValueChanged, bool showAllErrors)
		{
			_validations = validations ?? new List<IValidationRule<T>>();
			_validateOnValueChanged = validateOnValueChanged;
			_showAllErrors = showAllErrors;
			ValidateCommand = new Command(() => Validate());
		}

		public T Value
		{
			get => _value;
			set
			{
				if (SetProperty(ref _value, value))
				{
					if (_validateOnValueChanged)
					{
						Validate();
					}

					OnValueChanged?.Invoke(this, value);
				}
			}
		}

		public bool IsValid
		{
			get => _isValid;
			set => SetProperty(ref _isValid, value);
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			private set => SetProperty(ref _errorMessage, value);
		}

		public ICommand ValidateCommand { get; }

		public void AddValidationRule(IValidationRule<T> rule)
		{
			_validations.Add(rule);
		}

		public void ClearValidationRules()
		{
			_validations.Clear();
		}

		public bool Validate()
		{
			var errors = _validations.Where(rule => !rule.Check(Value)).Select(rule => rule.ValidationMessage).ToList();

			ErrorMessage = _showAllErrors ? string.Join(Environment.NewLine, errors) : errors.FirstOrDefault();
			IsValid = errors.Count == 0;
			return IsValid;
		}
	}
}
