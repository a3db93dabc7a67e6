/*
 * Holds one meal entry of a shift: the chosen meal option, its start and end times, and a
 * validation message and flag for the view. Changing the option or either time re-runs Validate.
 * Validate asks caller-supplied delegates for the shift date-times and for an overlap check, picks
 * the first shift that can place the meal, and writes the resolved start and end into the selected
 * MealOptionItem. The validated callback fires after every Validate, whatever the outcome.
 */
using RenviTro.Models;
using RenviTro.Properties;

using System;
using System.Collections.Generic;

namespace RenviTro.ViewModels {
	public class MealOptionViewModel : ExtendedBindableBase {

		/// <summary>
		/// A new Guid per instance gives each entry an identity that does not depend on its
		/// position in a list.
		/// </summary>
		public Guid UIID {
			get;
			private set;
		}

		public int SerialNum {
			get;
			private set;
		}

		private string alertInfo;
		private bool isValidate;

		private TimeSpan? startMealTime;
		private TimeSpan? endMealTime;

		private MealOptionItem selectedMealOption;
		private Func<List<ShifDateTime>> GetAllShiftFunc;
		private Func<MealOptionViewModel, bool> CheckTimeOverlapFunc;
		private Action MealValidatedAction;

		public string PickerTitle {
			get {
				if ( selectedMealOption != null ) {
					return selectedMealOption.DecodeValueName;
				}

				return Resource.MealOptionRequired;
			}
		}

		public bool IsMealNotSelected {
			get {
				return selectedMealOption == null;
			}
		}

		public bool HasMealTime {
			get {
				return selectedMealOption != null && selectedMealOption.HasMealTime;
			}
		}

		public string AlertInfo {
			get {
				return this.alertInfo;
			}

			set {
				SetProperty(ref this.alertInfo, value);
			}
		}

		public bool IsValidate {
			get {
				return this.isValidate;
			}

			set {
				SetProperty(ref this.isValidate, value);
			}
		}

		public TimeSpan StartMealTime {
			get {
				return startMealTime ?? TimeSpan.Zero;
			}

			set {
				// Returns early when the value is unchanged, so Validate is not re-run. Setting a
				// time needs SelectedMealOption to be non-null, because the value is written into
				// it.
				if ( startMealTime.Equals(value) ) { return; }

				SetProperty(ref startMealTime, value, nameof(StartMealTime));
				SelectedMealOption.StartMealTime = value;
				Validate(true);
			}
		}

		public TimeSpan EndMealTime {
			get {
				return endMealTime ?? TimeSpan.Zero;
			}

			set {
				if ( endMealTime.Equals(value) ) { return; }
				SetProperty(ref endMealTime, value, nameof(EndMealTime));
				SelectedMealOption.EndMealTime = value;
				Validate(true);
			}
		}

		public MealOptionItem SelectedMealOption {
			get {
				return this.selectedMealOption;
			}

			set {
				if ( this.selectedMealOption == value ) {
					return;
				}

				SetProperty(ref this.selectedMealOption, value);

				RaisePropertyChanged(nameof(IsMealNotSelected));
				RaisePropertyChanged(nameof(PickerTitle));
				RaisePropertyChanged(nameof(HasMealTime));

				Validate(true);

			}
		}

		public List<MealOptionItem> MealDataSource {
			get;
		}

		public MealOptionViewModel(List<MealOptionItem> mealDataSource,
			MealOptionItem selectedMealOption,
			Func<List<ShifDateTime>> getAllShiftFunc,
			Func<MealOptionViewModel, bool> checkTimeOverlapFunc,
			Action mealValidatedCallback
			) {

			MealValidatedAction = mealValidatedCallback;
			GetAllShiftFunc = getAllShiftFunc;
			CheckTimeOverlapFunc = checkTimeOverlapFunc;

			MealDataSource = mealDataSource;

			UIID = Guid.NewGuid();

			// With a null option, the SelectedMealOption setter below returns early without
			// validating, so the prompt is set here directly.
			if ( selectedMealOption == null ) {
				this.alertInfo = Resource.SelectMealOption;
			}

			// The times are stored before the option is assigned, so the Validate run by the
			// setter uses them.
			this.startMealTime = selectedMealOption?.StartMealTime;
			this.endMealTime = selectedMealOption?.EndMealTime;

			SelectedMealOption = selectedMealOption;

		}

		public void UpdateSerialNum(int serialNum) {
			SerialNum = serialNum;
			RaisePropertyChanged(nameof(SerialNum));
		}

		public bool Validate(bool validateOverlap) {
			AlertInfo = string.Empty;
			IsValidate = false;

			try {
				if ( selectedMealOption == null ) {
					AlertInfo = Resource.SelectMealOption;
					return false;
				}

				var mealShiftDateTimes = GetAllShiftFunc();

				MealDateTime selectedMealTime = null;
				// Tracks the best failure so far: when no shift fits, AlertInfo keeps the message
				// of the highest-scoring attempt. For example, scores 1, 3, 2 leave the message of
				// the score-3 attempt; a score of 0 is never recorded.
				int maxValidationScore = 0;

				// Without a meal time, the end is set equal to the start by writing the field
				// directly, which bypasses the EndMealTime setter and its call to Validate.
				if ( !HasMealTime ) {
					endMealTime = startMealTime;
					RaisePropertyChanged(nameof(EndMealTime));
				}

				foreach ( var mealShifDateTime in mealShiftDateTimes ) {
					var mealDateTime = mealShifDateTime.GetMealDateTime(StartMealTime, EndMealTime, HasMealTime);

					// The first shift that yields a meal date-time wins, and its message replaces
					// any earlier failure text.
					if ( mealDateTime.Item1 != null ) {
						selectedMealTime = mealDateTime.Item1;
						AlertInfo = mealDateTime.Item2;
						break;
					} else {
						// construct detailed cancel reason
						if ( mealDateTime.Item3 > maxValidationScore ) {
							AlertInfo = mealDateTime.Item2;
							maxValidationScore = mealDateTime.Item3;
						}
					}
				}

				if ( selectedMealTime == null ) {
					return false;
				}

				SelectedMealOption.StartMeal = selectedMealTime.Start;
				SelectedMealOption.EndMeal = selectedMealTime.End;

				// The overlap check runs after the resolved times are written to the option, so it
				// can see this entry's new StartMeal and EndMeal; its message is placed before any
				// shift message.
				if ( validateOverlap && CheckTimeOverlapFunc(this) ) {
					AlertInfo = Resource.TimeOverlapped + Environment.NewLine + AlertInfo;
					return false;
				}

				IsValidate = true;
				return true;
			} catch {
				// Any exception counts as invalid, and the finally block still notifies the
				// callback.
				return false;
			} finally {
				MealValidatedAction?.Invoke();
			}
		}
	}
}
