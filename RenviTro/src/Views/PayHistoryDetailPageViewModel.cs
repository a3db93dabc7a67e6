/*
 * Fills a pay-history detail screen from a pay record passed in through navigation parameters. It
 * copies the record's text fields into bindable properties and parses its period dates. Each
 * setter goes through SetProperty so bound views are notified. Loading happens in OnNavigatedTo,
 * before the base handler runs, and only when the page is not being returned to. Earnings are
 * sorted by start date, taxes by a sort key, and sick-time entries are filtered to plans whose
 * name contains "sick time".
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using RenviTro.Dtos;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using RenviTro.ViewModels;
using RenviTro.Services;
using Newtonsoft.Json;
using System.Globalization;

namespace RenviTro.Views
{
    public class PayHistoryDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Every date string read from the pay record must match this exact pattern: four-digit
        /// year, two-digit month and two-digit day, separated by hyphens. ParseExact throws on any
        /// other layout.
        /// </summary>
        const string dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Kept lowercase because PlanName is lowercased before comparison, so "Sick Time Accrual"
        /// becomes "sick time accrual" and matches.
        /// </summary>
        const string sickTimePlanName = "sick time";
        /// <summary>
        /// Holds the record received on the most recent forward navigation.
        /// </summary>
        PayHistoryResultDto payHistoryDto;
        string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        int profileId;
        public int ProfileId
        {
            get { return profileId; }
            set { SetProperty(ref profileId, value); }
        }

        string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        string companyName;
        public string CompanyName
        {
            get { return companyName; }
            set { SetProperty(ref companyName, value); }
        }

        DateTime startPeriod;
        public DateTime StartPeriod
        {
            get { return startPeriod; }
            set { SetProperty(ref startPeriod, value); }
        }
        DateTime endPeriod;
        public DateTime EndPeriod
        {
            get { return endPeriod; }
            set { SetProperty(ref endPeriod, value); }
        }
        string grossPay;
        public string GrossPay
        {
            get { return grossPay; }
            set { SetProperty(ref grossPay, value); }
        }
        string netPay;
        public string NetPay
        {
            get { return netPay; }
            set { SetProperty(ref netPay, value); }
        }
        string totalHours;
        public string TotalHours
        {
            get { return totalHours; }
            set { SetProperty(ref totalHours, value); }
        }

        ObservableCollection<EarningsPerWorkSiteDto> earnings;
        public ObservableCollection<EarningsPerWorkSiteDto> Earnings
        {
            get { return earnings; }
            set { SetProperty(ref earnings, value); }
        }
        ObservableCollection<EmployeeTaxDto> employeeTaxes;
        public ObservableCollection<EmployeeTaxDto> EmployeeTaxes
        {
            get { return employeeTaxes; }
            set { SetProperty(ref employeeTaxes, value); }
        }
        ObservableCollection<SickTimeDto> sickTime;
        public ObservableCollection<SickTimeDto> SickTime
        {
            get { return sickTime; }
            set { SetProperty(ref sickTime, value); }
        }
        /// <summary>
        /// Lets the view show the sick-time section only when at least one matching plan exists.
        /// </summary>
        bool hasSickTime;
        public bool HasSickTime
        {
            get { return hasSickTime; }
            set { SetProperty(ref hasSickTime, value); }
        }

        public PayHistoryDetailPageViewModel(IDialogService dialogService, IConnectivityService connectivityService)
            : base(dialogService, connectivityService)
        {
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {

            // On back navigation nothing is reloaded, so the properties keep their earlier values.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                // The casts expect a PayHistoryResultDto under "PayHistory" and an int under
                // "ProfileId".
                payHistoryDto = (PayHistoryResultDto)parameters["PayHistory"];
                ProfileId = (int)parameters["ProfileId"];
                // PaymentDate is appended as the raw string, without reformatting.
                Title = "Pay History for " + payHistoryDto.PaymentDate;
                Name = payHistoryDto.Name;
                CompanyName = payHistoryDto.CompanyName;
                StartPeriod = DateTime.ParseExact(payHistoryDto.PeriodStartDate, dateFormat, CultureInfo.InvariantCulture);
                EndPeriod = DateTime.ParseExact(payHistoryDto.PeriodEndDate, dateFormat, CultureInfo.InvariantCulture);
                GrossPay = payHistoryDto.GrossPay;
                NetPay = payHistoryDto.NetPay;
                TotalHours = payHistoryDto.TotalHoursWorked;

                // If the list is null or empty, Earnings is not reassigned and keeps its previous
                // value, which is null on the first visit. EmployeeTaxes below behaves the same
                // way.
                if (payHistoryDto.EarningsPerWorkSites != null && payHistoryDto.EarningsPerWorkSites.Count > 0)
                {
                    // Each StartDate is parsed with the same exact format while sorting, so one
                    // malformed value makes the whole sort throw.
                    Earnings = new ObservableCollection<EarningsPerWorkSiteDto>(payHistoryDto.EarningsPerWorkSites.OrderBy(x => DateTime.ParseExact(x.StartDate, dateFormat, CultureInfo.InvariantCulture)));
                }

                if (payHistoryDto.EmployeeTaxes != null && payHistoryDto.EmployeeTaxes.Count > 0)
                {
                    // Ordered by PayComponentForSorting rather than by the order the record
                    // supplies.
                    EmployeeTaxes = new ObservableCollection<EmployeeTaxDto>(payHistoryDto.EmployeeTaxes.OrderBy(x => x.PayComponentForSorting));
                }

                // Lowercasing PlanName before Contains makes the match ignore case.
                HasSickTime = payHistoryDto != null && payHistoryDto.SickTime != null && payHistoryDto.SickTime.Count > 0 && payHistoryDto.SickTime.Any(x => x.PlanName.ToLower().Contains(sickTimePlanName));
                if (HasSickTime)
                {
                    // The same filter is applied again, so plans that do not match are dropped.
                    // When HasSickTime is false, SickTime is left unassigned.
                    SickTime = new ObservableCollection<SickTimeDto>(payHistoryDto.SickTime.Where(x => x.PlanName.ToLower().Contains(sickTimePlanName)));
                }
            }

            // The base handler runs after the properties are set, and it runs on every navigation
            // mode.
            await base.OnNavigatedTo(parameters);
        }
    }
}
