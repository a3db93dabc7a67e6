// Stand-in for the Telerik.XamarinForms.Common namespace: only Location, which the app sets on
// CalendarAppointmentsStyle.AllDayIndicatorLocation.
namespace Telerik.XamarinForms.Common
{
    public enum Location
    {
        Left
    }
}
