/*
 * Backs a popup that shows one contact: navigation hands in a ContactViewModel under
 * "MessageContactKey", which is exposed through Contact for binding, and the popup leaves right
 * away if none arrives.
 */
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace RenviTro.Views
{
    public class ClientDetailsPopupViewModel : BaseViewModel
    {
        private IErrorService _errorService;
        ICommonNavigation _commonNavigationService;

        private ContactViewModel _contact;
        public ContactViewModel Contact { get => _contact; set => SetProperty(ref _contact, value); }

        /// <summary>
        /// Each read of this property builds a new command bound to ClosePopup.
        /// </summary>
        public DelegateCommand ClosePopupCommand => new DelegateCommand(ClosePopup);

        public ClientDetailsPopupViewModel(IErrorService errorService,
            ICommonNavigation commonNavigationService, IDialogService dialogService,
            IConnectivityService connectivityService = null) : base(dialogService, connectivityService)
        {
            _errorService = errorService;
            _commonNavigationService = commonNavigationService;
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("MessageContactKey"))
            {
                var contact = parameters["MessageContactKey"] as ContactViewModel;
                if (contact != null)
                {
                    Contact = contact;
                    // Returning here keeps the popup open; only a usable contact skips the back
                    // navigation below.
                    return;
                }
            }

            // Reached when the key is missing or its value is null or not a ContactViewModel.
            await _commonNavigationService.NavigationService.GoBackAsync();
        }

        private async void ClosePopup()
        {
            // ClosePopup is async void, so no caller can observe a failure; the catch logs it
            // instead.
            try { await _commonNavigationService.NavigationService.GoBackAsync(); }
            catch (Exception ex) { _errorService.BuildAndLogError(ex, "ClientDetailsPopupViewModel.ClosePopup"); }
        }
    }
}
