/*
 * Backs a documents-and-credentials page: it loads a profile's credential documents, groups them
 * by category and hands each group to one of five per-category managers, and it also shows,
 * uploads and opens the profile's resume. A profile id taken from the local identity is used for
 * every repository call, so construction fails if it cannot be parsed. Loading runs through
 * PreLoad, which wraps LoadDocsCredsAsync in a progress dialog on tab activation or forward
 * navigation. The expiring-document total is set from the server on load and then adjusted by
 * per-category change events, and each change is republished. Document recognition picks an image,
 * uploads it with a timeout and opens a recognition page that receives the same manager list.
 */
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using RenviTro.Document;
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using RenviTro.ViewModels.Persistence;
using Newtonsoft.Json;
using Plugin.Iconize;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using StaffingDTO;
using StaffingDTO.DocAndCred;
using StaffingDTO.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenviTro.Views
{
	public class DocumentCredentialViewModel : ToolbarBaseViewModel
    {
        #region private members
        /// <summary>
        /// Parsed from the identity's nameid in the constructor and passed to every manager and
        /// every repository call below.
        /// </summary>
        private int _profileId;
        private bool hasResume;
        /// <summary>
        /// Starting prompt; replaced by upload progress or status text, or by the last-upload date
        /// once a resume is loaded.
        /// </summary>
        private string uploadInfoStr = "Add your resume to complete your profile quickly.";
        /// <summary>
        /// Running total: replaced by the server value on each load, then moved by the deltas in
        /// ExpiringDocumentCountChanged.
        /// </summary>
        private int totalExpiringDocuments { get; set; }
        #endregion      
        #region Protected Properties
        protected internal IErrorService ErrorService { get; }
        protected internal ICommonNavigation NavigationService { get; }
        protected IProfileRepository ProfileRepository { get; }
        protected IEventAggregator EventAggregator { get; }
        protected ILookupRepository LookupRepository { get; }
        protected IMediaPicker MediaPicker { get; }
        protected IAppConfigurationSettings AppConfigurationSettings { get; }
        #endregion
        #region Public Properties
        public string UploadInfoStr { get => uploadInfoStr; set => SetProperty(ref uploadInfoStr, value); }
		// Toggle expired in plane sign
		private bool ShowExpired { get; set; }
		/// <summary>
		/// Depends on ShowExpired, which has no change notification of its own, so ManageExpireList
		/// raises the change for this property by hand after toggling.
		/// </summary>
		public string ExpireIcon => ShowExpired ? "expired_hide.png" : "expired_show.png";
        private bool isProcessingResume { get; set; }
        /// <summary>
        /// Unlike the SetProperty-based properties, this raises a change notification on every set,
        /// even when the value is unchanged.
        /// </summary>
        public bool IsProcessingResume
        {
            get => isProcessingResume;
            set
            {
                isProcessingResume = value;
                RaisePropertyChanged(nameof(IsProcessingResume));
            }
        }

        public bool HasResume { get => hasResume; set => SetProperty(ref hasResume, value); }
        private bool highlightMessage;
        /// <summary>
        /// Set when a document request opened the page; the page then highlights its description.
        /// </summary>
        public bool HighlightMessage { get => highlightMessage; set => SetProperty(ref highlightMessage, value); }
        /// <summary>
        /// Holds the loaded resume's ProfileDocumentId or the FileId returned by an upload;
        /// ViewResume fetches the file by this id, and it stays zero until one of those sets it.
        /// </summary>
        private int ResumeId { get; set; }

        public DelegateCommand UploadResumeCommand { get; }
        public DelegateCommand ViewResumeCommand { get; }
        public DelegateCommand ShowExpiredCommand { get; }
        public DelegateCommand NewDocumentCommand { get; }
        public string PageDescription => "Keep up to date with your following documents.";

        public DocumentManagementViewModel LicenseManger { get; set; }
        public DocumentManagementViewModel CertificationManager { get; set; }
        public DocumentManagementViewModel HealthImmunManager { get; set; }
        public DocumentManagementViewModel PayrollManager { get; set; }
        public DocumentManagementViewModel I9Manager { get; set; }
        /// <summary>
        /// Holds the same five manager instances as the public properties; recognition searches it
        /// for a matching category and passes it to the recognition page.
        /// </summary>
        private List<DocumentInfoViewModel> AllDocManagers { get; set; }
        #endregion
        /// <summary>
        /// Last profile documents DTO returned by the repository; replaced on each successful load.
        /// </summary>
        private ProfileDocAndCredDto model { get; set; }
        public DocumentCredPersistViewModel Persistence { get; set; }

        public DocumentCredentialViewModel(ICommonNavigation navigationService1, IDialogService dialogService
            , IConnectivityService connectivityService
            , ILookupRepository lookupRepository
            , ILocalProfileService LocalProfileService
            , IProfileRepository profileRepository
            , IErrorService errorService
            , ILayoutPersistence layoutPersistence
            , IEventAggregator eventAggregator
            , IMediaPicker mediaPicker       
            , IAppConfigurationSettings appConfigurationSettings)
            : base(dialogService, connectivityService)
        {
            NavigationService = navigationService1;
            ErrorService = errorService;
            EventAggregator = eventAggregator;
            ProfileRepository = profileRepository;
            LookupRepository = lookupRepository;
            MediaPicker = mediaPicker;
            AppConfigurationSettings = appConfigurationSettings;

            Persistence = new DocumentCredPersistViewModel(layoutPersistence);

            UploadResumeCommand = new DelegateCommand(UploadResumeOpener);
            ViewResumeCommand = new DelegateCommand(ViewResume);
            ShowExpiredCommand = new DelegateCommand(ManageExpireList);
            NewDocumentCommand = new DelegateCommand(StartRecognizeDocumentProcess);

            AllDocManagers = new List<DocumentInfoViewModel>();

            // The identity's nameid must be an integer, otherwise the view model cannot be
            // constructed at all.
            if (!int.TryParse(LocalProfileService.GetApiIdentity().nameid, out _profileId))
            {
                throw new KeyNotFoundException("Profile Id is not found.");
            }

            // Each manager is bound to one category enum value and a display title;
            // LoadDocsCredsAsync later feeds each one the documents grouped under that category's
            // id.
            LicenseManger = new DocumentManagementViewModel(_profileId, DocumentCatogery.License, "License", dialogService, navigationService1, lookupRepository, eventAggregator);
            CertificationManager = new DocumentManagementViewModel(_profileId, DocumentCatogery.SpecialtyCertifications, "Certification", dialogService, navigationService1, lookupRepository, eventAggregator);
            HealthImmunManager = new DocumentManagementViewModel(_profileId, DocumentCatogery.HealthandImmunizations, "Health", dialogService, navigationService1, lookupRepository, eventAggregator);
            PayrollManager = new DocumentManagementViewModel(_profileId, DocumentCatogery.Payroll, "Payroll", dialogService, navigationService1, lookupRepository, eventAggregator);
            I9Manager = new DocumentManagementViewModel(_profileId, DocumentCatogery.I9, "Employment Document", dialogService, navigationService1, lookupRepository, eventAggregator);
            AllDocManagers.AddRange(new List<DocumentInfoViewModel>() { LicenseManger, CertificationManager, HealthImmunManager, PayrollManager, I9Manager });
            // The handler keeps a running total on this instance, so the subscription must be
            // undone in Cleanup.
            EventAggregator.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Subscribe(ExpiringDocumentCountChanged);
        }

        public override void Cleanup()
        {
            EventAggregator.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Unsubscribe(ExpiringDocumentCountChanged);
		}

        public override Task OnNavigatingTo(INavigationParameters parameters)
        {
            // The null-conditional check makes null parameters a no-op; without the key,
            // HighlightMessage keeps whatever value it already had.
            if (parameters?.ContainsKey("HighlightMessage") == true)
            {
                HighlightMessage = parameters.GetValue<bool>("HighlightMessage");
            }
            return base.OnNavigatingTo(parameters);
        }

        public override async Task OnTabActivated(NavigationParameters parameters)
        {
            await PreLoad(parameters);
        }

		public async override Task OnNavigatedTo(INavigationParameters parameters)
		{
			try
			{
				// Returning to this page by back navigation skips the reload; any other navigation
				// fetches documents again, and errors show as an alert.
				if (parameters?.GetNavigationMode() == NavigationMode.Back) return;
				await PreLoad(parameters);
			}
			catch (System.Exception e)
			{
				await DialogService.AlertAsync(ErrorService.BuildAndLogError(e, "PersonalInfoViewModel.OnNavigatedTo"), Resource.Error, Resource.OK);
			}
		}

		private async Task PreLoad(INavigationParameters parameters)
        {
            // On failure a toast is shown and IsPreLoaded is cleared; the dialog wrapper passes
            // back the ProgressResult built by LoadDocsCredsAsync.
            var result = await RunTaskWithProgressDialog(LoadDocsCredsAsync, "Loading Documents");
            if (!result.Success)
            {
                DialogService.Toast("Failed to load documents.");
                IsPreLoaded = false;
            }
        }

        private async Task<ProgressResult> LoadDocsCredsAsync()
        {
            bool isSuccess = false;
            try
            {
                await Task.Delay(30);
                // If the response or its Data is null, isSuccess stays false and none of the
                // managers or resume fields are touched.
                var resultAction = await ProfileRepository.GetMyProfileDocs(_profileId, null, null, false);
                if (resultAction?.Data != null)
                {
                    isSuccess = true;
                    model = resultAction.Data;
                    var expireOffset = model.DocumentExpiringOffsetDay;


                    // Groups by the lookup's CategoryId, so each key occurs once and the
                    // SingleOrDefault lookups below return one group or null.
                    var RData = from e in model.CredentialDocuments
                                group e by e.LookupInfo.CategoryId;

                    // Without a resume, HasResume, ResumeId and the upload text keep their earlier
                    // values.
                    var r = model.Resume;
                    if (r != null)
                    {
                        HasResume = true;
                        ResumeId = r.ProfileDocumentId;
                        ResumeUploadDate(r.DocumentDate);
                    }

                    // A category with no documents yields a null group, so a null sequence is
                    // passed to that manager's UpdateDataSource.
                    var licenses = RData.SingleOrDefault(k => k.Key == (int)DocumentCatogery.License);
                    // Each category is sorted by lookup name; Select is lazy, so models are built
                    // when the manager enumerates them. Only licenses pass true for isClass.
                    var licenseModels = licenses?.OrderBy(aa => aa.LookupInfo.Name).Select(doc => {
                        return ConstructDocumentModel(doc, true);
                    });
                    LicenseManger.UpdateDataSource(licenseModels, expireOffset);

                    var certs = RData.SingleOrDefault(k => k.Key == (int)DocumentCatogery.SpecialtyCertifications);
                    var certModels = certs?.OrderBy(aa => aa.LookupInfo.Name).Select(doc =>
                    {
                        return ConstructDocumentModel(doc);
                    });
                    CertificationManager.UpdateDataSource(certModels, expireOffset);

                    var healths = RData.SingleOrDefault(k => k.Key == (int)DocumentCatogery.HealthandImmunizations);
                    var healthModels = healths?.OrderBy(aa => aa.LookupInfo.Name).Select(doc =>
                    {
                        return ConstructDocumentModel(doc);
                    });
                    HealthImmunManager.UpdateDataSource(healthModels, expireOffset);

                    var payrolls = RData.SingleOrDefault(k => k.Key == (int)DocumentCatogery.Payroll);
                    var payrollModels = payrolls?.OrderBy(aa => aa.LookupInfo.Name).Select(doc =>
                    {
                        return ConstructDocumentModel(doc);
                    });
                    PayrollManager.UpdateDataSource(payrollModels, expireOffset);

                    var i9s = RData.SingleOrDefault(k => k.Key == (int)DocumentCatogery.I9);
                    var i9Models = i9s?.OrderBy(aa => aa.LookupInfo.Name).Select(doc =>
                    {
                        return ConstructDocumentModel(doc);
                    });
                    I9Manager.UpdateDataSource(i9Models, expireOffset);

                    // The total is replaced and published only when the server supplies it;
                    // otherwise the previous running total stands.
                    if (model.TotalExpiringDocuments.HasValue)
                    {
                        totalExpiringDocuments = model.TotalExpiringDocuments.Value;
                        EventAggregator.GetEvent<TotalExpiringDocumentCountChangedEvent>().Publish(totalExpiringDocuments);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and reported as a failed result, so PreLoad shows its
                // toast instead of throwing.
                ErrorService.BuildAndLogError(e, nameof(DocumentCredentialViewModel) + "." + nameof(LoadDocsCredsAsync));
                return new ProgressResult(false);
            }
            return new ProgressResult(isSuccess);
        }

        /// <summary>
        /// The value is a per-category delta: a total of 3 with -1 gives 2, and a total of 0 with
        /// -1 is clamped back to 0 before publishing.
        /// </summary>
        private void ExpiringDocumentCountChanged(int value)
        {
            totalExpiringDocuments += value;
            if (totalExpiringDocuments < 0) totalExpiringDocuments = 0;
            EventAggregator.GetEvent<TotalExpiringDocumentCountChangedEvent>().Publish(totalExpiringDocuments);
        }

        /// <summary>
        /// Copies a credential DTO into a DocumentModel, formatting dates as MM/dd/yyyy or using an
        /// empty string when absent. Any exception while building, such as a null LookupInfo or
        /// Files, is caught, and a blank DocumentModel is returned instead.
        /// </summary>
        public static DocumentModel ConstructDocumentModel(CredentialDocumentDto doc, bool isClass = false)
        {
            try
            {
                return new DocumentModel
                {
                    Id = doc.ReferenceId,
                    TranslationCodeId = doc.LookupInfo.TranslationCodeId,
                    ProfessionalClassificationId = doc.LookupInfo.ClassId,
                    State = doc.State,
                    LicenseNumber = doc.LicenseNumber,
                    RequiresCertification = doc.LookupInfo?.RequiresCertification ?? false,
                    RequiresLicense = doc.LookupInfo?.RequiresLicense ?? false,
                    CompletionDate = doc.CompletionDate.HasValue ? doc.CompletionDate.Value.ToString("MM/dd/yyyy") : "" ,
                    ExpirationDate = doc.ExpirationDate.HasValue ? doc.ExpirationDate.Value.ToString("MM/dd/yyyy") : "",
                    IsVerified = doc.IsVerified,
                    IsExpired = doc.IsExpired,
                    IsExpiring = doc.IsExpiring,
                    Code = doc.LookupInfo.Code,
                    Name = doc.LookupInfo.Name,
                    CategoryTypeId = doc.LookupInfo.CategoryTypeId,
                    IsViewCall = false,
                    Documents = doc.Files.Select(pd => new ProfileDocumentDOM
                    {
                        Id = pd.ProfileDocumentId,
                        ProfileId = pd.ProfileId,
                        DocumentDate = pd.DocumentDate,
                        DocumentExpirationDate = pd.DocumentExpirationDate,
                        DocumentTypeCode = pd.DocumentTypeCode,
                        DocumentNotes = pd.DocumentNotes,
                        IsVerified = pd.IsVerified,
                        IsConfidential = pd.IsConfidential
                    }).ToList(),
                    CanDelete = doc.CanDelete,
                    CanViewDetail = doc.CanViewDetail,

                };
            }
            catch(System.Exception e)
            {
                string message = e.Message;
            }
            return new DocumentModel();
        }



        /// <summary>
        /// Asks the repository for the resume file's URL and opens it: on iOS through the system
        /// launcher, and on Android through the download viewer with the application token. Other
        /// platforms get nothing after a successful fetch, and a failed fetch shows the error
        /// message in an alert.
        /// </summary>
        private async void ViewResume()
        {
            // The flag covers only the URL request here; the Android branch sets it again around
            // its own download.
            IsProcessingResume = true;
            var viewFileAction = await ProfileRepository.ViewDocumentFile(_profileId, ResumeId);
            IsProcessingResume = false;
            if (viewFileAction.Status == RepositoryResultStatus.Success)
            {
                Uri fileUri = new Uri(viewFileAction.Data?.FileUrl);

                // Use Xamarin launcher for iOS
                if (DeviceInfo.Platform.Equals(DevicePlatform.iOS))
                {
                    await Launcher.OpenAsync(fileUri);
                }
                else if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
                {
                    try
                    {
                        IsProcessingResume = true;
                        // Storage permission is checked before the viewer downloads the file; any
                        // exception from either step is logged and not shown.
                        await MediaPicker.CheckStoragePermission(false);
                        await DownloadViewer.View(fileUri, AppConfigurationSettings.ApplicationToken);
                    }
                    catch (Exception e)
                    {
                        ErrorService.BuildAndLogError(e, nameof(DocumentCredentialViewModel) + "." + nameof(ViewResume) + ".DownloadViewer");
                    }
                    finally
                    {
                        IsProcessingResume = false;
                    }
                }
                return;
            } else await DialogService.AlertAsync(viewFileAction.ErrorMsg ?? "", "View Error");
        }

        /// <summary>
        /// Picks one file and posts it to the resume upload endpoint as a single entry keyed by
        /// file name. Cancelling the picker returns early, and the finally block still clears the
        /// processing flag.
        /// </summary>
        private async void UploadResumeOpener()
        {
            try
            {
                IsProcessingResume = true;

                FileDataDto uploadFile = await MediaPicker.PickSingleMedia(true);
                if (uploadFile == null) return;

                UploadInfoStr = "Uploading: " + uploadFile.FileName;

                Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                files.Add(uploadFile.FileName, uploadFile.DataBytes);
                Dictionary<string, string> properties = new Dictionary<string, string>();
                // The flag is sent as the string "False".
                properties.Add("shouldScrape", false.ToString());
                var resultAction = await ProfileRepository.ProfileService.UploadFile<ProfileDocument>(ApiEndpointInfo.UploadResumeUri(_profileId), files, properties, VerbAction.Post);
                if (resultAction.StatusCode == HttpStatusCode.OK)
                {
                    // A successful upload stores the returned file id so ViewResume opens the new
                    // file without a reload.
                    ResumeId = resultAction.Data.FileId;
                    HasResume = true;
                    UploadInfoStr = "[" + DateTime.Now.ToString("HH:mm") + "] Uploaded Successfully.";
                    return;
                }
                else
                {
                    UploadInfoStr = "Failed: " + uploadFile.FileName;
                    await DialogService.AlertAsync(resultAction.ErrorMsg, "Failed to upload");
                }
            }
            catch (Exception e)
            {
                // Exception text replaces the status line; no dialog is shown on this path.
                UploadInfoStr = e.Message.ToString();
            }
            finally
            {
                IsProcessingResume = false;
            }
        }

        /// <summary>
        /// Builds the status text from the upload date. With 45 days the count is (int)(45/30) = 1,
        /// giving "[1 months ago]"; with 72 hours it is 72/24 = 3, giving "[3 days ago]"; with 5
        /// hours it is "[5 hour ago]". An hour or less, or a future date, gives "[Today]", and more
        /// than 365 days shows the date alone.
        /// </summary>
        private void ResumeUploadDate(DateTime? dt)
        {
            // A missing date leaves UploadInfoStr unchanged.
            if (!dt.HasValue) return;
            string str = "Last uploaded on " + dt.Value.ToShortDateString();
            var diff = DateTime.Now.Subtract(dt.Value);
            if (diff.TotalDays <= 365)
            {
                if (diff.TotalDays > 30)
                {
                    str = string.Format("{0} [{1} months ago]", str, (int)(diff.TotalDays / 30d));
                }
                else if (diff.TotalHours > 24)
                {
                    str = string.Format("{0} [{1} days ago]", str, (int)(diff.TotalHours / 24));
                }
                else if (diff.TotalHours > 1)
                {
                    str = string.Format("{0} [{1} hour ago]", str, (int)(diff.TotalHours));
                }
                else str += " [Today]";
            }
            UploadInfoStr = str;
        }

        /// <summary>
        /// Flips the expired toggle and applies it to all five managers in turn, then confirms the
        /// new state with a toast.
        /// </summary>
        private void ManageExpireList()
        {
            ShowExpired = !ShowExpired;
            RaisePropertyChanged(nameof(ExpireIcon));
            LicenseManger.ApplyFilter(ShowExpired);
            CertificationManager.ApplyFilter(ShowExpired);
            HealthImmunManager.ApplyFilter(ShowExpired);
            PayrollManager.ApplyFilter(ShowExpired);
            I9Manager.ApplyFilter(ShowExpired);
            string msg = ShowExpired ? "Expired documents are included." : "Expired filter is off.";
            DialogService.Toast(msg);
        }

        /// <summary>
        /// Picks one image and runs RecognizeUploadHandler under a progress dialog, passing the
        /// picked FileDataDto as the handler's object argument. Cancelling the picker does nothing.
        /// </summary>
        private async void StartRecognizeDocumentProcess()
        {
            var imgBytes = await MediaPicker.PickSingleMedia(false, "Recognize the Document");
            if(imgBytes != null)
            {
                var result = await RunTaskWithProgressDialog(RecognizeUploadHandler, "Recognizing the document...", imgBytes);
                // Failed results also show an alert, even on paths where the handler has already
                // opened the recognition page.
                if(!result.Success)
                {
                    await DialogService.AlertAsync(result.Message, "Error Recognize");
                }
            }
        }

        /// <summary>
        /// Task handler to upload the file to recognize.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual async Task<ProgressResult> RecognizeUploadHandler(object obj)
        {
            await Task.Delay(30);// this is needed to give a time for the dialog box to render. otherwise it will fail
            bool isSuccess = false;

            string errorMessage = string.Empty;

            // Anything other than a FileDataDto returns a failed result without any upload or
            // navigation.
            if (obj is FileDataDto uploadFile)
            {
                Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                files.Add(uploadFile.FileName, uploadFile.DataBytes);
                Dictionary<string, string> properties = new Dictionary<string, string>();
                // The only property sent is a default RecognizeDocumentDto serialized to JSON,
                // stored under the key's enum name.
                properties.Add(PropertyKey.RecognizeDocumentType.ToString(), JsonConvert.SerializeObject(new RecognizeDocumentDto()));
                // Recognition gets a 45-second limit for this upload call.
                var t_duration = TimeSpan.FromSeconds(45);
                var resultAction = await ProfileRepository.ProfileService.UploadFile<RecognizeDocumentResultDto>(ApiEndpointInfo.ImageServiceUri()
                    , files
                    , properties
                    , VerbAction.Post
                    , t_duration);

                if(resultAction.StatusCode == HttpStatusCode.OK)
                {
                    RecognizeDocumentResultDto recogData = resultAction.Data;
                    if(recogData != null)
                    {
                        // Success needs all three: a match, a lookup item, and a positive category
                        // id that one of the five managers handles.
                        if (recogData.FoundMatch && recogData.LookupItem != null && recogData.LookupItem.CategoryId > 0)
                        {
                            // Matches by casting each manager's SubCategory to int and comparing
                            // it with the recognized CategoryId.
                            var aDocMgr = AllDocManagers.FirstOrDefault(doc => (int)doc.SubCategory == recogData.LookupItem.CategoryId);
                            if (aDocMgr != null)
                            {
                                isSuccess = true;
                                await OpenDocumentRecognitionPage(recogData, uploadFile);
                            }
                            else
                            {
                                // An unsupported category is the one failure path that does not
                                // open the recognition page.
                                errorMessage = recogData.LookupItem?.CategoryName + " is not supported.";
                            }                            
                        }
                        else if(!recogData.FoundMatch && recogData.LookupItem == null)
                        {
                            errorMessage = "Failed to recognize.";
                            await OpenDocumentRecognitionPage(null, uploadFile);
                        }
                        else
                        {
                            errorMessage = "Result data packet is not recognized.";
                            await OpenDocumentRecognitionPage(null, uploadFile);
                        }
                    }
                    else
                    {
                        errorMessage = "Result data is not valid packet";
                        await OpenDocumentRecognitionPage(null, uploadFile);
                    }
                }
                else
                {
                    // Non-OK responses fall back to a generic connection message when the server
                    // gives no error text.
                    errorMessage = string.IsNullOrWhiteSpace(resultAction.ErrorMsg) ? "Check the connection." : resultAction.ErrorMsg;
                    await OpenDocumentRecognitionPage(null, uploadFile);
                }
            }
            else
            {
                errorMessage = "Invalid upload file.";
            }
            return new ProgressResult(isSuccess, "", errorMessage);
        }

        /// <summary>
        /// Opens the recognition page with three parameters. The result may be null on failure
        /// paths, and the manager list is passed as the same list instance this view model holds.
        /// </summary>
        private async Task OpenDocumentRecognitionPage(RecognizeDocumentResultDto recogData, FileDataDto filedata)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("RecognizeMoonData", recogData);
            parameters.Add("DocManagers", AllDocManagers);
            parameters.Add("FileData", filedata);
            await NavigationService.NavigateToThisPage("DocumentRecognitionPage", parameters);
        }
    }
    
}
