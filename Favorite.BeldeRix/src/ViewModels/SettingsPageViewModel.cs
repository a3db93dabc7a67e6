/*
 * Loads the user's profile settings into per-setting view models when the page is navigated to,
 * and saves only the changed ones when the save command runs. LoadSettingsAsync sorts the settings
 * and subscribes to each one's PropertyChanged. Any IsDirty change then recomputes SaveEnabled,
 * which gates SaveSettingsCommand. Loading and saving both run under a progress dialog and report
 * failure through an alert. Cleanup removes the subscriptions.
 */
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro.Properties;
using Prism.AppModel;

namespace Favorite.BeldeRix.ViewModels
{
    public class SettingsPageViewModel : RenviTro.ViewModels.BaseViewModel
    {
        List<ProfileSettingViewModel> settings;
        private IProfileSettingsRepository ProfileSettingsRepository { get; }

        bool saveEnabled;
        public ICommand SaveSettingsCommand { get; set; }
        private IErrorService ErrorService { get; }

        public bool SaveEnabled {
            get { return saveEnabled; }
            set { SetProperty(ref saveEnabled, value); }
        }
        public List<ProfileSettingViewModel> Settings {
            get { return settings; }
            set { SetProperty(ref settings, value); }
        }

        public SettingsPageViewModel(
        IProfileSettingsRepository profileSettingsRepository,
        IDialogService dialogService, IErrorService errorService
        ) : base(dialogService, null)
        {
            ProfileSettingsRepository = profileSettingsRepository;
            ErrorService = errorService;
            // ObservesCanExecute re-queries CanExecute whenever SaveEnabled raises
            // PropertyChanged, so the command is usable only while some setting is dirty.
            SaveSettingsCommand = new DelegateCommand(SaveSettings).ObservesCanExecute(() => SaveEnabled);
        }

        /// <summary>
        /// This is async void because it is a command handler; exceptions in SaveSettingsAsync are
        /// caught there and become a failed ProgressResult.
        /// </summary>
        async void SaveSettings()
        {

            var result = await RunTaskWithProgressDialog(SaveSettingsAsync, "Saving Changes");

            if (result.Success)
            {
                // Runs only when every dirty setting saved without a failure.
                UserInstanceService.Reset();
                await DialogService.AlertAsync("", "Settings Updated");
            }
            else
            {
                await DialogService.AlertAsync(result.Message, result.Title);
            }
        }

        async Task<ProgressResult> SaveSettingsAsync()
        {
            try
            {
                // Settings are saved one by one in display order, and the first failure stops the
                // loop. Settings saved before it stay saved and are reset, while the failing one
                // and any after it stay dirty.
                var dirtySetting = Settings.Where(s => s.IsDirty);
                foreach (var item in dirtySetting)
                {
                    var saveResult = await ProfileSettingsRepository.SaveProfileSettingAsync(item.Setting);

                    if (saveResult.Status == RepositoryResultStatus.Failure)
                        return new ProgressResult(false, RenviTro.Properties.Resource.Error, string.IsNullOrWhiteSpace(saveResult.ErrorMsg) ? "Request to save settings failed." : saveResult.ErrorMsg);

                    // Clearing the flag only after a successful save keeps a failed setting dirty
                    // for the next attempt.
                    item.ResetDirty();
                }
            }
            catch (Exception ex)
            {
                // An exception is logged through the error service, and the message it builds
                // becomes the alert text.
                return new ProgressResult(false, RenviTro.Properties.Resource.Error, ErrorService.BuildAndLogError(ex, nameof(SettingsPageViewModel) + "." + nameof(SaveSettings)));
            }

            return new ProgressResult(true);
        }

        async Task<ProgressResult> LoadSettingsAsync()
        {
            try
            {
                var result = await ProfileSettingsRepository.GetProfileSettingsAsync();

                if (result.Status == RepositoryResultStatus.Failure)
                {
                    // A repository failure is shown with a fixed title and the network error
                    // message.
                    return new ProgressResult(false, "Getting Settings", "Cannot view settings." + Environment.NewLine + Resource.NetworkErrorMessage);
                }


                // Replaces the whole list, sorted by SortOrder; SetProperty notifies the view of
                // the new list.
                Settings = result.Data.Settings.OrderBy(s => s.SortOrder).Select(s => new ProfileSettingViewModel(s)).ToList();

                foreach (var setting in Settings)
                {
                    // Each new item is subscribed so that its dirty changes update SaveEnabled.
                    setting.PropertyChanged += SettingPropertyChanged;
                }
                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, $"{nameof(SettingsPageViewModel)}.{nameof(LoadSettingsAsync)}"));
            }
        }

        private void SettingPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ProfileSettingViewModel.IsDirty))
            {
                // Rechecks all settings instead of trusting the sender, so SaveEnabled is true
                // exactly while any setting is dirty. For example, with one dirty setting that
                // then resets, it becomes false.
                SaveEnabled = Settings?.FirstOrDefault(s => s.IsDirty) != null;
            }
        }

        private void UnsubscribeOnPropertyChanged()
        {
            try
            {
                if (Settings != null)
                {

                    foreach (var setting in Settings)
                    {
                        setting.PropertyChanged -= SettingPropertyChanged;
                    }
                }
            }
            catch {
            }

        }

        public override void Cleanup()
        {
            UnsubscribeOnPropertyChanged();
        }

        /// <summary>
        /// Every navigation to the page reloads the settings from the repository.
        /// </summary>
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {          
            await PreLoad(parameters);
        }

        /// <summary>
        /// The parameters are not used in loading.
        /// </summary>
        async Task PreLoad(INavigationParameters parameters)
        {

            var result = await RunTaskWithProgressDialog(LoadSettingsAsync, "Loading...");

            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title);
            }
        }

        public void DisplayToast(string message)
        {
            DialogService.Toast(message);
        }
    }
}
