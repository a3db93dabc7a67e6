/*
 * Backs a page that adds or edits one profile document and its attached files. The constructor
 * takes the profile id, the document model, the mode and the add/update/delete callbacks from the
 * container's Dock. In add mode, picked files are only collected in Documents, and saving runs the
 * overridable Validate and SaveNewDocumnet. In edit mode, each attach, file delete or document
 * delete goes to the profile repository at once, then the model and the matching callback are
 * updated. Documents is not assigned in this class, so it must be set before any file command
 * runs.
 */
using RenviTro.Document;
using RenviTro.Helpers;
using RenviTro.Repositories;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using StaffingDTO.DocAndCred;

using RenviTro.Services;
using RenviTro.Models;
using Favorite.Platform.Services.Interfaces;
using Prism.Commands;

namespace RenviTro.ViewModels
{
    public class DocumentApiViewModel : BaseViewModel
    {
        #region Declarations
        /// <summary>
        /// Guards IsButtonTapped so that only one attach flow runs at a time, even across the new
        /// command instances each getter returns.
        /// </summary>
        private readonly object tapLock = new object();
        bool isBusy;
        string busyMessage;
        private bool IsButtonTapped { get; set; }
        public int ProfileId { get; }
        internal IErrorService ErrorService { get; }
        internal ICommonNavigation NavigationService { get; }
        internal IProfileRepository ProfileRepository { get; }
        internal IMediaPicker MediaPicker { get; }
        internal IAppConfigurationSettings AppConfigurationSettings { get; }
        public string PageTitle => !IsAddMode ? "Edit Mode" : "New Item";
        public string Title => this.IModel.Name;
        public bool IsAddMode => this.ModeType == ModeType.New;
        /// <summary>
        /// The delete button appears only for an existing document the model allows deleting; the
        /// add button also appears in new mode.
        /// </summary>
        public bool ShowDeleteButton => (this.ModeType == ModeType.Edit && this.IModel.CanDelete);
        public bool ShowAddButton => (this.ModeType == ModeType.New || this.IModel.CanDelete);

        public bool IsBusy
        {
            get => this.isBusy;
            set => this.SetProperty(ref this.isBusy, value);
        }

        public string BusyMessage {
            get => busyMessage;
            set => SetProperty(ref busyMessage, value);
        }

        /// <summary>
        /// Set by UpdateDocumentChanged to reflect whether Documents is empty.
        /// </summary>
        bool isNoDocFound;

        public bool IsNoDocFound
        {
            get => isNoDocFound;
            set => this.SetProperty(ref this.isNoDocFound, value);
        }
        /// <summary>
        /// Supplied by the container and invoked with IModel after a change, so the calling page
        /// can refresh its own list.
        /// </summary>
        internal Action<IDocumnet> OnAddedFunc { get; }
        internal Action<IDocumnet> OnUpdatedFunc { get; }
        internal Action<IDocumnet> OnDeletedFunc { get; }
        #endregion

        public ICommand AttachDocumentCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The check and the set happen together under the lock, so two fast taps
                    // cannot both get past the guard.
                    lock (tapLock)
                    {
                        if (IsButtonTapped)
                            return;
                        IsButtonTapped = true;
                    }

