/*
 * A contract for choosing media as a FileDataDto from a prompt, the file browser, the camera or
 * the picture browser. It also offers a storage-permission check and a settable busy callback that
 * takes a flag and a text.
 */
using System;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;

namespace Favorite.Platform.Services.Interfaces
{
    public interface IMediaPicker
    {
        Action<bool, string> SetBusyAction { get; set; }

        Task<FileDataDto> PickSingleMedia(
            bool includeBrowseOption = true,
            string DialogCaption = "Choose media");

        Task<FileDataDto> OpenFileBrowser();

        Task<FileDataDto> OpenCamera();

        Task<FileDataDto> OpenPictureBrowser();

        Task<bool> CheckStoragePermission(bool showError);
    }
}
