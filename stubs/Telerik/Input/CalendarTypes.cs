// Stand-in for the Telerik calendar's cell, style and appointment types (Telerik.XamarinForms.Input),
// written from the app's calls: cells handed to SetStyleForCell and CellTapped (Type, Date), the cell
// and appointment style objects the pages build, and IAppointment as the app's Appointment implements it.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>Kind of a calendar cell. The app tests date cells both as Date and as Day: one kind.</summary>
    public enum CalendarCellType
    {
        Date,
        Day = Date
    }

    /// <summary>A cell of the calendar; handed to SetStyleForCell and raised by CellTapped.</summary>
    public class CalendarCell : EventArgs
    {
        public CalendarCellType Type { get; internal set; }
    }

    /// <summary>The cell of one date.</summary>
    public class CalendarDateCell : CalendarCell
    {
        public CalendarDateCell(DateTime date)
        {
            Type = CalendarCellType.Date;
            Date = date;
        }

        public DateTime Date { get; }
    }

    /// <summary>Look of a cell; a null style leaves the default look.</summary>
    public class CalendarCellStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public Color TextColor { get; set; } = Color.Default;
        public FontAttributes FontAttributes { get; set; }
        public Thickness BorderThickness { get; set; }
    }

    public enum AppointmentDisplayMode
    {
        AllDayBelowTime
    }

    public enum VerticalLocation
    {
        Top
    }

    /// <summary>How appointments are drawn in the date cells.</summary>
    public class CalendarAppointmentsStyle
    {
        public AppointmentDisplayMode DisplayMode { get; set; }
        public VerticalLocation ShapesVerticalLocation { get; set; }
        public Telerik.XamarinForms.Common.Location AllDayIndicatorLocation { get; set; }
        public Thickness AllDayIndicatorPadding { get; set; }
    }

    /// <summary>An appointment shown on the dates from StartDate to EndDate.</summary>
    public interface IAppointment
    {
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string Title { get; set; }
        Color Color { get; set; }
        bool IsAllDay { get; set; }
        string Detail { get; set; }
    }

    /// <summary>
    /// One day of the displayed month as the calendar shows it (read by a text-mode device through
    /// RadCalendar.VisibleDays): the date, its appointments and the style the cell is drawn with.
    /// </summary>
    public class CalendarDay
    {
        internal CalendarDay(DateTime date, bool isEnabled, bool isToday, bool isSelected,
            IReadOnlyList<IAppointment> appointments, CalendarCellStyle style)
        {
            Date = date;
            IsEnabled = isEnabled;
            IsToday = isToday;
            IsSelected = isSelected;
            Appointments = appointments;
            Style = style;
        }

        public DateTime Date { get; }
        /// <summary>False outside MinDate..MaxDate or when the calendar is disabled: taps are ignored.</summary>
        public bool IsEnabled { get; }
        public bool IsToday { get; }
        public bool IsSelected { get; }
        public IReadOnlyList<IAppointment> Appointments { get; }
        /// <summary>The style from SetStyleForCell, else TodayCellStyle for today, else null.</summary>
        public CalendarCellStyle Style { get; }
    }
}
