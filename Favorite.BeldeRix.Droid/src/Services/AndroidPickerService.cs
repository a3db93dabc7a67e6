using RenviTro.Services.Interfaces;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.Droid.Services
{
    public class AndroidPickerService : IPickerService
    {
        /// <summary>
        /// Calls go straight to Xamarin.Essentials; permissions and cancellation follow its
        /// behaviour, and a cancelled pick yields null.
        /// </summary>
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            //We leverage the Xamarin Essentials api from droid
            return MediaPicker.CapturePhotoAsync(options);
        }

        public Task<FileResult> PickFileAsync(PickOptions options = null)
        {
            //We leverage the Xamarin Essentials api from droid
            return FilePicker.PickAsync(options);
        }

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            //We leverage the Xamarin Essentials api from droid
            return MediaPicker.PickPhotoAsync(options);
        }
    }
}
