// Stands in for the Android platform (Android.App dialogs of Mono.Android), written from the app's
// calls: a shown dialog is the open one until dismissed; the device presses its buttons
// (ClickButton) or picks a list item (ClickItem), or cancels it (Cancel, the Back key).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.StandIn;
using Android.Widget;

namespace Android.App
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            AndroidSystem.DialogShown(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            AndroidSystem.DialogDismissed(this);
            // DismissEvent runs synchronously in this stub, before Dismiss returns; Android
            // instead posts the dismiss listener to the dialog's handler, so it runs later.
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            if (!IsShowing)
                return;
            // CancelEvent likewise runs at once here, ahead of the dismissal, whereas Android
            // posts the cancel listener to the dialog's handler.
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    /// <summary>A dialog with a title, a message, up to three buttons and an optional list.</summary>
    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, (string text, Action action)> buttons = new Dictionary<DialogButtonType, (string, Action)>();
        Action<int> itemChosen;

        public AlertDialog(Context context) : base(context) { }

        public string Title { get; set; }
        public string Message { get; set; }
        public string[] Items { get; private set; } = new string[0];

        public void SetButton(DialogButtonType which, string text, Action onClick) => buttons[which] = (text, onClick);

        public void SetItems(string[] items, Action<int> onChosen)
        {
            Items = items ?? new string[0];
            itemChosen = onChosen;
        }

        /// <summary>The text on a button, null when the dialog has none there.</summary>
        public string GetButtonText(DialogButtonType which) => buttons.TryGetValue(which, out var b) ? b.text : null;

        /// <summary>Presses a button: its action runs, then the dialog closes.</summary>
        public void ClickButton(DialogButtonType which)
        {
            if (!buttons.TryGetValue(which, out var button))
                throw new InvalidOperationException("The dialog has no " + which + " button.");
            button.action?.Invoke();
            Dismiss();
        }

        public void ClickItem(int index)
        {
            if (index < 0 || index >= Items.Length)
                throw new ArgumentOutOfRangeException(nameof(index));
            itemChosen?.Invoke(index);
            Dismiss();
        }
    }

    /// <summary>OK (the positive button) raises DateSet with the picker's date, then DismissEvent;
    /// Cancel raises only DismissEvent.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            if (callBack != null)
                DateSet += callBack;
            SetButton(DialogButtonType.Positive, "OK", () => DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        public event EventHandler<DateSetEventArgs> DateSet;

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }
            /// <summary>0-based.</summary>
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    /// <summary>OK raises TimeSet with the chosen hour (0–23) and minute, then DismissEvent.</summary>
    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            Is24HourView = is24HourView;
            UpdateTime(hourOfDay, minute);
            if (callBack != null)
                TimeSet += callBack;
            SetButton(DialogButtonType.Positive, "OK", () => TimeSet?.Invoke(this, new TimeSetEventArgs(HourOfDay, Minute)));
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public bool Is24HourView { get; }
        public int HourOfDay { get; private set; }
        public int Minute { get; private set; }

        public event EventHandler<TimeSetEventArgs> TimeSet;

        public void UpdateTime(int hourOfDay, int minute)
        {
            HourOfDay = Math.Clamp(hourOfDay, 0, 23);
            Minute = Math.Clamp(minute, 0, 59);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
