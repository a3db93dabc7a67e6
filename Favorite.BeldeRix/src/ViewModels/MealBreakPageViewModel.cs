/*
 * Drives meal and rest break entry for one pending timecard. OnNavigatedTo loads the meal option
 * lookups, takes the timecard from the navigation parameters and rebuilds one MealOptionViewModel
 * row per saved meal. Each row gets its own copy of the options plus callbacks for shift times,
 * overlap checks and validation. Adding or removing rows renumbers them and refreshes IsEmptyMeal,
 * which together with RestBreakValue and each row's validity gates DoneCommand. Done writes the
 * choices back onto the timecard, builds its time entry activities, saves it and moves on to the
 * review page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Favorite.BeldeRix.Extensions;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.Services.Interfaces;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;

namespace Favorite.BeldeRix.ViewModels
{
    public class MealBreakPageViewModel : BaseViewModel
    {
        private int? restBreakValue;
        /// <summary>
        /// Filled by LoadMealOptions, and set to an empty list on failure so rows can still be
        /// created.
        /// </summary>
        private List<LookupMealOption> MealOptions;
        public INavigationService NavigationService { get; }

        public ITimecardRepository Repository { get; }

        private ILookupRepository LookupRepository { get; }

        private IActivitiesService ActivitiesService { get; }

        /// <summary>
        /// ObservesProperty makes the command re-run CanDoneExecute whenever RestBreakValue or
        /// IsEmptyMeal raises a change.
        /// </summary>
        public DelegateCommand DoneCommand
        {
            get
            {
                return new DelegateCommand(Done, CanDoneExecute)
                   .ObservesProperty(() => RestBreakValue)
                   .ObservesProperty(() => IsEmptyMeal);
            }
        }

        public DelegateCommand<MealOptionItem> AddMealCommand
        {
            get
            {
                return new DelegateCommand<MealOptionItem>(AddMealFunc);
            }
        }

        /// <summary>
        /// Takes an object rather than a Guid; RemoveMealFunc unboxes it, so the bound parameter
        /// must be a row's Guid id.
        /// </summary>
        public DelegateCommand<object> RemoveMealCommand
        {
            get
            {
                return new DelegateCommand<object>(RemoveMealFunc);
            }
        }

        /// <summary>
        /// Empty when there is no timecard or no scheduled start; otherwise it shows the short day
        /// name, month and day, without the year.
        /// </summary>
        public string TimecardDate
        {
            get
            {
                if (this.Timecard?.ScheduledStartDateTimeDisplay == null)
                {
                    return string.Empty;
                }

                return this.Timecard.ScheduledStartDateTimeDisplay.Value.ToString("ddd, MMM d");
            }
        }

        public string WorksiteName
        {
            get { return this.Timecard?.Worksite?.WorksiteName; }
        }

        public int? RestBreakValue
        {
            get { return restBreakValue; }
            set { SetProperty(ref restBreakValue, value); }
        }

        /// <summary>
        /// Time of day of the first pending activity's start; null when any link in the chain is
        /// missing.
        /// </summary>
        public TimeSpan? StartTime
        {
            get
            {
                return this.Timecard?.PendingActivity?.FirstOrDefault()?.StartDateTimeDisplay?.TimeOfDay;
            }
        }

        /// <summary>
        /// Time of day of the last pending activity's end, null under the same conditions as
        /// StartTime.
        /// </summary>
        public TimeSpan? EndTime
        {
            get
            {
                return this.Timecard?.PendingActivity?.LastOrDefault()?.EndDateTimeDisplay?.TimeOfDay;
            }
        }

        /// <summary>
        /// Computed from the collection, so a change must be raised by hand, as
        /// MealItems_CollectionChanged and OnMealValidated do.
        /// </summary>
        public bool IsEmptyMeal
        {
            get { return MealItems.Count == 0; }
        }

        public ObservableCollection<MealOptionViewModel> MealItems { get; set; }

        private PendingTimecard Timecard { get; set; }

        /// <summary>
        /// Filled on first use by GetAllShiftDateTime and then reused.
        /// </summary>
        private List<ShifDateTime> AllShiftTimes { get; set; }

        /// <summary>
        /// True only while OnNavigatedTo restores saved meals, so row validation during that phase
        /// doesn't raise IsEmptyMeal.
        /// </summary>
        private bool IsInitialLoading { get; set; }

        private List<MealActivity> MealActivities { get; set; }

        public MealBreakPageViewModel(
            IDialogService dialogService,
            IConnectivityService connectivityService,
            ILookupRepository lookupRepository,
            INavigationService navigationService,
            ITimecardRepository repository,
            IActivitiesService activitiesService)
            : base(dialogService, connectivityService)
        {
            this.NavigationService = navigationService;
            this.Repository = repository;
            this.LookupRepository = lookupRepository;
            this.ActivitiesService = activitiesService;
            this.MealItems = new ObservableCollection<MealOptionViewModel>();
        }

        /// <summary>
        /// Returning from a later page keeps the current rows untouched instead of rebuilding them.
        /// </summary>
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            if (!parameters.ContainsKey(nameof(Timecard)))
            {
                await DialogService.AlertAsync(Resource.TimecardMissing, Resource.MissingInfoHeader);
                await this.NavigationService.NavigateToCalendarPage();
                return;
            }

            // A failed lookup only shows an alert; loading continues with an empty option list.
            ProgressResult result = await this.RunTaskWithProgressDialog(LoadMealOptions, Resource.LoadingMessaging);
            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            }

            IsInitialLoading = true;
            Timecard = parameters[nameof(Timecard)] as PendingTimecard;

            RestBreakValue = Timecard.NumberOfBreaks;

            // Saved meals are restored through AddMealFunc, so each gets a row just like a
            // user-added one.
            if (Timecard.SelectedMealOptions != null)
            {
                foreach (MealOptionItem meal in Timecard.SelectedMealOptions)
                {
                    AddMealFunc(meal);
                }
            }

            // The collection handler isn't attached yet, so numbering and IsEmptyMeal are
            // refreshed once here rather than once per restored row.
            UpdateMealItems();
            RaisePropertyChanged(nameof(TimecardDate));
            RaisePropertyChanged(nameof(WorksiteName));
            RaisePropertyChanged(nameof(StartTime));
            RaisePropertyChanged(nameof(EndTime));
            RaisePropertyChanged(nameof(IsEmptyMeal));

            // Attached only after the restore so the restored rows don't each trigger renumbering;
            // Cleanup detaches it.
            MealItems.CollectionChanged += MealItems_CollectionChanged;
            IsInitialLoading = false;
        }

        public override void Cleanup()
        {
            MealItems.CollectionChanged -= MealItems_CollectionChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Reports success unless the repository fails. The failure message uses the repository's
        /// error text, or a generic request message when that text is blank.
        /// </summary>
        private async Task<ProgressResult> LoadMealOptions()
        {
            ProgressResult ans = new ProgressResult(true);

            RepositoryResult<List<LookupMealOption>> res = await LookupRepository.GetMealOptionsLookup();
            if (res.Status == RepositoryResultStatus.Failure)
            {
                MealOptions = new List<LookupMealOption>();
                ans = new ProgressResult(false, Resource.MealOptionHeader, string.IsNullOrWhiteSpace(res.ErrorMsg) ? Resource.MealOptionRequest : res.ErrorMsg);
            }
            else
            {
                MealOptions = res.Data;
            }

            return ans;
        }

        /// <summary>
        /// Returns true when the given meal collides with any row that currently validates. Two
        /// meals are apart only if one ends at or before the other starts, so back-to-back meals
        /// are allowed, while identical starts always collide. Against 12:00–12:30, a meal at
        /// 12:30–13:00 passes and one at 12:15–12:45 collides. Both start and end must have values,
        /// since Value throws on null.
        /// </summary>
        private bool CheckTimeOverlap(MealOptionViewModel mealdt)
        {
            List<MealOptionViewModel> allMeals = MealItems.Where(m => m.IsValidate).ToList();
            DateTime myStarts = mealdt.SelectedMealOption.StartMeal.Value;
            DateTime myEnds = mealdt.SelectedMealOption.EndMeal.Value;

            foreach (MealOptionViewModel theOne in allMeals)
            {
                DateTime currentStarts = theOne.SelectedMealOption.StartMeal.Value;
                DateTime currentEnds = theOne.SelectedMealOption.EndMeal.Value;

                if (!((currentStarts <= myStarts && currentEnds <= myStarts)
                    || (myStarts <= currentStarts && myEnds <= currentStarts)) || (currentStarts == myStarts))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the shift intervals from the pending activities once and caches them. The
        /// timecard must already be set, and every activity needs display start and end values.
        /// </summary>
        private List<ShifDateTime> GetAllShiftDateTime()
        {
            if (AllShiftTimes == null)
            {
                AllShiftTimes = new List<ShifDateTime>();
                Timecard.PendingActivity.ForEach(act =>
                {
                    AllShiftTimes.Add(new ShifDateTime { Start = act.StartDateTimeDisplay.Value, End = act.EndDateTimeDisplay.Value });
                });
            }

            return AllShiftTimes;
        }

        /// <summary>
        /// Does nothing during the initial restore. Otherwise it raises the IsEmptyMeal change on a
        /// thread-pool task, which also makes DoneCommand re-check whether it can run.
        /// </summary>
        private void OnMealValidated()
        {
            if (IsInitialLoading)
            {
                return;
            }

            Task.Run(() =>
            {
                RaisePropertyChanged(nameof(IsEmptyMeal));
            });
        }

        /// <summary>
        /// Creates fresh MealOptionItem objects on every call, so rows don't share option items.
        /// </summary>
        private List<MealOptionItem> CreateDataSource()
        {
            return new List<MealOptionItem>(MealOptions.Select(lk => new MealOptionItem(lk.DecodeValueId, lk.DecodeTypeId, lk.DecodeId, lk.DecodeValueName)).ToList());
        }

        private void AddMealFunc(MealOptionItem newMeal)
        {
            var dataSource = CreateDataSource();
            // Each row gets its own option list plus these three methods of this class as
            // delegates.
            MealItems.Add(new MealOptionViewModel(dataSource, newMeal, GetAllShiftDateTime, CheckTimeOverlap, OnMealValidated));
        }

        /// <summary>
        /// First throws if no row has the given id, so the id must belong to a row still in the
        /// collection.
        /// </summary>
        private void RemoveMealFunc(object mealUxId)
        {
            var mealId = (Guid)mealUxId;
            MealItems.Remove(MealItems.First(f => f.UIID == mealId));
        }

        private void MealItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateMealItems();
            RaisePropertyChanged(nameof(IsEmptyMeal));
        }

        /// <summary>
        /// Numbers rows from 1 in collection order, so removing the second of three turns the third
        /// into 2.
        /// </summary>
        private void UpdateMealItems()
        {
            int index = 1;
            foreach (var meal in MealItems)
            {
                meal.UpdateSerialNum(index++);
            }
        }

        /// <summary>
        /// Done is allowed only when a rest break is chosen, at least one meal exists and every row
        /// validates.
        /// </summary>
        private bool CanDoneExecute()
        {
            return RestBreakValue != null && !IsEmptyMeal && !MealItems.Any(m => !m.IsValidate);
        }

        /// <summary>
        /// Collects the missing rest break message followed by each invalid row's alert text. The
        /// list always holds at least that first entry, so Aggregate can't fail. With no errors it
        /// yields an empty string and saving goes ahead; any error yields non-empty text, even when
        /// the first entry is blank.
        /// </summary>
        private async void Done()
        {
            string err = RestBreakValue == null ? Resource.RestBreakRequired : string.Empty;
            List<string> errorList = MealItems.Where(m => !m.IsValidate).Select(s => s.AlertInfo).ToList();
            errorList.Insert(0, err);

            err = errorList.Aggregate((a, b) => a + Environment.NewLine + b);

            if (!string.IsNullOrEmpty(err))
            {
                await DialogService.AlertAsync(err);
            }
            else
            {
                // Meals are stored in start order; a meal without a start sorts first because null
                // compares lowest.
                Timecard.SelectedMealOptions = MealItems.Select(s => s.SelectedMealOption).OrderBy(o => o.StartMeal?.Ticks).ToList();
                Timecard.NumberOfBreaks = RestBreakValue;
                // The meal break policy is copied from the worksite onto the timecard before the
                // activities are built.
                Timecard.TimeEntryMealBreakPolicyID = Timecard.Worksite.TimeEntryMealBreakPolicyID;

                // The service returns the timecard that is then saved and passed on, so the local
                // reference is replaced.
                Timecard = ActivitiesService.CreateTimeEntryActivity(Timecard);
                RepositoryResult<bool> res = await Repository.SavePendingTimecardAsync(Timecard);
                // On a failed save the page stays and shows an error; only a successful save
                // navigates to review.
                if (res.Status == RepositoryResultStatus.Failure)
                {
                    await DialogService.AlertAsync(Resource.UnableTimecardSave, Resource.Error);
                    return;
                }

                await NavigationService.NavigateToTimecardReview(Timecard);
            }
        }
    }
}