                    try
                    {
                        // Lets the picker switch this page's busy indicator while it works.
                        MediaPicker.SetBusyAction = SetBusy;
                        var result = await MediaPicker.PickSingleMedia(true, "Choose media");

                        if (result != null)
                        {
                            if (IsAddMode)
                            {
                                // In add mode the file is kept in memory only, with no Id set; it
                                // is sent later when the document is saved.
                                this.Documents.Add(new ProfileDocumentDOM { DataBytes = result.DataBytes, FileName = result.FileName });
                            }
                            else
                            {
                                // In edit mode the document already exists, so the file is
                                // uploaded immediately after confirmation.
                                await UploadFile(result);
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Cleared in finally so that a failed or cancelled pick never leaves the
                        // attach button blocked, since the empty catch swallows any exception.
                        IsButtonTapped = false;
                    }
                });
            }
        }

        public ICommand ViewDocumentCommand
        {
            get
            {
                // The parameter is the UxIdStr of the tapped file row, used to find it in
                // Documents.
                return new DelegateCommand<string>((UxIdStr) =>
                {
                    ViewFile(UxIdStr);
                });
            }
        }


        /// <summary>
        /// Removes the whole document, while RemoveDocumentCommand removes a single file by its
        /// UxIdStr.
        /// </summary>
        public ICommand RemoveCommand { get => new DelegateCommand(DeleteDocument); }

        public ICommand RemoveDocumentCommand
        {
            get
            {
                return new DelegateCommand<string>((UxIdStr) => DeleteFile(UxIdStr)); ;
            }
        }

        public ICommand SaveDoneCommand
        {
            get => new DelegateCommand(
                executeMethod: SaveFunc,
                canExecuteMethod: CanExecute);
        }
        public ICommand CancelCommand
        {
            get => new DelegateCommand(
                executeMethod: GoBackAsync,
                canExecuteMethod: CanExecute);
        }

        /// <summary>
        /// Save and cancel are only executable while the page is not busy.
        /// </summary>
        internal bool CanExecute()
        {
            return !isBusy;
        }

        internal async void ViewFile(string uxIdStr)
        {
            // First throws if no row has this UxIdStr.
            var file = Documents.First(f => f.UxIdStr == uxIdStr);

            // A positive Id means the file is stored on the server; otherwise it exists only on
            // the device and cannot be viewed.
            if (file.Id > 0)
            {
                SetBusy(true, "Processing...");
                var result = await ProfileRepository.ViewDocumentFile(this.ProfileId, file.Id);
                SetBusy(false, "");

                if (result.Status == RepositoryResultStatus.Success)
                {
                    var fileUri = new Uri(result.Data?.FileUrl);

                    // iOS hands the URL to the system launcher; Android first checks storage
                    // permission, then downloads and shows the file with the application token.
                    // Other platforms do nothing.
                    if (DeviceInfo.Platform.Equals(DevicePlatform.iOS))
                    {
                        await Launcher.OpenAsync(fileUri);
                    }
                    else if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
                    {
                        try
                        {
                            SetBusy(true, "Loading......");
                            await MediaPicker.CheckStoragePermission(false);
                            await Helpers.DownloadViewer.View(fileUri, AppConfigurationSettings.ApplicationToken);
                        }
                        catch (Exception ex)
                        {
                            // Android download errors are logged, not shown, and finally always
                            // clears the busy state.
                            ErrorService.BuildAndLogError(ex, "DocumentCredentialViewModel.ViewFile.DownloadViewer");
                        }
                        finally
                        {
                            SetBusy(false, "");
                        }
                    }
                }
                else
                {
                    await DialogService.AlertAsync(result.ErrorMsg ?? "", "View Failed");
                }
            }
            else
                await DialogService
                    .AlertAsync("This document is not uploaded yet from the device.");
        }


        internal async void DeleteDocument()
        {
            // Only acts in edit mode and only after the user confirms.
            if (this.ModeType == ModeType.Edit)
            {
                var result = await DialogService.ConfirmAsync("Do you want to delete this document ?");
                if (result)
                {
                    var delResult = new RepositoryResult<bool>() { Data = true, Status = RepositoryResultStatus.Success };
                    if (!IsAddMode)
                    {
                        SetBusy(true, $"Deleting {IModel.Name}...");
                        delResult = await ProfileRepository.DeleteDocument(ProfileId, IModel.Id);
                        SetBusy(false, "");
                    }

                    // Success needs both a success status and Data true; then the caller is
                    // notified, a toast is shown and the page closes.
                    if (delResult.Status == RepositoryResultStatus.Success && delResult.Data)
                    {
                        OnDeletedFunc?.Invoke(IModel);
                        DialogService.Toast("Document Removed Successfully.");
                        GoBackAsync();
                    }
                    else
                        await DialogService.AlertAsync(delResult?.ErrorMsg ?? "", "Delete Failed");
                }
            }
        }

        internal async void DeleteFile(string uxIdStr)
        {
            var file = Documents.First(f => f.UxIdStr == uxIdStr);
            // An uploaded file cannot be removed when it is the only one. For example, a single
            // row with Id 5 shows the alert, a single row with no positive Id is removed locally,
            // and any row among two or more goes on to deletion.
            if (Documents.Count == 1 && file.Id > 0)
            {
                await DialogService.AlertAsync("At least one file need to associate with the document.");
            }
            else
            {
                // Shared removal step: drops the file from the bound list and from the model, then
                // reports the updated model.
                Action<ProfileDocumentDOM> DeleteAction = file1 =>
                {
                    Documents.Remove(file1);
                    IModel.RemoveFile(file1);
                    OnUpdatedFunc?.Invoke(IModel);
                    DialogService.Toast("File Deleted.");
                };

                // Uploaded files need confirmation and a successful server delete first;
                // device-only files are removed at once without asking.
                if (file.Id > 0)
                {
                    var result = await DialogService.ConfirmAsync("Do you want to delete this file ?");
                    if (result)
                    {
                        SetBusy(true, "Deleting file...");
                        var delResult = await ProfileRepository.DeleteDocumentFile(ProfileId, IModel.Id, file.Id);
                        SetBusy(false, "");
                        if (delResult.Status == RepositoryResultStatus.Success && delResult.Data)
                        {
                            DeleteAction(file);
                        }
                        else
                        {
                            await DialogService.AlertAsync(delResult?.ErrorMsg ?? "", "Delete Failed");
                        }
                    }
                }
                else
                {
                    DeleteAction(file);
                }
            }
        }

        internal async Task UploadFile(Favorite.Platform.Dtos.FileDataDto thisFile)
        {
            // Shows the document name and file name; declining skips the upload entirely.
            if (await DialogService.ConfirmAsync($"Do you want to upload this file for {IModel.Name} ?{Environment.NewLine}{thisFile.FileName}"))
            {
                SetBusy(true, "Uploading...");
                try
                {
                    // CompletionDate falls back to the current time and ExpirationDate to null
                    // when the model's date strings do not parse.
                    var newDocumentFile = new AddDocumentFileDto
                    {
                        CategoryTypeId = IModel.CategoryTypeId,
                        Code = IModel.Code,
                        CompletionDate = DateTime.TryParse(IModel.CompletionDate, out DateTime completionDate) ? completionDate : DateTime.Now,
                        ExpirationDate = DateTime.TryParse(IModel.ExpirationDate, out DateTime expirationDate) ? expirationDate : new DateTime?()
                    };
                    // The metadata travels as a JSON form field named NewDocumentFile, next to the
                    // file bytes keyed by file name.
                    var newInfo = Newtonsoft.Json.JsonConvert.SerializeObject(newDocumentFile);

                    var param = new System.Collections.Generic.Dictionary<string, string>() { { "NewDocumentFile", newInfo } };
                    var file = new System.Collections.Generic.Dictionary<string, byte[]>() { { thisFile.FileName, thisFile.DataBytes } };

                    var result = await ProfileRepository.NewDocumentFile(ProfileId, IModel.Id, file, param);

                    // If Data is null, the lifted comparison is false, so the error alert is shown
                    // instead.
                    if (result.Status == RepositoryResultStatus.Success && result.Data?.Files.Count() > 0)
                    {
                        // List and model updates run on the main thread because Documents is bound
                        // to the UI; the toast below does not wait for them.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            foreach (var doc in result.Data.Files)
                            {
                                var profileDocument = new ProfileDocumentDOM
                                {
                                    Id = doc.ProfileDocumentId,
                                    ProfileId = doc.ProfileId,
                                    DocumentDate = doc.DocumentDate,
                                    DocumentExpirationDate = doc.DocumentExpirationDate,
                                    DocumentTypeCode = doc.DocumentTypeCode,
                                    DocumentNotes = doc.DocumentNotes,
                                    IsVerified = doc.IsVerified,
                                    IsConfidential = doc.IsConfidential
                                };
                                Documents.Add(profileDocument);
                                IModel.AddFile(profileDocument);
                            }
                            OnUpdatedFunc?.Invoke(IModel);
                        });

                        DialogService.Toast($"{thisFile.FileName} is added successfully.");
                    }
                    else
                    {
                        await DialogService.AlertAsync(result.ErrorMsg ?? "", "Error Uploading");
                    }
                }
                catch
                {
                    // Any exception during the upload shows a generic alert; finally clears the
                    // busy state in every case.
                    await DialogService.AlertAsync("Error Upload File");
                }
                finally
                {
                    SetBusy(false, "");
                }
            }
        }


        public ModeType ModeType { get; }
        public IDocumnet IModel { get; internal set; }

        /// <summary>
        /// Bound to the file list; ViewFile, DeleteFile and UploadFile all look up and change rows
        /// here.
        /// </summary>
        public ObservableCollection<ProfileDocumentDOM> Documents { get; set; }

        public DocumentApiViewModel(
             ICommonNavigation navigationService1,
             IDocumentContainer container,
             IProfileRepository profileRepository,
             IMediaPicker mediaPicker,
             IErrorService errorService,
             IDialogService dialogService,
             IConnectivityService connectivityService,
             IAppConfigurationSettings appConfigurationSettings) : base(dialogService, connectivityService)
        {

            // All per-page state comes from container.Dock, so the page's behaviour depends on
            // what the caller put there.
            this.ProfileId = container.Dock.ProfileId;
            this.IModel = container.Dock.Model;
            this.ErrorService = errorService;
            this.NavigationService = navigationService1;
            this.ProfileRepository = profileRepository;
            this.MediaPicker = mediaPicker;
            this.AppConfigurationSettings = appConfigurationSettings;

            this.OnAddedFunc = container.Dock.OnAddedAction;
            this.OnUpdatedFunc = container.Dock.OnUpdatedAction;
            this.OnDeletedFunc = container.Dock.OnDeletedAction;

            this.ModeType = container.Dock.ModeType;
        }

        public async void SaveFunc()
        {
            // Item1 is the valid flag and Item2 the message shown as a toast when invalid.
            var result = Validate();
            if (result.Item1)
            {
                // Only add mode saves here; in edit mode, file changes have already been sent, so
                // a valid save does nothing more.
                if (IsAddMode)
                {
                    // The alert is shown on both outcomes, but only success notifies the caller
                    // and navigates back.
                    var addResult = await RunTaskWithProgressDialog(() => SaveNewDocumnet(), "Saving...");
                    if (addResult.Success)
                    {
                        await DialogService.AlertAsync(addResult.Message, addResult.Title);

                        OnAddedFunc?.Invoke(IModel);
                        GoBackAsync();
                    }
                    else
                    {
                        await DialogService.AlertAsync(addResult.Message, addResult.Title);
                    }
                }
            }
            else
            {
                DialogService.Toast(result.Item2);
            }
        }

        /// <summary>
        /// The base version waits briefly and returns a failed result, so a derived view model must
        /// override it to really add the document.
        /// </summary>
        public virtual async Task<ProgressResult> SaveNewDocumnet()
        {
            await Task.Delay(100);
            return new ProgressResult(false, "AddNewDocumentApiCall", "Call override method.");
        }
        internal void UpdateDocumentChanged()
        {
            // Runs on the main thread after a short delay, re-raises the Documents change and sets
            // IsNoDocFound when the list has no rows.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                RaisePropertyChanged(nameof(Documents));
                IsNoDocFound = this.Documents.Count() == 0;
            });
        }

        public async void GoBackAsync()
        {
            // Goes back through the navigation service held inside the common navigation wrapper.
            await NavigationService.NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Sets both values together, so SetBusy(false, "") also clears the message.
        /// </summary>
        public void SetBusy(bool isbusy, string message = "")
        {
            this.IsBusy = isbusy;
            this.BusyMessage = message;
        }

        /// <summary>
        /// The base version always reports invalid, so SaveFunc only shows this text as a toast
        /// unless a derived view model overrides it.
        /// </summary>
        public virtual Tuple<bool, string> Validate()
        {
            return new Tuple<bool, string>(false, "Call override method");
        }
    }
}
