/*
 * Wraps a time picker so it can hold no time: a label in a grid shows either a placeholder or the
 * formatted time, while the real picker of type T sits hidden in the same grid. A tap on the
 * control opens the hidden picker. When the picker's time changes or the picker loses focus, that
 * time is copied into the bindable Time property. The Time setter and OnTimeChanged keep property,
 * picker and label in step, and SetLabelText chooses the text and colour by whether Time has a
 * value. NullableTimePicker supplies the concrete picker, a starting time on the current hour and
 * a 12-hour text format.
 */
namespace RenviTro.Controls
{
    using System;
    using Favorite.Platform.Controls;
    using Favorite.Platform.Effects;
    using global::Xamarin.Forms;

    /// <summary>
    /// Subclasses pass a starting time for the hidden picker and turn a time into label text
    /// through ConvertTimeSpanToString.
    /// </summary>
    public abstract class NullablePicker<T> : ContentView
            where T : TimePicker, new()
    {
        #region Fields

        /// <summary>
        /// The empty-string default means the old value is already a string on the first change, so
        /// PlaceholderChanged does not return early.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(NullablePicker<T>), string.Empty, BindingMode.TwoWay, propertyChanged: PlaceholderChanged);
        /// <summary>
        /// Null means no time is chosen, and the label then shows Placeholder.
        /// </summary>
        public static readonly BindableProperty TimeProperty = BindableProperty.Create("Time", typeof(TimeSpan?), typeof(NullablePicker<T>), null, BindingMode.TwoWay, propertyChanged: OnTimeChanged);
        /// <summary>
        /// Reaches the label only while a time is shown; the placeholder uses PlaceholderColor
        /// instead.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(NullablePicker<T>), Color.Blue, BindingMode.TwoWay, propertyChanged: OnTextColorChanged);
        #endregion Fields

        public abstract string ConvertTimeSpanToString(TimeSpan time);

        #region Properties

        /// <summary>
        /// Never made visible; it only supplies the dialog or focus UI and the chosen time.
        /// </summary>
        private TimePicker TimePicker { get; set; }

        private Label Label { get; set; }

        private static Color PlaceholderColor
        {
            get { return Device.RuntimePlatform == "iOS" ? Color.FromHex("#C7C7CD") : Color.FromHex("#A0A0A0"); }
        }

        public string Placeholder
        {
            get { return GetValue(PlaceholderProperty) as string; }
            set { SetValue(PlaceholderProperty, value); }
        }

        private static void PlaceholderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is NullablePicker<T> view))
            {
                return;
            }

            if (!(oldValue is string oldPlaceholder))
            {
                return;
            }

            if (!(newValue is string newPlaceholder))
            {
                return;
            }

            if (oldPlaceholder != newPlaceholder)
            {
                // With a time set, the new placeholder is only stored and appears once Time is
                // cleared.
                if (!view.Time.HasValue)
                {
                    view.Label.Text = newPlaceholder;
                }
            }
        }

        public TimeSpan? Time
        {
            get { return GetValue(TimeProperty) as TimeSpan?; }
            set
            {
                // SetValue runs OnTimeChanged, which may call this setter again with the same
                // value; that repeated SetValue raises no further change, so the nesting stops
                // there.
                SetValue(TimeProperty, value);

                // A null value leaves the picker on its last time, so reopening it starts from
                // there.
                if (value.HasValue)
                {
                    var time = TimePicker.Time;
                    if (time != value)
                    {
                        TimePicker.Time = value.Value;
                    }
                }

                SetLabelText(value);
            }
        }

        private static void OnTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is NullablePicker<T> view))
            {
                return;
            }

            // A null old value fails this pattern match, so the first change from empty to a time
            // goes through the Time setter here, which updates the picker and the label.
            if (!(oldValue is TimeSpan oldTime))
            {
                if (newValue is TimeSpan firstTime)
                {
                    view.Time = firstTime;
                }

                return;
            }

            // Clearing Time to null shows the placeholder here, and the hidden picker keeps its
            // last time.
            if (!(newValue is TimeSpan newTime))
            {
                view.SetLabelText(null);
                return;
            }

            if (oldTime != newTime)
            {
                view.Time = newTime;
            }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is NullablePicker<T> view))
            {
                return;
            }

            if (!(oldValue is Color oldTextColor))
            {
                return;
            }

            if (!(newValue is Color newTextColor))
            {
                return;
            }

            if (oldTextColor == newTextColor)
            {
                return;
            }

            // While the placeholder shows, the new colour is only stored; SetLabelText applies it
            // once a time is set.
            if (view.Time.HasValue)
            {
                view.Label.TextColor = newTextColor;
            }
        }

        protected NullablePicker(TimeSpan defaultTime)
        {
            // Placeholder is still its empty default here, so the label starts with no text until
            // one is bound.
            var label = new Label
            {
                Text = Placeholder,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = PlaceholderColor,
                FontSize = Device.RuntimePlatform == "iOS" ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Default, typeof(Entry))
            };

            Label = label;

            // The starting time is set before PickerPropertyChanged is attached below, so it does
            // not reach Time and the control starts empty.
            var picker = new T
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,

                Time = defaultTime,
            };

            TimePicker = picker;

            // The picker is invisible, so only the label is seen and it takes the taps for the
            // whole control.
            var grid = new Grid();
            grid.Children.Add(Label);
            grid.Children.Add(TimePicker);

            grid.Padding = new Thickness(0);
            grid.Margin = new Thickness(0);
            Content = grid;

            Padding = new Thickness(0);
            Margin = new Thickness(0);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizerTapped;
            GestureRecognizers.Add(tapGestureRecognizer);

            // These two handlers are the only paths from the picker back into Time.
            TimePicker.PropertyChanged += PickerPropertyChanged;
            TimePicker.Unfocused += TimePickerUnfocused;
            PropertyChanged += NullablePickerPropertyChanged;

            if (TimePicker is ExtendedTimePicker extendedTimePicker)
            {
                extendedTimePicker.IsNullableControl = true;
            }
        }

        /// <summary>
        /// The picker is private, so subclasses add effects through this method; a null effect is
        /// ignored.
        /// </summary>
        protected void AddTimePickerEffect(RoutingEffect effect)
        {
            if (effect == null)
            {
                return;
            }

            TimePicker.Effects.Add(effect);
        }

        private void TimePickerUnfocused(object sender, FocusEventArgs e)
        {
            // A confirmed time equal to the picker's current one raises no time change, so this
            // copy on unfocus is what sets Time in that case.
            Time = TimePicker.Time;
        }

        private void NullablePickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Label != null && e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                // This replaces the text or placeholder colour whenever IsEnabled changes: black
                // when enabled, gray when not.
                Label.TextColor = IsEnabled ? Color.Black : Color.Gray;
            }
        }

        private void PickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the picker's time are copied; its other property changes are
            // ignored.
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName && TimePicker != null)
            {
                Time = TimePicker.Time;
            }
        }

        private void TapGestureRecognizerTapped(object sender, EventArgs e)
        {
            if (!this.IsEnabled)
            {
                return;
            }

            // An already focused picker is unfocused first, which also copies its time into Time
            // through TimePickerUnfocused.
            if (TimePicker.IsFocused)
            {
                TimePicker.Unfocus();
            }

            // On Android an ExtendedTimePicker opens through its OpenDialog action, and an empty
            // control takes the picker's time at once so the label shows it without waiting for a
            // change.
            if (Device.RuntimePlatform == "Android")
            {
                if (TimePicker is ExtendedTimePicker extendedTimePicker)
                {
                    extendedTimePicker.OpenDialog.Invoke();
                    if (Time == null)
                    {
                        Time = TimePicker.Time;
                    }

                    return;
                }
            }

            // A DurationPicker on Android opens through ShowPicker; Time is then set only by its
            // change or unfocus events.
            if (Device.RuntimePlatform == "Android")
            {
                if (TimePicker is DurationPicker durationPicker)
                {
                    durationPicker.ShowPicker();
                    return;
                }
            }

            // Any other platform or picker type opens by focusing the hidden picker.
            TimePicker.Focus();
        }

        /// <summary>
        /// Sets text and colour together: the formatted time in TextColor, or Placeholder in
        /// PlaceholderColor.
        /// </summary>
        private void SetLabelText(TimeSpan? value)
        {
            if (value.HasValue)
            {
                Label.Text = ConvertTimeSpanToString(value.Value);
                Label.TextColor = TextColor;
            }
            else
            {
                Label.Text = Placeholder;
                Label.TextColor = PlaceholderColor;
            }
        }
        #endregion Properties
    }

    public class NullableTimePicker : NullablePicker<ExtendedTimePicker>
    {
        /// <summary>
        /// Starts the picker on the current hour with the minutes dropped: at 14:37 TimeOfDay.Hours
        /// is 14, so the default is 14:00.
        /// </summary>
        public NullableTimePicker()
            : base(TimeSpan.FromHours(DateTime.Now.TimeOfDay.Hours))
        {
            AddTimePickerEffect(new TimePickerQuaterHourEffect());
        }

        public override string ConvertTimeSpanToString(TimeSpan time)
        {
            // The span is added to DateTime.MinValue only so it can be formatted as a clock time:
            // 14:05 is 845 minutes and gives "2:05 PM" in an English culture. Spans of a day or
            // more wrap, so 25:30 shows as "1:30 AM".
            var datePart = DateTime.MinValue;

            var dateDT = datePart.AddMinutes(time.TotalMinutes);
            return dateDT.ToString("h:mm tt");
        }
    }
}
