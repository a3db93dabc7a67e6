/*
 * Lets the user take, pick or view their profile picture. ImageUploaderCommand shows an action
 * sheet and sends the choice to the camera, the picture browser or an external viewer. The camera
 * and browser paths get a file from the media picker and upload it to the profile image endpoint.
 * An OK response raises ProfilePictureChanged; any other status shows an alert. IsUploading and
 * the Uploading event track the work and are reset in a finally block, so listeners get a closing
 * false however an upload path ends. PPUri is built lazily from the signed-in identity and cached.
 */
using System;
using RenviTro.Repositories;
using RenviTro.Services;
using Prism.Commands;
using Xamarin.Essentials;
using Favorite.Platform.Services.Interfaces;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.ViewModels
{
    public class ProfilePictureViewModel : ExtendedBindableBase
    {

        #region Private Fields
        private bool isUploading;

        private Uri ppUri = null;
        #endregion

        #region Services

        protected IDialogService DialogService { get; }
        protected ILocalProfileService LocalProfileService { get; }
        protected IProfileRepository ProfileRepository { get; }
        protected IFileProcessor FileProcessor { get; }
        protected IMediaPicker MediaPicker { get; }

        #endregion

        #region Public Properties

        public event EventHandler<bool> Uploading;
        public event EventHandler ProfilePictureChanged;

        #region Profile Picture

		public DelegateCommand ImageUploaderCommand
		{
			get
			{
                // A new command is built on each read of this property. Any choice not in options,
                // such as the cancel button's text, is ignored. For example, "Choose Photo"
                // matches options[1] and opens the picture browser.
                return new DelegateCommand(async () =>
                {
                    var options = new[] { "Take a Photo", "Choose Photo", "View Photo" };
                    var choice = await DialogService.ActionSheetAsync("Choose Profile Picture", "Cancel", null, buttons: options);
                    if (options.Contains(choice))
                    {
                        if (choice == options[0])
                        {
                            // OpenCamera and OpenPictureBrowser are async void, so the command's
                            // delegate returns while they are still running.
                            OpenCamera();
                        }
                        else if (choice == options[1])
                        {
                            OpenPictureBrowser();
                        }
                        else if (choice == options[2])
                        {
                            ViewThisPic();
                        }                        
                    }
                });
			}
		}

        public bool IsUploading
        {
            get => isUploading;
            set
            {
                SetProperty(ref isUploading, value);
            }
        }

        #endregion

        #region Profile Image URI

        public Uri PPUri
        {
            get
            {
                if (ppUri == null)
                {
                    // The uri is cached after the first successful read. int.Parse throws when
                    // nameid is not a whole number, and the uri then stays null for the next read.
                    ppUri = ApiEndpointInfo.GetProfileImageForUserUri(int.Parse(LocalProfileService.GetApiIdentity().nameid));
                }
                return ppUri;
            }
        }
        #endregion
        #endregion

        #region Public Constructor
        public ProfilePictureViewModel(IDialogService dialogService,
                                       ILocalProfileService localProfileService,
                                       IProfileRepository profileRepository,
                                       IFileProcessor fileProcessor,
                                       IMediaPicker mediaPicker)
        {
            DialogService = dialogService;
            ProfileRepository = profileRepository;
            LocalProfileService = localProfileService;
            FileProcessor = fileProcessor;
            MediaPicker = mediaPicker;

        }
        #endregion

        #region Private Methods

        internal void ViewThisPic()
        {
            // The returned task is not awaited, so ViewThisPic returns before the launcher opens
            // the picture.
            Launcher.OpenAsync(PPUri);
        }

        internal async void OpenCamera()
        {
            try
            {
                // Waits 100 ms before setting IsUploading and opening the picker.
                await Task.Delay(100);
                // IsUploading turns true before the picker opens, but the Uploading event fires
                // only after the picker returns, carrying that same true value.
                IsUploading = true;
                FileDataDto fileData = await MediaPicker.OpenCamera();

                Uploading?.Invoke(null, IsUploading);

                // A null result ends here with no upload; the finally block still resets the flag
                // and raises Uploading with false.
                if (fileData == null)
                {
                    return;
                }

                // The upload call takes a map from file name to bytes; here it holds the one
                // picked file under its own name.
                var fileToUploadToAzure = new Dictionary<string, byte[]>();
                fileToUploadToAzure.Add(fileData.FileName, fileData.DataBytes);

                var response = await ProfileRepository.ProfileService.UploadFile<StaffingDTO.ProfileDocument>(ApiEndpointInfo.UploadProfileImageForUserUri(), fileToUploadToAzure);

                // Only 200 OK counts as success; any other status falls through to the alert.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ProfilePictureChanged?.Invoke(null, null);
                    return;
                }

                await DialogService.AlertAsync("Error uploading profile picture.", "Profile Picture");
            }
            catch
            {
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns and the catch, so Uploading
                // listeners receive false.
                IsUploading = false;
                Uploading?.Invoke(null, IsUploading);
            }

        }

        /// <summary>
        /// Same flow as OpenCamera, except the file comes from the picture browser.
        /// </summary>
        internal async void OpenPictureBrowser()
        {
            try
            {
                await Task.Delay(100);
                IsUploading = true;
                FileDataDto fileData = await MediaPicker.OpenPictureBrowser();

                Uploading?.Invoke(null, IsUploading);

                if (fileData == null)
                {
                    return;
                }

                var fileToUploadToAzure = new Dictionary<string, byte[]>();
                fileToUploadToAzure.Add(fileData.FileName, fileData.DataBytes);

                var response = await ProfileRepository.ProfileService.UploadFile<StaffingDTO.ProfileDocument>(ApiEndpointInfo.UploadProfileImageForUserUri(), fileToUploadToAzure);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ProfilePictureChanged?.Invoke(null, null);
                    return;
                }

                await DialogService.AlertAsync("Error uploading profile picture.", "Profile Picture");
            }
            catch
            {
                return;
            }
            finally
            {
                IsUploading = false;
                Uploading?.Invoke(null, IsUploading);
            }

        }
        #endregion
    }
}
