/*
 * Backs a login help modal with two commands. One opens the phone dialer with the configured
 * customer service number, prefixed with "+", and the other closes the modal by navigating back.
 */
using Prism.Commands;
using Prism.Navigation;

using RenviTro.Services;
using RenviTro.ViewModels;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.ViewModels
{
    public class LoginHelpPageViewModel : BaseViewModel
    {
        private INavigationService NavigationService { get; }
        private IAppConfigurationSettings AppConfigurationSettings {get; set;}

        /// <summary>
        /// Each read of these properties builds a new command.
        /// </summary>
        public DelegateCommand CallSupportCommand => new DelegateCommand(CallSupport);
        public DelegateCommand CloseModalCommand => new DelegateCommand(CloseModal);

        public LoginHelpPageViewModel(IDialogService dialogService, INavigationService navigationService, IAppConfigurationSettings appConfigurationSettings) : base(dialogService)
        {
            NavigationService = navigationService;
            AppConfigurationSettings = appConfigurationSettings;
        }

        private void CallSupport()
        {
            // Builds a tel: URI by putting "+" before the configured number. The launch is started
            // but not awaited.
            Launcher.OpenAsync(new System.Uri($"tel:{"+" + AppConfigurationSettings.CustomerServiceNumber}"));
        }

        private void CloseModal()
        {
            NavigationService.GoBackAsync();
        }
    }
}
