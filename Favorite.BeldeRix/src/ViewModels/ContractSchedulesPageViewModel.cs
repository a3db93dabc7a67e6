/*
 * Drives a page where the user picks a contract order, its worksite, cost center, class and area,
 * then toggles calendar days and saves one contract schedule per chosen day. On navigation,
 * LoadPage fetches contracts, existing schedules and user info. An order chosen from a selection
 * list, or the only open order, fills the worksite, class and area lists and sets the calendar
 * range. Each selection setter calls CheckReadyForCalendar, which raises LoadCalendar once
 * everything required is chosen, and CheckReadyForSave gates SaveCommand. Saving can first verify
 * document credentials, then posts the selected dates and moves the dates that were added from the
 * selection set into the scheduled-date set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Favorite.BeldeRix.Extensions;
using RenviTro;
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using StaffingDTO.DocAndCred;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Resource = RenviTro.Properties.Resource;

namespace Favorite.BeldeRix.ViewModels
{
    public class ContractSchedulesPageViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Used both as the order picker's page title and as the client-name placeholder while no
        /// order is chosen.
        /// </summary>
        const string OrderNotSelected = "Select Contract";
        public const string SelectionNameOrder = "Order";
        /// <summary>
        /// True while SelectedWorksite runs, so that a WorksiteSelectedItem assignment made during
        /// that work does not call SelectedWorksite again.
        /// </summary>
        public bool Loading { get; set; }
        /// <summary>
        /// Holds the clients and only the orders whose end date has not passed; LoadOrders rebuilds
        /// it and every order lookup reads it.
        /// </summary>
        public ContractSearch ContractSearch { get; set; }

        UserInfo UserInfo;
        public int? OrderId
        {
            get => _OrderId;
            set { SetProperty(ref _OrderId, value); }
        }
        private int? _OrderId;

        public bool OrderSelected
        {
            get => _OrderSelected;
            set { SetProperty(ref _OrderSelected, value); }
        }
        private bool _OrderSelected;

        public string OrderClientName
        {
            get => _OrderClientName;
            set { SetProperty(ref _OrderClientName, value); }
        }
        private string _OrderClientName;

        public string OrderDates
        {
            get => _OrderDates;
            set { SetProperty(ref _OrderDates, value); }
        }
        private string _OrderDates;

        public int? WorksiteId
        {
            get => _WorksiteId;
            set { SetProperty(ref _WorksiteId, value); }
        }
        private int? _WorksiteId;

        public int? ClientId
        {
            get => _ClientId;
            set { SetProperty(ref _ClientId, value); }
        }
        private int? _ClientId;

        public ObservableCollection<CostCenter> CostCenters { get; set; } = new ObservableCollection<CostCenter>();

        public ObservableCollection<Worksite> Worksites { get; set; } = new ObservableCollection<Worksite>();

        /// <summary>
        /// The field is set before SelectedWorksite runs because ResetCostCenter reads
        /// WorksiteSelectedItem to rebuild the cost-center list. A null value skips worksite
        /// handling but still rechecks calendar readiness.
        /// </summary>
        public Worksite WorksiteSelectedItem
        {
            get => _WorksiteSelectedItem;
            set
            {
                SetProperty(ref _WorksiteSelectedItem, value);
                if (!Loading && value != null) SelectedWorksite(value);
                CheckReadyForCalendar();
            }
        }
        private Worksite _WorksiteSelectedItem;

        /// <summary>
        /// True only when the selected worksite has at least one cost center; when false, a cost
        /// center is not required for the calendar and is sent as null on save.
        /// </summary>
        public bool CostCenterAllowed
        {
            get => _CostCenterAllowed;
            set { SetProperty(ref _CostCenterAllowed, value); }
        }
        private bool _CostCenterAllowed;

        public CostCenter CostCenterSelectedItem
        {
            get => _CostCenterSelectedItem;
            set { SetProperty(ref _CostCenterSelectedItem, value); CheckReadyForCalendar(); }
        }
        private CostCenter _CostCenterSelectedItem;

        public ObservableCollection<Classification> Classes { get; set; } = new ObservableCollection<Classification>();
        public Classification ClassSelectedItem
        {
            get => _ClassSelectedItem;
            set { SetProperty(ref _ClassSelectedItem, value); CheckReadyForCalendar(); }
        }
        private Classification _ClassSelectedItem;
        public int ClassSelectedIndex
        {
            get => _ClassSelectedIndex;
            set { SetProperty(ref _ClassSelectedIndex, value); }
        }
        /// <summary>
        /// Starts at -1 so no class is preselected until an order with exactly one class sets it to
        /// 0.
        /// </summary>
        private int _ClassSelectedIndex = -1;

        public ObservableCollection<Area> Areas { get; set; } = new ObservableCollection<Area>();
        public Area AreaSelectedItem
        {
            get => _AreaSelectedItem;
            set { SetProperty(ref _AreaSelectedItem, value); CheckReadyForCalendar(); }
        }
        private Area _AreaSelectedItem;
        public int AreaSelectedIndex
        {
            get => _AreaSelectedIndex;
            set { SetProperty(ref _AreaSelectedIndex, value); }
        }
        private int _AreaSelectedIndex = -1;

        public bool ReadyForCalendar
        {
            get => _ReadyForCalendar;
            set { SetProperty(ref _ReadyForCalendar, value); }
        }
        private bool _ReadyForCalendar;

        /// <summary>
        /// Lower bound for tappable and saved dates; SelectedOrder sets it to the order's start
        /// date, and LoadSchedules uses it to filter existing schedules.
        /// </summary>
        public DateTime CalMinDate
        {
            get => _CalMinDate;
            set { SetProperty(ref _CalMinDate, value); }
        }
        private DateTime _CalMinDate = DateTime.Now;

        public DateTime CalMaxDate
        {
            get => _CalMaxDate;
            set { SetProperty(ref _CalMaxDate, value); }
        }
        /// <summary>
        /// Upper bound, 30 days ahead until an order is chosen, then the order's end date.
        /// </summary>
        private DateTime _CalMaxDate = DateTime.Now.AddDays(30);

        public CalendarCellStyle CalTodayStyle
        {
            get => _CalTodayStyle;
            set { SetProperty(ref _CalTodayStyle, value); }
        }
        private CalendarCellStyle _CalTodayStyle = new CalendarCellStyle { BorderColor = Color.LightBlue };

        public DateTime? CalDisplayDate
        {
            get => _CalDisplayDate;
            set { SetProperty(ref _CalDisplayDate, value); }
        }
        private DateTime? _CalDisplayDate = DateTime.Now;

        public DateTime? CalSelectedDate
        {
            get => _CalSelectedDate;
            set { SetProperty(ref _CalSelectedDate, value); }
        }
        private DateTime? _CalSelectedDate;

        /// <summary>
        /// Handed to the calendar through LoadCalendar so it can ask EvaluateCellStyle for each
        /// cell's look.
        /// </summary>
        public Func<CalendarCell, CalendarCellStyle> SetStyleForCellFunc =>
            new Func<CalendarCell, CalendarCellStyle>(EvaluateCellStyle);

        /// <summary>
        /// Days that already have a schedule, drawn with red text; filled by LoadSchedules and
        /// extended by AddSchedules.
        /// </summary>
        private List<DateTime> ScheduleDates { get; } = new List<DateTime>();

        /// <summary>
        /// Days the user has toggled on and not yet saved; each entry is a date with no time part.
        /// </summary>
        private List<DateTime> CurrentDateSelections { get; } = new List<DateTime>();

        public TimeSpan StartTime
        {
            get => _StartTime;
            set { SetProperty(ref _StartTime, value); }
        }
        private TimeSpan _StartTime;

        public TimeSpan Hours
        {
            get => _Hours;
            set { SetProperty(ref _Hours, value); CheckReadyForSave(); }
        }
        private TimeSpan _Hours;

        public bool ReadyForSave
        {
            get => _ReadyForSave;
            set { SetProperty(ref _ReadyForSave, value); }
        }
        private bool _ReadyForSave;

        /// <summary>
        /// Set by AddSchedules when the server reports at least one added schedule, so
        /// AddSchedulesDialog knows to publish ScheduleChangedEvent.
        /// </summary>
        private bool IsNewScheduleAdded { get; set; }

        private IUserInstanceService UserInstance { get; }
        private IProfileService ProfileService { get; }
        private IEventAggregator EventAggregator { get; }
        private IOrderRepository OrderRepository { get; }
        private IScheduleRepository ScheduleRepository { get; }
        private IErrorService ErrorService { get; }
        public INavigationService NavigationService { get; }
        #endregion

        #region Commands
        public DelegateCommand OrderCommand { get; private set; }
        public DelegateCommand GetWorksitesCommand { get; private set; }
        public DelegateCommand<string> SaveCommand { get; set; }
        #endregion

        /// <summary>
        /// The display and selected dates are passed by ref to the backing fields, so a handler can
        /// write them directly, without the property-change notification that the setters raise.
        /// </summary>
        public delegate void LoadCalendarAction(int orderId, DateTime minDate, DateTime maxDate,
        Func<CalendarCell, CalendarCellStyle> CellStyleFunc, ref DateTime? displayDate,
        ref DateTime? selectedDate, CalendarCellStyle todayCellCell, Action<DateTime?> CalCellTapped);
        public event LoadCalendarAction LoadCalendar;

        #region New Code
        /// <summary>
        /// Toggles a tapped day in or out of the pending selection when it falls inside the
        /// calendar range. Clearing CalSelectedDate keeps the calendar's own selection from
        /// showing, and the display date moves to the tapped day. Readiness is rechecked even for a
        /// rejected tap.
        /// </summary>
        private void CalCellTapped(DateTime? cellDate)
        {
            if (IsValidDate(cellDate))
            {
                DateTime dateValue = cellDate.Value.Date;
                if (CurrentDateSelections.Contains(dateValue)) CurrentDateSelections.Remove(dateValue);
                else CurrentDateSelections.Add(dateValue);
                CalSelectedDate = null;
                CalDisplayDate = dateValue;
            }
            CheckReadyForSave();

        }

        /// <summary>
        /// Compares only the date part of the tapped value; a null value is never valid.
        /// </summary>
        private bool IsValidDate(DateTime? dateTime) => (dateTime != null) ? (CalMinDate <= dateTime.Value.Date && dateTime.Value.Date <= CalMaxDate) : false;

        /// <summary>
        /// Returns null, which leaves the default look, for non-day cells and for days that are
        /// neither scheduled nor selected. A selected day gets white text on cornflower blue
        /// whether or not it is also scheduled; a scheduled day that is not selected gets red text.
        /// </summary>
        public CalendarCellStyle EvaluateCellStyle(CalendarCell cell)
        {
            if (!(cell.Type == CalendarCellType.Day && cell is CalendarDateCell cellDate)) return null;

            bool HasSchedule = ScheduleDates.Contains(cellDate.Date.Date);
            bool HasSelection = CurrentDateSelections.Contains(cellDate.Date.Date);
            if (!HasSelection && !HasSchedule) return null;

            CalendarCellStyle styleForDate = new CalendarCellStyle
            {
                BorderColor = Color.Default,
                TextColor = HasSelection ? Color.White : Color.Red
            };
            if (HasSelection) styleForDate.BackgroundColor = Color.CornflowerBlue;
            return styleForDate;
        }
        #endregion

        #region Constructor
        public ContractSchedulesPageViewModel(IOrderRepository orderRepository, IEventAggregator eventAggregator,
        IScheduleRepository scheduleRepository, IErrorService errorService, INavigationService navigationService,
        IProfileService profileService, IUserInstanceService userInstance, IDialogService dialogService) : base(dialogService)
        {
            UserInstance = userInstance;
            EventAggregator = eventAggregator;
            OrderRepository = orderRepository;
            ScheduleRepository = scheduleRepository;
            ErrorService = errorService;
            NavigationService = navigationService;
            ProfileService = profileService;

            // SaveCommand observes ReadyForSave, so the bound button enables and disables as
            // CheckReadyForSave updates that property.
            OrderCommand = new DelegateCommand(OrderSelection);
            GetWorksitesCommand = new DelegateCommand(GetWorksites);
            SaveCommand = new DelegateCommand<string>(SaveSchedulesAsync).ObservesCanExecute(() => ReadyForSave);
        }
        #endregion


        #region Navigation & Page Methods
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Returning by back navigation keeps the current selections instead of reloading
            // everything.
            if (parameters.GetNavigationMode() != NavigationMode.Back) // Disregard Back Navigation
            {
                ProgressResult loadPageResult = await RunTaskWithProgressDialog(LoadPage, "Loading");
                if (!loadPageResult.Success) await DialogService.AlertAsync(loadPageResult.Message, loadPageResult.Title, Resource.OK);
            }
        }

        /// <summary>
        /// Starts both repository requests before awaiting user info so they run together. UserInfo
        /// must be loaded before LoadOrders, because a single open order is auto-selected there and
        /// SelectedOrder reads the user's default times. Schedules load last because their filter
        /// uses the calendar range, which that selection may have narrowed. Any thrown exception is
        /// logged and returned as a failed result.
        /// </summary>
        private async Task<ProgressResult> LoadPage()
        {
            try
            {
                Task<RepositoryResult<ContractSearch>> contractSearchTask = OrderRepository.ContractSearchAsync(null);
                Task<RepositoryResult<ProfileSchedules>> scheduleSearchTask = ScheduleRepository.GetSchedulesAsync(false);

                UserInfo = await UserInstance.GetUserInfoAsync();

                ProgressResult loadOrdersResult = await LoadOrders(contractSearchTask);
                if (!loadOrdersResult.Success) return loadOrdersResult;

                ProgressResult loadSchedulesResult = await LoadSchedules(scheduleSearchTask);
                if (!loadSchedulesResult.Success) return loadSchedulesResult;

                return new ProgressResult(true);
            }
            catch (Exception ex) { return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, nameof(ContractSchedulesPageViewModel) + ".LoadPage")); }
        }

        private async Task<ProgressResult> LoadOrders(Task<RepositoryResult<ContractSearch>> contractSearchTask)
        {
            // A Failure status falls back to a fixed message when the repository gives no text; a
            // missing payload is also a failure.
            RepositoryResult<ContractSearch> contractRepoResult = await contractSearchTask;
            if (contractRepoResult.Status == RepositoryResultStatus.Failure)
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(contractRepoResult.ErrorMsg)
                ? "Request for contract data failed." : contractRepoResult.ErrorMsg);
            if (contractRepoResult.Data == null) return new ProgressResult(false, Resource.Error, "No contract data received.");

            ContractSearch = new ContractSearch { Clients = contractRepoResult.Data.Clients, Orders = new List<ContractOrder>() };
            // An order with a null end date throws here, and LoadPage's handler turns that into an
            // error result.
            foreach (ContractOrder order in contractRepoResult.Data.Orders)
                if (order.OrderEndDate.Value >= DateTime.Now) ContractSearch.Orders.Add(order); // keep only non expired orders

            // With exactly one open order it is selected at once; with none or several, every
            // selection is cleared.
            if (ContractSearch.Orders.Count == 1) SelectedOrder(ContractSearch.Orders[0].OrderId) ;
            else ResetSelections();

            return new ProgressResult(true);
        }

        private async Task<ProgressResult> LoadSchedules(Task<RepositoryResult<ProfileSchedules>> scheduleSearchTask)
        {
            RepositoryResult<ProfileSchedules> scheduleRepoResult = await scheduleSearchTask;
            if (scheduleRepoResult.Status == RepositoryResultStatus.Failure)
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(scheduleRepoResult.ErrorMsg)
                ? "Request for schedule data failed." : scheduleRepoResult.ErrorMsg);

            // Cleared first so a reload never keeps stale days; null data leaves the set empty and
            // still succeeds.
            ScheduleDates.Clear();
            if (scheduleRepoResult.Data != null)
                foreach (var s in scheduleRepoResult.Data.Schedules.Where(s => s.StartDateTime >= CalMinDate && s.StartDateTime <= CalMaxDate))
                    ScheduleDates.Add(s.StartDateTime.Date);

            return new ProgressResult(true);
        }

        /// <summary>
        /// Applies an order: it sets the client, the label texts, the calendar range and display
        /// date, the worksite, class and area lists, and the default start time and duration. A
        /// null id, or an id not among the open orders, resets all selections. Pending date
        /// selections are cleared because they belonged to the previous range.
        /// </summary>
        private void SelectedOrder(int? orderId)
        {
            if (ContractSearch == null) return;
            OrderId = orderId;
            if (OrderId.HasValue)
            {
                OrderSelected = true;
                // SingleOrDefault throws if two orders share the id.
                ContractOrder order = ContractSearch.Orders.SingleOrDefault(o => o.OrderId.HasValue && o.OrderId.Value == OrderId.Value);
                if (order == null)
                {
                    ResetSelections();
                    return;
                }

                ClientId = order.ClientId;
                OrderClientName = string.IsNullOrWhiteSpace(order.ClientName) ? OrderNotSelected : order.ClientName;
                CurrentDateSelections.Clear();
                // Shows the order's start and end dates in month/day/year form joined by a dash; a
                // missing date leaves its side empty.
                OrderDates = order.OrderStartDate?.ToString("MM/dd/yyyy") + " - " + order.OrderEndDate?.ToString("MM/dd/yyyy");
                CalMinDate = order.OrderStartDate.Value.Date;
                CalMaxDate = order.OrderEndDate.Value.Date;
                CalDisplayDate = CalculateDisplayDate();

                if (order.ClientId.HasValue)
                {
                    // Keeps only the worksites of the order's client whose id equals the order's
                    // worksite, so normally at most one matches.
                    List<Worksite> worksites = ContractSearch.Clients.Where(c => c.ClientId == order.ClientId)
                    .Select(c => c.Worksites.Where(ws => ws.WorksiteId == order.WorksiteId)).SelectMany(x => x).ToList();
                    Worksites.Clear();
                    foreach (Worksite ws in worksites) Worksites.Add(ws);
                    // Cleared before the worksite is assigned, so readiness stays false until
                    // SelectedWorksite sets the id again.
                    WorksiteId = null;
                    // One match is selected automatically, which through the setter loads its cost
                    // centers; otherwise nothing is selected and the cost-center list is emptied.
                    WorksiteSelectedItem = worksites != null && worksites.Count == 1 ? worksites[0] : null;
                    if (WorksiteSelectedItem == null) ResetCostCenter();
                }

                Classes.Clear();
                foreach (Classification c in order.Classes)
                    Classes.Add(c);

                if (Classes.Count() == 1) ClassSelectedIndex = 0;
                else ClassSelectedIndex = -1;

                Areas.Clear();
                foreach (Area a in order.Areas)
                    Areas.Add(a);

                if (Areas.Count() == 1) AreaSelectedIndex = 0;
                else AreaSelectedIndex = -1;

                StartTime = UserInfo.UserSettings.DefaultAvailabilityStartTime;
                // Duration is derived from the user's default availability start and end times by
                // an extension method; the Hours setter then rechecks save readiness.
                Hours = UserInfo.UserSettings.DefaultAvailabilityStartTime.GetDifferenceBetweenTimeSpansForDurationPicker(UserInfo.UserSettings.DefaultAvailabilityEndTime);
            }
            else ResetSelections();
        }

        /// <summary>
        /// Opens the calendar on today when today lies in the order range, otherwise on the range
        /// start.
        /// </summary>
        private DateTime CalculateDisplayDate() =>
            ((DateTime.Now.Date >= CalMinDate && DateTime.Now.Date <= CalMaxDate) ? DateTime.Now : CalMinDate);

        /// <summary>
        /// Nulling the selected item first runs its setter's readiness check before the list and
        /// cost centers are cleared.
        /// </summary>
        private void ResetWorksite()
        {
            WorksiteId = null;
            WorksiteSelectedItem = null;
            Worksites.Clear();
            ResetCostCenter();
        }

        /// <summary>
        /// Resets the cost centers for the newly selected worksite, then records its id and
        /// preselects a cost center. The Loading flag is cleared in finally so an exception cannot
        /// leave it set.
        /// </summary>
        private void SelectedWorksite(Worksite worksite)
        {
            try
            {
                Loading = true;
                WorksiteId = null;
                ResetCostCenter();
                if (worksite != null)
                {
                    WorksiteId = worksite.WorksiteId;
                    SelectedCostCenter(worksite);
                }
            }
            finally { Loading = false; }
        }

        /// <summary>
        /// Rebuilds the bindable cost-center list from the currently selected worksite and
        /// recomputes whether a cost center applies.
        /// </summary>
        private void ResetCostCenter()
        {
            CostCenters.Clear();
            CostCenterSelectedItem = null;
            CostCenterAllowed = WorksiteSelectedItem != null && WorksiteSelectedItem.CostCenters != null && WorksiteSelectedItem.CostCenters.Count > 0;
            if (CostCenterAllowed)
                foreach (CostCenter c in WorksiteSelectedItem.CostCenters.ToList())
                    CostCenters.Add(c);
        }

        /// <summary>
        /// Prefers the cost center named on the current order and falls back to the worksite's
        /// first one. It relies on OrderId having a value and on the order being among the open
        /// orders.
        /// </summary>
        private void SelectedCostCenter(Worksite worksite)
        {
            if (CostCenterAllowed)
            {
                ContractOrder order = ContractSearch.Orders
                .SingleOrDefault(o => o.OrderId.HasValue && o.OrderId.Value == OrderId.Value);
                CostCenter cost = worksite.CostCenters.SingleOrDefault(c => c.Id == order.CostCenterId);
                if (cost != null) CostCenterSelectedItem = cost;
                else CostCenterSelectedItem = worksite.CostCenters.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the page to its no-order state; pending date selections and the calendar range
        /// are left as they are.
        /// </summary>
        private void ResetSelections()
        {
            OrderId = null;
            OrderSelected = false;
            OrderClientName = OrderNotSelected;
            OrderDates = null;
            ResetWorksite();
            Classes.Clear();
            Areas.Clear();
        }

        /// <summary>
        /// The calendar is ready when an order, a worksite, a class, an area and, when cost centers
        /// apply, a cost center are all chosen. Each time this is true LoadCalendar is raised
        /// again, so listeners receive the current range and ref access to the date fields.
        /// </summary>
        private void CheckReadyForCalendar()
        {
            ReadyForCalendar = OrderId.HasValue && WorksiteId.HasValue && (!CostCenterAllowed || CostCenterSelectedItem != null)
            && ClassSelectedItem != null && AreaSelectedItem != null;
            if (ReadyForCalendar) LoadCalendar?.Invoke(OrderId.Value, CalMinDate, CalMaxDate, SetStyleForCellFunc, ref _CalDisplayDate,
            ref _CalSelectedDate, _CalTodayStyle, CalCellTapped);
        }

        /// <summary>
        /// Duration must be above 0 and at most 24 hours; for example 8 hours passes, while 0 or 25
        /// hours fails. At least one pending date is also required.
        /// </summary>
        private void CheckReadyForSave()
        {
            bool ValidHours = Hours.TotalHours > 0 && Hours.TotalHours <= 24;
            ReadyForSave = ReadyForCalendar && ValidHours && CurrentDateSelections.Count > 0;
        }

        /// <summary>
        /// Opens the selection list page with one row per open order, marking the current one.
        /// ContractSelected receives the chosen rows when the list closes.
        /// </summary>
        private async void OrderSelection()
        {
            if (ContractSearch == null) return;

            SelectionListPageConfig model = new SelectionListPageConfig
            {
                PageTitle = OrderNotSelected,
                ReturnSelectedItemsOnBackButtonPressed = true,
                ShowSeparatorsBetweenListItems = true,
                HandleModalClosing = ContractSelected,
                ListItems = ContractSearch.Orders.Select(c => new SelectionItem
                {
                    ShowDetail = true,
                    IntKey = c.OrderId,
                    Text = c.ClientName,
                    Selected = OrderId.HasValue && c.OrderId.Value == OrderId.Value,
                    Detail = c.OrderStartDate?.ToString("MM/dd/yyyy") + " - " + c.OrderEndDate?.ToString("MM/dd/yyyy")
                }).ToList()
            };
            NavigationParameters parameters = new NavigationParameters
            {
                { "SelectionListPageConfigKey", model }
            };
            await NavigationService.NavigateToThisPage("SelectionListPage", false, parameters, true, true);
        }

        /// <summary>
        /// A null or empty result leaves the selection unchanged; more than one row makes
        /// SingleOrDefault throw, which is logged and ignored.
        /// </summary>
        private void ContractSelected(List<SelectionItem> contracts)
        {
            try
            {
                SelectionItem selectedOrder = contracts?.SingleOrDefault();
                if (selectedOrder != null) SelectedOrder(selectedOrder.IntKey);
            }
            catch (Exception ex) { ErrorService.BuildAndLogError(ex, nameof(ContractSchedulesPageViewModel) + ".ContractSelected"); }
        }

        /// <summary>
        /// Fetches the full worksite list of the order's client, replacing the single-worksite list
        /// built by SelectedOrder, then shows it for picking. On failure the user sees an alert and
        /// no picker opens.
        /// </summary>
        private async void GetWorksites()
        {
            ProgressResult loadWorksitesResult = await RunTaskWithProgressDialog(LoadWorksites, "Checking Worksites");
            if (!loadWorksitesResult.Success)
            {
                await DialogService.AlertAsync(loadWorksitesResult.Message, loadWorksitesResult.Title, Resource.OK);
                return;
            }

            SelectionListPageConfig model = new SelectionListPageConfig
            {
                PageTitle = "Select Worksite",
                ReturnSelectedItemsOnBackButtonPressed = true,
                ShowSeparatorsBetweenListItems = true,
                HandleModalClosing = WorksiteSelected,
                ListItems = Worksites.Select(ws => new SelectionItem
                {
                    ShowDetail = true,
                    IntKey = ws.WorksiteId,
                    Text = ws.WorksiteName,
                    Selected = WorksiteId == ws.WorksiteId,
                    Detail = ws.Address?.City + ", " + ws.Address?.State
                }).ToList()
            };
            NavigationParameters parameters = new NavigationParameters
            {
                { "SelectionListPageConfigKey", model }
            };
            await NavigationService.NavigateToThisPage("SelectionListPage", false, parameters, true, true);
        }

        /// <summary>
        /// The chosen row's key is looked up in the refreshed list; First throws when it is not
        /// found, and the exception is logged.
        /// </summary>
        private void WorksiteSelected(List<SelectionItem> selectedWorksites)
        {
            try
            {
                SelectionItem selectedWorksite = selectedWorksites?.SingleOrDefault();

                if (selectedWorksite != null)
                {
                    Worksite worksite = Worksites.First(f => f.WorksiteId == selectedWorksite.IntKey);
                    GetWorksiteCostCenters(worksite);
                }
            }
            catch (Exception ex) { ErrorService.BuildAndLogError(ex, nameof(ContractSchedulesPageViewModel) + ".WorksiteSelected"); }
        }

        private async Task<ProgressResult> LoadWorksites()
        {
            try
            {
                // Without an order the title carries the instruction and the message is empty.
                if (!OrderId.HasValue) return new ProgressResult(false, "Select the order first.", "");

                // The client and branch of the current order determine which worksites are
                // requested.
                ContractOrder order = ContractSearch.Orders.First(o => o.OrderId == OrderId.Value);
                RepositoryResult<Client> clientWorksitesRepoResult = await OrderRepository.GetClientWorksiteAsync(order.ClientId.Value, order.BranchId);
                if (clientWorksitesRepoResult.Status == RepositoryResultStatus.Failure)
                    return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(clientWorksitesRepoResult.ErrorMsg)
                    ? "Request for worksite failed." : clientWorksitesRepoResult.ErrorMsg);
                if (clientWorksitesRepoResult.Data == null) return new ProgressResult(false, Resource.Error, "No worksite received.");

                Worksites.Clear();
                foreach (Worksite w in clientWorksitesRepoResult.Data.Worksites) Worksites.Add(w);


                return new ProgressResult(true);
            }
            catch (Exception ex) { return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, nameof(ContractSchedulesPageViewModel) + ".LoadWorksites")); }

        }
        /// <summary>
        /// Loads cost centers before assigning the worksite, so the setter's ResetCostCenter sees
        /// the fresh list. The worksite is still selected after a failed load, using whatever cost
        /// centers it already holds.
        /// </summary>
        private async void GetWorksiteCostCenters(Worksite worksite)
        {
            ProgressResult loadCostCentersResult = await RunTaskWithProgressDialog(LoadCostcenters, "Checking CostCenters", worksite);
            if (!loadCostCentersResult.Success) await DialogService.AlertAsync(loadCostCentersResult.Message, loadCostCentersResult.Title, Resource.OK);
            WorksiteSelectedItem = worksite;
        }

        /// <summary>
        /// Takes the worksite as an object argument passed through RunTaskWithProgressDialog;
        /// anything that is not a Worksite fails with an instruction title.
        /// </summary>
        private async Task<ProgressResult> LoadCostcenters(object obj)
        {
            try
            {
                Worksite worksite = obj as Worksite;
                if (worksite == null) return new ProgressResult(false, "Select the worksite first.", "");

                RepositoryResult<Worksite> worksiteCostcenterRepoResult = await OrderRepository.GetWorksiteCostcenterAsync(worksite.WorksiteId);
                if (worksiteCostcenterRepoResult.Status == RepositoryResultStatus.Failure)
                    return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(worksiteCostcenterRepoResult.ErrorMsg)
                    ? "Request for costcenter failed." : worksiteCostcenterRepoResult.ErrorMsg);
                if (worksiteCostcenterRepoResult.Data == null) return new ProgressResult(false, Resource.Error, "No costcenter received.");

                // The worksite's own cost-center collection is replaced in place so later reads of
                // the selected item see the server data.
                worksite.CostCenters.Clear();
                foreach (CostCenter c in worksiteCostcenterRepoResult.Data.CostCenters) worksite.CostCenters.Add(c);

                return new ProgressResult(true);
            }
            catch (Exception ex) { return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, nameof(ContractSchedulesPageViewModel) + ".LoadCostcenters")); }
        }
        #endregion

        #region Save
        /// <summary>
        /// Does nothing when no dates are pending; the value string is passed through to the dialog
        /// flow.
        /// </summary>
        private void SaveSchedulesAsync(string value)
        {
            if (!CurrentDateSelections.Any()) return;
            AddSchedulesDialog(value);
        }

        /// <summary>
        /// When client credentials are enabled, the pending dates are checked first and a failure
        /// stops the save with an alert. After adding, ScheduleChangedEvent is published whenever
        /// at least one schedule was added, even if others failed. The result is always shown, and
        /// a successful save with value "bye" returns to the root page.
        /// </summary>
        private async Task<bool> AddSchedulesDialog(string value)
        {
            if (UserInfo.ApplicationSettings.IsClientCredentialEnabled)
            {
                ProgressResult verifyResult = await RunTaskWithProgressDialog(VerifyProfileDocumentCredential, Resource.VerifyingCredentialMessage);
                if (!verifyResult.Success)
                {
                    await DialogService.AlertAsync(verifyResult.Message, verifyResult.Title);
                    return verifyResult.Success;
                }
            }

            ProgressResult result = await RunTaskWithProgressDialog(AddSchedules, "Adding Items");
            if (IsNewScheduleAdded) EventAggregator.GetEvent<ScheduleChangedEvent>().Publish();
            await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            if (result.Success && value == "bye") await NavigationService.GoRootPageAsync(NavigationService.GetRootPage());

            return result.Success;
        }

        /// <summary>
        /// Builds one request per pending date, all sharing the current worksite, class, area, cost
        /// center, start time and duration. Dates the server added move from the pending set into
        /// the scheduled set. A repository error keeps the rest pending and returns a failure;
        /// otherwise pending dates are cleared and success means no failed entries.
        /// </summary>
        private async Task<ProgressResult> AddSchedules()
        {
            IsNewScheduleAdded = false;

            List<AddScheduleDto> schedulesToAdd = new List<AddScheduleDto>();
            foreach (DateTime calDate in CurrentDateSelections)
            {
                AddScheduleDto scheduleToAdd = new AddScheduleDto
                {
                    AreaId = AreaSelectedItem.Id,
                    ClassId = ClassSelectedItem.Id,
                    CostCenterId = CostCenterAllowed ? (int?)CostCenterSelectedItem.Id : null,
                    Hours = Convert.ToDecimal(Hours.TotalHours),
                    StartDateTime = calDate.Add(StartTime),
                    WorksiteId = WorksiteId.Value
                };
                schedulesToAdd.Add(scheduleToAdd);
            }
            RepositoryResult<ContractSchedulesAddResult> contractSchedulesResult = await ScheduleRepository.ContractSchedulesAddAsync(OrderId.Value, schedulesToAdd);

            // A missing payload is reported as an error before any summary is built.
            if (contractSchedulesResult.Data == null)
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(contractSchedulesResult.ErrorMsg)
                    ? "No add schedules data received." : contractSchedulesResult.ErrorMsg);

            string resultDetail = string.Empty; // Track any errors for summary
            if (contractSchedulesResult.Data != null && contractSchedulesResult.Data.Schedules.Count > 0)
            {
                IsNewScheduleAdded = true;
                resultDetail += "Contract Schedules Added:" + Environment.NewLine + string.Join(Environment.NewLine,
                    contractSchedulesResult.Data.Schedules.Select(s => "• " + s.StartDateTime.ToString("MM/dd/yyyy") + " @ " + s.StartDateTime.ToString("HH:mm"))) + Environment.NewLine;
                foreach (Schedule s in contractSchedulesResult.Data.Schedules)
                {
                    // The date leaves the pending set only when it was not already marked as
                    // scheduled, which also keeps ScheduleDates free of duplicates.
                    if (!ScheduleDates.Contains(s.StartDateTime.Date))
                    {
                        ScheduleDates.Add(s.StartDateTime.Date);
                        CurrentDateSelections.Remove(s.StartDateTime.Date);
                    }
                }
            }
            if (contractSchedulesResult.Data != null && contractSchedulesResult.Data.FailedAddSchedules.Count > 0)
                resultDetail += Environment.NewLine + "Contract Schedules Failed:" + Environment.NewLine + string.Join(Environment.NewLine,
                    contractSchedulesResult.Data.FailedAddSchedules.Select(s => "• " + s.ErrorMessage)) + Environment.NewLine;
            // Any repository error message makes the whole result a failure, after it is appended
            // to the summary unless it already appears there.
            if (!string.IsNullOrWhiteSpace(contractSchedulesResult.ErrorMsg))
            {
                string contractSchedErrorMsg = string.IsNullOrWhiteSpace(contractSchedulesResult.ErrorMsg) ? "Request to add schedules failed." : contractSchedulesResult.ErrorMsg;
                if (!resultDetail.Contains(contractSchedErrorMsg)) resultDetail += Environment.NewLine + contractSchedErrorMsg;
                return new ProgressResult(false, Resource.Error, resultDetail);
            }

            // Reached without a repository error; clearing selections also disables saving and
            // resets the calendar view.
            CurrentDateSelections.Clear();
            CheckReadyForSave();
            CalSelectedDate = null;
            CalDisplayDate = CalculateDisplayDate();
            return new ProgressResult(contractSchedulesResult.Data.FailedAddSchedules.Count == 0, "Add Contract Schedule Results", resultDetail);// Results summary 
        }

        /// <summary>
        /// Sends one validation request per pending date, in ascending date order, for the current
        /// client and worksite. A non-OK status returns the error text with its status code. Any
        /// date with invalid required documents makes the check fail, and the message lists each
        /// such date with its formatted reason.
        /// </summary>
        private async Task<ProgressResult> VerifyProfileDocumentCredential()
        {
            try
            {
                List<CredentialValidationRequestDto> scheduleDates = new List<CredentialValidationRequestDto>();
                foreach (DateTime date in CurrentDateSelections.OrderBy(a => a.Date))
                    scheduleDates.Add(new CredentialValidationRequestDto
                    {
                        ClientId = this.ClientId.Value,
                        WorksiteId = this.WorksiteId.Value,
                        DateToValidate = date.Date
                    });

                ApiReturnData<List<ClientWorksiteCredentialResponseDto>> response =
                    await ProfileService.VerifyProfileDocumentCredential(this.UserInstance.ProfileId, scheduleDates);

                if (response.StatusCode != HttpStatusCode.OK)
                    return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, $"{response.ErrorMsg} [{response.StatusCode}]");

                List<ClientWorksiteCredentialResponseDto> invalidResult = response.Data
                .Where(rlt => rlt.InvalidRequiredDocuments.Count > 0).ToList();
                if (invalidResult.Count > 0)
                {
                    string msg = $"Please, review these date(s).";
                    invalidResult.ForEach(rlt => msg = $"{msg}{Environment.NewLine}{rlt.ValidationDate}:{Environment.NewLine}{rlt.InvalidReasonFormatted}{Environment.NewLine}");
                    return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, msg);
                }

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                string errorMsg = this.ErrorService.BuildAndLogError(ex, nameof(ContractSchedulesPageViewModel) + ".VerifyProfileDocumentCredential");
                return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, errorMsg);
            }
        }
        #endregion
    }
}
