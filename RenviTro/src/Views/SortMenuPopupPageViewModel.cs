/*
 * Drives a sort menu popup. Choosing a sort type publishes it as a string through the event
 * aggregator's SortTypeSelectedEvent and then closes the popup, while the close command only goes
 * back. On leaving, it adds "NoRefresh" set to true to the outgoing navigation parameters.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro.Helpers;
using RenviTro.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using RenviTro.ViewModels;

namespace RenviTro.Views
{
    public class SortMenuPopupPageViewModel : BaseViewModel
    {
        private IEventAggregator EventAggregator { get; }
        private INavigationService NavigationService { get; }

        protected internal ILoginService LoginService { get; }

        public ICommand SelectCommand => new DelegateCommand<string>(SorTypeSelectedFunc);

        public SortMenuPopupPageViewModel(
            IDialogService dialogService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            ILoginService loginService,
            IConnectivityService connectivityService
        )
            : base(dialogService, connectivityService)
        {
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            LoginService = loginService;

        }

        public DelegateCommand CloseModalCommand => new DelegateCommand(CloseModal);

        private void CloseModal()
        {
            NavigationService.GoBackAsync();
        }

        public void SorTypeSelectedFunc(string parameters)
        {
            // Publishing comes before GoBackAsync, so subscribers get the sort type while the
            // popup is still open; the navigation task is not awaited here or in CloseModal.
            EventAggregator.GetEvent<SortTypeSelectedEvent>().Publish(parameters);
            NavigationService.GoBackAsync();
        }

        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            // The flag is added before the base call, so it is set on both the close path and the
            // selection path.
            parameters.Add("NoRefresh", true);
            return base.OnNavigatedFrom(parameters);
        }
    }
}
