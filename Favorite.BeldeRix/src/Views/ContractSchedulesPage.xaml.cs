/*
 * Builds a calendar on request from the bound view model: once the binding context is set, the
 * page listens for LoadCalendar, builds a calendar for the given order, and replaces it only when
 * a different order id arrives. Taps on date cells are passed on as dates to the callback given
 * with that build.
 */
using Favorite.Platform.Controls;
using Favorite.BeldeRix.ViewModels;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractSchedulesPage : ContentPage
    {
        public ContractSchedulesPage()
        {
            InitializeComponent();

        }

        protected override void OnBindingContextChanged()
        {
            // Any exception, such as a failed cast when the binding context is another type, is
            // swallowed, so no calendar is ever requested.
            try
            {
                base.OnBindingContextChanged();
                ((ContractSchedulesPageViewModel)this.BindingContext).LoadCalendar += Vm_LoadCalendar;
            }
            catch (Exception) { }
        }

        Action<DateTime?> calCellTappedAction;
        ExtendedRadCalendar calendar;
        int currentOrderId;
        private void Vm_LoadCalendar(int orderId, DateTime minDate, DateTime maxDate, Func<CalendarCell, CalendarCellStyle> CellStyleFunc, ref DateTime? displayDate, ref DateTime? selectedDate, CalendarCellStyle todayCellCell, Action<DateTime?> CalCellTapped)
        {
            // A new order drops the old calendar and its tap handler so the block below rebuilds
            // it; the same order keeps the existing calendar and ignores the new arguments.
            if (currentOrderId != orderId && calendar != null)
            {
                CalendarStackLayout.Children.Clear();
                calendar.CellTapped -= Cal_CellTapped;
                calendar = null;
                calCellTappedAction = null;
            }
            if (calendar == null)
            {
                currentOrderId = orderId;

                // A null display date opens on today.
                calendar = new ExtendedRadCalendar
                {
                    ShowChangeMonthButtons = true,
                    VerticalOptions = LayoutOptions.FillAndExpand,

                    MaxDate = maxDate,
                    MinDate = minDate,
                    SetStyleForCell = CellStyleFunc,

                    DisplayDate = displayDate == null ?
                            DateTime.Now :
                            displayDate.Value,

                    SelectedDate = selectedDate,
                };

                calendar.CellTapped += Cal_CellTapped;
                CalendarStackLayout.Children.Add(calendar);
                calCellTappedAction = CalCellTapped;
            }
        }

        private void Cal_CellTapped(object sender, CalendarCell e)
        {
            // Treats every tapped cell as a date cell.
            DateTime? date = new DateTime?(((CalendarDateCell)e).Date);

            calCellTappedAction(date);
        }
    }
}
