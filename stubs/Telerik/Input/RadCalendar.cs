// Stand-in for Telerik's RadCalendar (Telerik.XamarinForms.Input), written from the app's calls: a
// Xamarin.Forms view bound to AppointmentsSource, SetStyleForCell, SelectedDate, DisplayDate, MinDate,
// MaxDate, TodayCellStyle and AppointmentsStyle, raising CellTapped (with a CalendarDateCell) and
// NativeControlLoaded. It shows the display month's dates with the appointments that fall on them;
// a text-mode device reads VisibleDays and taps a date with TapDate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Builds the month view out of plain Xamarin.Forms views: a header Grid with previous and next
    /// Buttons, then a seven-column Grid of date cells. Redraw rebuilds it whole after any bindable
    /// property, IsEnabled, the appointment collection or a tap changes, but only once the view has
    /// a parent. Telerik's RadCalendar draws through a native platform control and also offers
    /// week, day and year view modes, while this stub shows only the month. VisibleDays works out
    /// each day's appointments and style afresh on every read. The cells' tap recognizers call
    /// TapDate, which checks the range, moves the display month and selects the date before it
    /// raises CellTapped.
    /// </summary>
    public class RadCalendar : ContentView
    {
        public static readonly BindableProperty AppointmentsSourceProperty =
            BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadCalendar), null,
                propertyChanged: OnAppointmentsSourceChanged);

        public static readonly BindableProperty SetStyleForCellProperty =
            BindableProperty.Create(nameof(SetStyleForCell), typeof(Func<CalendarCell, CalendarCellStyle>), typeof(RadCalendar), null,
                propertyChanged: OnLookChanged);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null, BindingMode.TwoWay,
                propertyChanged: OnLookChanged);

        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), DateTime.Today, BindingMode.TwoWay,
                propertyChanged: OnLookChanged);

        public static readonly BindableProperty MinDateProperty =
            BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(RadCalendar), DateTime.MinValue,
                propertyChanged: OnLookChanged);

        public static readonly BindableProperty MaxDateProperty =
            BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(RadCalendar), DateTime.MaxValue,
                propertyChanged: OnLookChanged);

        public static readonly BindableProperty TodayCellStyleProperty =
            BindableProperty.Create(nameof(TodayCellStyle), typeof(CalendarCellStyle), typeof(RadCalendar), null,
                propertyChanged: OnLookChanged);

        public static readonly BindableProperty AppointmentsStyleProperty =
            BindableProperty.Create(nameof(AppointmentsStyle), typeof(CalendarAppointmentsStyle), typeof(RadCalendar), null,
                propertyChanged: OnLookChanged);

        bool loaded;

        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public Func<CalendarCell, CalendarCellStyle> SetStyleForCell
        {
            get => (Func<CalendarCell, CalendarCellStyle>)GetValue(SetStyleForCellProperty);
            set => SetValue(SetStyleForCellProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>A date in the month shown.</summary>
        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public DateTime MinDate
        {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DateTime MaxDate
        {
            get => (DateTime)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        public CalendarCellStyle TodayCellStyle
        {
            get => (CalendarCellStyle)GetValue(TodayCellStyleProperty);
            set => SetValue(TodayCellStyleProperty, value);
        }

        public CalendarAppointmentsStyle AppointmentsStyle
        {
            get => (CalendarAppointmentsStyle)GetValue(AppointmentsStyleProperty);
            set => SetValue(AppointmentsStyleProperty, value);
        }

        /// <summary>Raised with the date cell when an enabled date is tapped, after SelectedDate is set.</summary>
        public event EventHandler<CalendarCell> CellTapped;

        /// <summary>Raised once, when the calendar is first put on screen (given a parent).</summary>
        public event EventHandler NativeControlLoaded;

        /// <summary>The days of the display month as they are drawn now; styles are asked for afresh.</summary>
        public IReadOnlyList<CalendarDay> VisibleDays
        {
            get
            {
                var first = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
                int count = DateTime.DaysInMonth(first.Year, first.Month);
                var appointments = AppointmentsSource?.OfType<IAppointment>().ToList() ?? new List<IAppointment>();
                var days = new List<CalendarDay>(count);
                for (int i = 0; i < count; i++)
                {
                    var date = first.AddDays(i);
                    var onDay = appointments.Where(a => FallsOn(a, date)).OrderBy(a => a.StartDate).ToList();
                    var style = SetStyleForCell?.Invoke(new CalendarDateCell(date));
                    if (style == null && date == DateTime.Today)
                        style = TodayCellStyle;
                    days.Add(new CalendarDay(date, IsEnabled && IsInRange(date), date == DateTime.Today,
                        SelectedDate?.Date == date, onDay, style));
                }
                return days;
            }
        }

        /// <summary>
        /// Taps the cell of a date: shows its month, selects it and raises CellTapped. Dates outside
        /// MinDate..MaxDate, or any date while the calendar is disabled, are ignored.
        /// </summary>
        public void TapDate(DateTime date)
        {
            date = date.Date;
            if (!IsEnabled || !IsInRange(date))
                return;
            if (date.Year != DisplayDate.Year || date.Month != DisplayDate.Month)
                DisplayDate = date;
            SelectedDate = date;
            CellTapped?.Invoke(this, new CalendarDateCell(date));
            // Handlers may change what the style function answers without changing a property.
            Redraw();
        }

        /// <summary>Shows the next month (the change-month button or a swipe), not past MaxDate.</summary>
        public void MoveToNextMonth()
        {
            var next = new DateTime(DisplayDate.Year, DisplayDate.Month, 1).AddMonths(1);
            if (next <= MaxDate.Date)
                DisplayDate = next;
        }

        /// <summary>Shows the previous month, not before MinDate's month.</summary>
        public void MoveToPreviousMonth()
        {
            var first = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            if (first > MinDate.Date)
                DisplayDate = first.AddMonths(-1);
        }

        bool IsInRange(DateTime date) => date >= MinDate.Date && date <= MaxDate.Date;

        static bool FallsOn(IAppointment a, DateTime date)
        {
            var last = a.EndDate.Date;
            // An appointment ending at midnight does not reach into that day.
            if (a.EndDate > a.StartDate && a.EndDate == last)
                last = last.AddDays(-1);
            if (last < a.StartDate.Date)
                last = a.StartDate.Date;
            return date >= a.StartDate.Date && date <= last;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
                return;
            Redraw();
            if (!loaded)
            {
                loaded = true;
                NativeControlLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
                Redraw();
        }

        static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RadCalendar)bindable).Redraw();
        }

        static void OnAppointmentsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (RadCalendar)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= calendar.OnAppointmentsChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += calendar.OnAppointmentsChanged;
            calendar.Redraw();
        }

        void OnAppointmentsChanged(object sender, NotifyCollectionChangedEventArgs e) => Redraw();

        /// <summary>Builds the month view: a header with the month and change-month buttons, then a week grid.</summary>
        void Redraw()
        {
            if (Parent == null)
                return;

            var first = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            var culture = CultureInfo.CurrentCulture;
            var firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;

            var previous = new Button { Text = "<", AutomationId = "Calendar_PreviousMonth" };
            previous.Clicked += (s, e) => MoveToPreviousMonth();
            var next = new Button { Text = ">", AutomationId = "Calendar_NextMonth" };
            next.Clicked += (s, e) => MoveToNextMonth();
            var header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            header.Children.Add(previous, 0, 0);
            header.Children.Add(new Label { Text = first.ToString("MMMM yyyy", culture), HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
            header.Children.Add(next, 2, 0);

            var weeks = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
            for (int c = 0; c < 7; c++)
            {
                weeks.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                var dayOfWeek = (DayOfWeek)(((int)firstDayOfWeek + c) % 7);
                weeks.Children.Add(new Label { Text = culture.DateTimeFormat.GetAbbreviatedDayName(dayOfWeek), HorizontalTextAlignment = TextAlignment.Center }, c, 0);
            }

            int offset = ((int)first.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
            foreach (var day in VisibleDays)
            {
                int index = offset + day.Date.Day - 1;
                weeks.Children.Add(CreateCell(day), index % 7, 1 + index / 7);
            }

            Content = new StackLayout { Spacing = 2, Children = { header, weeks } };
        }

        View CreateCell(CalendarDay day)
        {
            var style = day.Style;
            var number = new Label
            {
                Text = day.Date.Day.ToString(CultureInfo.CurrentCulture),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = style?.TextColor ?? Color.Default,
                Opacity = day.IsEnabled ? 1 : 0.4
            };
            if (style != null && style.FontAttributes != FontAttributes.None)
                number.FontAttributes = style.FontAttributes;
            var cell = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = style?.BackgroundColor ?? (day.IsSelected ? Color.LightGray : Color.Default),
                Padding = style?.BorderThickness ?? default(Thickness),
                AutomationId = "CalendarDate_" + day.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Children = { number }
            };
            foreach (var appointment in day.Appointments)
                cell.Children.Add(new Label { Text = appointment.Title, TextColor = appointment.Color, LineBreakMode = LineBreakMode.TailTruncation });
            var date = day.Date;
            cell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TapDate(date)) });
            return cell;
        }
    }
}
