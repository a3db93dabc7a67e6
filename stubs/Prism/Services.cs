// Stands in for Prism's page dialog service (Prism.Services), written from the app's calls. Alerts go
// through the current page's DisplayAlert, so whatever shows Xamarin.Forms alerts (the device) shows them.
using System.Threading.Tasks;
using Prism.Navigation;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    internal sealed class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            var page = PageNavigationService.GetCurrentPage();
            return page == null ? Task.CompletedTask : page.DisplayAlert(title, message, cancelButton);
        }
    }
}
