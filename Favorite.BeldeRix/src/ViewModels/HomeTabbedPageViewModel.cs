/*
 * Loads the user's data each time the tabbed home page is navigated to, before the base navigation
 * handling runs. EmptyRootPage passes a request to clear the root page straight on to the
 * navigation service.
 */
using System.Threading.Tasks;
using Prism.Navigation;
using RenviTro;
using RenviTro.Services;
using RenviTro.ViewModels;

namespace Favorite.BeldeRix.ViewModels
{
    public class HomeTabbedPageViewModel : BaseViewModel
    {
        private IUserInstanceService UserInstance { get; }
        private INavigationService NavigationService { get; }

        public HomeTabbedPageViewModel(INavigationService navigationService, IUserInstanceService userInstance, IDialogService dialogService) : base(dialogService)
        {
            UserInstance = userInstance;
            NavigationService = navigationService;
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Runs first so user data is loaded before the base handler and the tabs use it.
            UserInstance.LoadUserData();
            await base.OnNavigatedTo(parameters);
        }

        public void EmptyRootPage()
        {
            NavigationService.EmptyRootPage();
        }
    }
}
