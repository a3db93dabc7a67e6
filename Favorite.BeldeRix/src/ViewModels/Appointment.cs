/*
 * A plain, mutable data holder that implements the Telerik calendar's IAppointment contract: a
 * start/end span, title, color, all-day flag and free-text detail.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Favorite.BeldeRix.ViewModels
{
    public class Appointment : IAppointment
    {
        public DateTime StartDate { get; set; }
        
        public DateTime EndDate { get; set; }

        public string Title { get; set;}

        public Color Color { get; set; }

        public bool IsAllDay { get; set;}

        public string Detail { get; set; }
    }
}
