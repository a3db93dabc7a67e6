/*
 * Wraps Xamarin.Essentials picking: choose or capture a photo with MediaPickerOptions, or pick a
 * file with PickOptions; options default to null and each call returns a FileResult.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RenviTro.Services.Interfaces
{
    public interface IPickerService
    {
        Task<global::Xamarin.Essentials.FileResult> PickPhotoAsync(global::Xamarin.Essentials.MediaPickerOptions options = null);

        Task<global::Xamarin.Essentials.FileResult> CapturePhotoAsync(global::Xamarin.Essentials.MediaPickerOptions options = null);

        Task<global::Xamarin.Essentials.FileResult> PickFileAsync(global::Xamarin.Essentials.PickOptions options = null);
    }
}
