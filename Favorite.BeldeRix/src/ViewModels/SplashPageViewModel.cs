/*
 * Splash page view model with no members of its own, passing its services to BaseViewModel.
 */
using RenviTro.Services;
using RenviTro.ViewModels;

namespace Favorite.BeldeRix.ViewModels
{
    public class SplashPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Callers may omit connectivityService, so null is forwarded to the base constructor.
        /// </summary>
        public SplashPageViewModel(IDialogService dialogService, IConnectivityService connectivityService = null) :
            base(dialogService, connectivityService)
        {
        }
    }
}
