/*
 * Zero-length placeholder entry on the given day, marked first for that day with details hidden.
 */
using System;

namespace RenviTro.ViewModels
{
    public class CalendarPageFillerItemViewModel : CalendarPageItemViewModel
    {
        public CalendarPageFillerItemViewModel(DateTime startDate)
        {
            StartDateTime = EndDateTime = startDate;
            Day = startDate.Date;
            IsFirstEntryForDay = true;
            ShowDetails = false;
            IsToday = DateTime.Now.Date.Equals(Day);
        }
    }
}
