/*
 * Lets the user take a photo, pick a photo or browse for a file, and returns the result as a
 * FileDataDto, or null when nothing is chosen. PickSingleMedia shows an action sheet and, by the
 * chosen text, calls one of the three Open methods. Each Open method awaits its IPickerService
 * call and passes the FileResult to ReadFile. ReadFile copies the stream to bytes and hands them
 * to IFileProcessor.ProcessFile. SetBusyAction, when set, is told when processing starts and when
 * it ends.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using RenviTro.Services;
using RenviTro.Services.Interfaces;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.Droid.Services
{
    /// <summary>
    /// Takes or picks a photo, or picks a file, through the platform pickers and hands back its
    /// bytes; null when the user cancels.
    /// </summary>
    public class AndroidMediaPicker : IMediaPicker
    {
        /// <summary>
        /// The switch in PickSingleMedia matches on these strings, so the sheet's option text and
        /// the case labels stay the same by sharing them.
        /// </summary>
        private const string TakePhoto = "Take a Photo";
        private const string ChoosePhoto = "Choose Photo";
        private const string BrowseFiles = "Browse Files";

        private readonly IPickerService pickerService;
        private readonly IFileProcessor fileProcessor;
        private readonly IDialogService dialogService;

        public AndroidMediaPicker(IPickerService pickerService, IFileProcessor fileProcessor, IDialogService dialogService)
        {
            this.pickerService = pickerService;
            this.fileProcessor = fileProcessor;
            this.dialogService = dialogService;
        }

        public Action<bool, string> SetBusyAction { get; set; }

        public async Task<FileDataDto> PickSingleMedia(bool includeBrowseOption = true, string DialogCaption = "Choose media")
        {
            var options = includeBrowseOption ? new[] { TakePhoto, ChoosePhoto, BrowseFiles } : new[] { TakePhoto, ChoosePhoto };
            // Cancel, or any text not among the options, falls to the default case and yields
            // null.
            var choice = await dialogService.ActionSheetAsync(DialogCaption, "Cancel", null, null, options);

            switch (choice)
            {
                case TakePhoto:
                    return await OpenCamera();
                case ChoosePhoto:
                    return await OpenPictureBrowser();
                case BrowseFiles:
                    return await OpenFileBrowser();
                default:
                    return null;
            }
        }

        public async Task<FileDataDto> OpenFileBrowser()
        {
            return await ReadFile(await pickerService.PickFileAsync());
        }

        public async Task<FileDataDto> OpenCamera()
        {
            return await ReadFile(await pickerService.CapturePhotoAsync());
        }

        public async Task<FileDataDto> OpenPictureBrowser()
        {
            return await ReadFile(await pickerService.PickPhotoAsync());
        }

        /// <summary>
        /// From API 29 the app reads what the user picks and writes its own folders without a
        /// storage permission; the app asks for none below that.
        /// </summary>
        public async Task<bool> CheckStoragePermission(bool showError)
        {
            // Below SDK 29 the result is false, with the alert shown only when showError is true.
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                return true;
            }

            if (showError)
            {
                await dialogService.AlertAsync("Storage permission is needed to save and open files.", "Permission Denied");
            }

            return false;
        }

        private async Task<FileDataDto> ReadFile(FileResult file)
        {
            // A cancelled pick gives a null FileResult; returning here means the busy indicator is
            // never switched on.
            if (file == null)
            {
                return null;
            }

            SetBusyAction?.Invoke(true, "Processing...");

            // The finally clears the busy state even when opening, reading or processing throws,
            // so the indicator cannot stay on.
            try
            {
                byte[] data;
                using (var stream = await file.OpenReadAsync())
                {
                    data = fileProcessor.StreamToBytes(stream);
                }

                return await fileProcessor.ProcessFile(data, file.FullPath, file.FileName);
            }
            finally
            {
                SetBusyAction?.Invoke(false, string.Empty);
            }
        }
    }
}
