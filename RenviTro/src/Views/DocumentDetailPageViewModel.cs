using Favorite.Platform.Services.Interfaces;
using Newtonsoft.Json;
using RenviTro.Document;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using StaffingDTO.DocAndCred;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RenviTro.Views
{
    /// <summary>
    /// The document detail page's view model: DocumentApiViewModel over the document handed in
    /// through the document container, with the saving of a new document (add mode) that the base
    /// leaves to a subclass.
    /// </summary>
    public class DocumentDetailPageViewModel : DocumentApiViewModel
    {
        DocumentModel Model => IModel as DocumentModel;

        public DocumentDetailPageViewModel(
             ICommonNavigation navigationService1,
             IDocumentContainer container,
             IProfileRepository profileRepository,
             IMediaPicker mediaPicker,
             IErrorService errorService,
             IDialogService dialogService,
             IConnectivityService connectivityService,
             IAppConfigurationSettings appConfigurationSettings)
            : base(navigationService1, container, profileRepository, mediaPicker, errorService, dialogService, connectivityService, appConfigurationSettings)
        {
            // The page lists its own copy of the document's files; adds and removes go to both.
            Documents = new ObservableCollection<ProfileDocumentDOM>(Model?.Documents ?? new List<ProfileDocumentDOM>());
            IsNoDocFound = Documents.Count == 0;
            Documents.CollectionChanged += (s, e) => UpdateDocumentChanged();
        }

        /// <summary>
        /// A new document needs a file, and the dates, state and licence number its type
        /// requires.
        /// </summary>
        public override Tuple<bool, string> Validate()
        {
            if (Documents.Count == 0)
                return new Tuple<bool, string>(false, "Attach at least one file.");
            if (Model.RequiresExpirationDate && !DateTime.TryParse(Model.ExpirationDate, out _))
                return new Tuple<bool, string>(false, "Enter the expiration date.");
            if (Model.RequiresCompletionDate && !DateTime.TryParse(Model.CompletionDate, out _))
                return new Tuple<bool, string>(false, "Enter the completion date.");
            if (Model.RequiresLicense && (string.IsNullOrWhiteSpace(Model.State) || string.IsNullOrWhiteSpace(Model.LicenseNumber)))
                return new Tuple<bool, string>(false, "Enter the state and license number.");
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Sends the document with its files; on success the page's document becomes the one the
        /// server stored, which is what the category list then adds.
        /// </summary>
        public override async Task<ProgressResult> SaveNewDocumnet()
        {
            var newDocument = new AddProfileDocumentDto
            {
                Code = Model.Code,
                CategoryTypeId = Model.CategoryTypeId,
                State = Model.State,
                LicenseNumber = Model.LicenseNumber,
                CompletionDate = DateTime.TryParse(Model.CompletionDate, out DateTime completionDate) ? completionDate : new DateTime?(),
                ExpirationDate = DateTime.TryParse(Model.ExpirationDate, out DateTime expirationDate) ? expirationDate : new DateTime?()
            };
            var param = new Dictionary<string, string>() { { "NewDocument", JsonConvert.SerializeObject(newDocument) } };
            var files = Documents.ToDictionary(f => f.FileName, f => f.DataBytes);

            var result = await ProfileRepository.NewDocument(ProfileId, files, param);
            if (result.Status == RepositoryResultStatus.Success && result.Data != null)
            {
                IModel = DocumentCredentialViewModel.ConstructDocumentModel(result.Data);
                return new ProgressResult(true, "Saved", $"{IModel.Name} is added.");
            }
            return new ProgressResult(false, "Error Saving", result.ErrorMsg ?? "");
        }
    }
}
