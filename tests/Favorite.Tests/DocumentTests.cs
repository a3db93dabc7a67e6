/*
 * Covers the document screens in three ways. Device tests start the app, sign in, open the
 * Documents tab and act as a user would, checking the screen text and the server store. Rule tests
 * call the document view models directly with hand-built models and no server. API tests sign in
 * through ApiApp and check the refusals the server sends for documents. Files picked on the device
 * are written to a per-instance temporary folder that is created in the constructor and deleted in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RenviTro.Document;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.ViewModels;
using RenviTro.Views;
using StaffingApiServer;
using StaffingDTO.DocAndCred;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// Documents and credentials on the phone stand-in, as a user works with them: the list with
    /// its expiring documents, viewing, adding, attaching and deleting files and documents,
    /// recognizing a photo, and the document-request push.
    /// </summary>
    [Collection(DeviceSession.Collection)]
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string files = Path.Combine(Path.GetTempPath(), "favorite-document-files-" + Guid.NewGuid().ToString("N"));

        public DocumentTests()
        {
            Directory.CreateDirectory(files);
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote.
            Directory.Delete(files, true);
        }

        /// <summary>
        /// Writes the bytes under the given name in the test's folder and returns the full path,
        /// which the device's file command then picks.
        /// </summary>
        private string File(string name, byte[] content)
        {
            var path = Path.Combine(files, name);
            System.IO.File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Only the PDF header line and a comment holding the name, so each picked file has
        /// distinct content.
        /// </summary>
        private string Pdf(string name) => File(name, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n% " + name + "\n"));

        /// <summary>
        /// The caller owns and disposes the returned session.
        /// </summary>
        private static DeviceSession OnDocumentsTab()
        {
            var phone = DeviceSession.Start();
            phone.LogIn();
            phone.Run("tap Documents");
            return phone;
        }

        [Fact]
        public void DocumentsTabListsTheDocumentsWithTheExpiringOneMarked()
        {
            using var phone = OnDocumentsTab();

            // Tapping the category header opens it; the header line and the document lines below
            // it are then checked as consecutive screen lines.
            var screen = phone.Run("tap Certification [2]");

            // The header's second line counts the expiring documents, and an expiring document
            // shows "Expiring" in place of an expiry date.
            Assert.Contains("Certification [2]\n  1 expiring", screen);
            Assert.Contains("Basic Life Support\n  Expiring\n", screen);
            Assert.Contains("Advanced Cardiovascular Life Support\n  Expires:", screen);
        }

        [Fact]
        public void OpeningADocumentShowsItsFileInTheViewer()
        {
            using var phone = OnDocumentsTab();
            phone.Run("tap Certification [2]", "tap Basic Life Support");

            var screen = phone.Run("tap md-visibility");

            // The viewer keeps the downloaded file under a Favorite folder in the device's data
            // directory, with the stored file name.
            var local = Path.Combine(phone.DataDirectory, "Favorite", "bls-card.pdf");
            Assert.Contains("(opened in another app: " + new Uri(local), screen);
            // The local bytes must equal the server's stored blob exactly.
            Assert.Equal(phone.Server.Store.Blob("sample-pdf"), System.IO.File.ReadAllBytes(local));
        }

        [Fact]
        public void ANewDocumentWithAPickedFileIsListedAndEndsTheExpiringCount()
        {
            using var phone = OnDocumentsTab();
            // The document type is chosen from the list and confirmed with Done before the form
            // fields appear.
            phone.Run("tap Certification [2]", "tap Add Certification", "tap Basic Life Support", "tap Done");
            // The field name is quoted because it holds a space; "file" gives the file picker the
            // path written just above.
            phone.Run("type \"Expiration Date\" 03/31/2028", "tap Add File", "answer Browse Files", "file " + Pdf("bls-renewal.pdf"));

            var screen = phone.Run("tap Save");
            Assert.Contains("Basic Life Support is added.", screen);
            // The confirmation dialog must be answered before the list shows again.
            screen = phone.Run("answer Ok");

            Assert.Contains("Certification [3]", screen);
            Assert.Contains("Basic Life Support\n  Expires:03/31/2028", screen);
            // A new valid document of the expiring one's type clears the expiring marker, so no
            // expiring text remains on the list.
            Assert.DoesNotContain("expiring", screen);
            // The More tab's summary must no longer count one expiring document.
            Assert.DoesNotContain("Expiring documents:\n  1", phone.Run("tap More"));
        }

        [Fact]
        public void AFileIsAddedAndDeletedThenTheDocumentIsDeleted()
        {
            using var phone = OnDocumentsTab();
            phone.Run("tap Payroll [1]", "tap Direct Deposit Authorization", "tap Add File", "answer Browse Files", "file " + Pdf("deposit-slip.pdf"));

            // Answering Ok confirms the upload; the toast and the new file's row are shown
            // afterwards.
            var screen = phone.Run("answer Ok");
            Assert.Contains("(toast: deposit-slip.pdf is added successfully.)", screen);
            // The file name is followed by an indented bracketed line, the form the device prints
            // under a listed file.
            Assert.Contains("deposit-slip.pdf\n  [", screen);

            phone.Run("tap md-remove-circle");
            screen = phone.Run("answer Ok");
            Assert.Contains("(toast: File Deleted.)", screen);
            // The remove tap is checked by the seeded file's name disappearing from the screen.
            Assert.DoesNotContain("direct-deposit-form.pdf", screen);

            phone.Run("tap md-delete");
            screen = phone.Run("answer Ok");
            Assert.Contains("(toast: Document Removed Successfully.)", screen);
            Assert.DoesNotContain("Direct Deposit Authorization", screen);
            // The server store must no longer hold any document with that code.
            Assert.DoesNotContain(phone.Server.Store.All("Documents"), d => d.Str("Code") == "DDA");
        }

        [Fact]
        public void ARecognizedPhotoIsReviewedAndBecomesANewDocument()
        {
            using var phone = OnDocumentsTab();
            // The file name holds the same date that the review screen is asserted to show.
            var png = File("acls-card-2028-05-31.png", Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));

            phone.Run("tap New Document", "answer Choose Photo");
            var screen = phone.Run("file " + png);

            Assert.Contains("Document Recognition Review", screen);
            Assert.Contains("button: Certification", screen);
            Assert.Contains("button: Advanced Cardiovascular Life Support", screen);
            // The date appears in US month/day/year form on the line after its label.
            Assert.Contains("Expiration Date:\n05/31/2028", screen);

            screen = phone.Run("tap Add As New Item");
            // Add As New Item opens a new-item page already set to the recognized type, with the
            // picked image attached.
            Assert.Contains("New Item\nAdvanced Cardiovascular Life Support", screen);
            Assert.Contains("acls-card-2028-05-31.png", screen);
        }

        [Fact]
        public void ADocumentRequestPushOpensTheDocumentsHighlighted()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();
            // Before the push the tab shows no important-notification icon, so the later check
            // proves the push caused it.
            Assert.DoesNotContain("md-notification-important", phone.Run("tap Documents"));

            // The push payload is a JSON string; its notification type names a document-credential
            // request.
            phone.Run("sleep", "push {\"notificationType\":\"NewDocumentCredentialRequest\",\"title\":\"Documents needed\",\"message\":\"Please upload your BLS card.\"}");
            var screen = phone.Run("open 1");

            // The bracketed line is the navigation stack; the push must land on the document tab
            // inside the home tabs.
            Assert.Contains("[RootNavigationPage > HomeTabbedPage > DocumentCredential]", screen);
            Assert.Contains("md-notification-important\nKeep up to date", screen);
        }
    }

    /// <summary>
    /// The rules the document screens rest on, through the app's own classes.
    /// </summary>
    public class DocumentRuleTests
    {
        /// <summary>
        /// Supplies the DocumentContainer that the detail page reads its model and mode from.
        /// </summary>
        private sealed class TestDocumentContainer : IDocumentContainer
        {
            public DocumentContainer Dock { get; set; }
        }

        [Fact]
        public void ServerDocumentBecomesAModelWithUsDatesAndItsFiles()
        {
            // Dates become MM/dd/yyyy text, a missing completion date becomes an empty string, and
            // the subheading joins the state and the expiry, giving "IL, Expires:01/31/2027".
            var model = DocumentCredentialViewModel.ConstructDocumentModel(new CredentialDocumentDto
            {
                ReferenceId = 601,
                State = "IL",
                ExpirationDate = new DateTime(2027, 1, 31),
                IsExpiring = true,
                LookupInfo = new DocumentLookupItemDto { Name = "Registered Nurse License", Code = "RN", RequiresLicense = true },
                Files = new[] { new ProfileDocumentDto { ProfileDocumentId = 701, DocumentNotes = "rn-license-il.pdf" } }
            }, true);

            Assert.Equal(601, model.Id);
            Assert.Equal("01/31/2027", model.ExpirationDate);
            Assert.Equal("", model.CompletionDate);
            Assert.Equal("IL, Expires:01/31/2027", model.SubHeading);
            Assert.Equal(701, model.Documents.Single().Id);
        }

        [Fact]
        public void ServerDocumentWithoutItsTypeBecomesABlankModel()
        {
            // Without LookupInfo the model keeps its defaults: Id is 0 even though ReferenceId is
            // 601, and Name is null.
            var model = DocumentCredentialViewModel.ConstructDocumentModel(new CredentialDocumentDto { ReferenceId = 601 });

            Assert.Equal(0, model.Id);
            Assert.Null(model.Name);
        }

        [Fact]
        public void AValidDocumentOfTheSameTypeEndsTheExpiringOne()
        {
            var events = new TestEvents();
            var changes = new List<int>();
            // Each published change is a delta to the category's expiring count, collected in
            // order.
            events.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Subscribe(changes.Add);
            var certifications = new DocumentManagementViewModel(5, DocumentCatogery.SpecialtyCertifications, "Certification", null, null, null, events);
            var old = new Classification { Id = 1, Code = "BLS", ExpirationDate = "01/02/2027", IsExpiring = true };
            certifications.OrginalItems.Add(old);

            // The added BLS document is not expiring, so the older BLS entry stops expiring and
            // one change of -1 is published.
            certifications.OnAddedNewFormAction(new Classification { Id = 2, Code = "BLS", ExpirationDate = "05/31/2028", IsExpiring = false });

            Assert.False(old.IsExpiring);
            Assert.Equal(new[] { -1 }, changes);
        }

        [Fact]
        public void ANewDocumentNeedsAFileAndTheDateItsTypeRequires()
        {
            // Builds the detail page in New mode around the given model; every other constructor
            // argument is null.
            DocumentDetailPageViewModel NewDocumentPage(Classification model) =>
                new DocumentDetailPageViewModel(null, new TestDocumentContainer { Dock = new DocumentContainer(5, model, ModeType.New) }, null, null, null, null, null, null);
            var withoutFile = new Classification { Name = "Pediatric Advanced Life Support", Code = "PALS", RequiresExpirationDate = true };
            var withFile = new Classification { Name = "Pediatric Advanced Life Support", Code = "PALS", RequiresExpirationDate = true };
            withFile.Documents.Add(new ProfileDocumentDOM { FileName = "pals.pdf", DataBytes = new byte[] { 1 } });

            // Validate returns a pair of validity and message; withoutFile also lacks a date yet
            // gets the file message, so the file check comes first.
            Assert.Equal("Attach at least one file.", NewDocumentPage(withoutFile).Validate().Item2);
            var page = NewDocumentPage(withFile);
            Assert.Equal("Enter the expiration date.", page.Validate().Item2);
            // The date is set on the model after the page exists, and the next Validate sees it,
            // so the page checks the model it was given.
            withFile.ExpirationDate = "03/31/2028";
            Assert.True(page.Validate().Item1);
        }
    }

    /// <summary>
    /// The document calls' error paths against the replacement server.
    /// </summary>
    [Collection(AppStateCollection.Name)]
    public class DocumentApiTests
    {
        [Fact]
        public async Task ANewDocumentWithoutItsRequiredDateIsRefusedWithTheReason()
        {
            await using var app = await ApiApp.StartAsync();
            Assert.True((await app.Login.AuthenticateUser(app.UserName, app.Password)).isSuccess());
            // Category 6 and the PALS code with no expiration date; this JSON goes under the form
            // key NewDocument, next to the file bytes keyed by file name.
            var info = Newtonsoft.Json.JsonConvert.SerializeObject(new AddProfileDocumentDto { Code = "PALS", CategoryTypeId = 6 });

            var result = await app.Profile.NewDocument(app.Server.Store.ProfileId,
                new Dictionary<string, byte[]> { { "pals.pdf", System.Text.Encoding.ASCII.GetBytes("%PDF-1.4") } },
                new Dictionary<string, string> { { "NewDocument", info } });

            Assert.Equal(RepositoryResultStatus.Failure, result.Status);
            // The refusal carries the server's reason, naming the document type.
            Assert.Equal("Pediatric Advanced Life Support needs an expiration date.", result.ErrorMsg);
        }

        [Fact]
        public async Task AVerifiedDocumentCannotBeDeleted()
        {
            await using var app = await ApiApp.StartAsync();
            Assert.True((await app.Login.AuthenticateUser(app.UserName, app.Password)).isSuccess());

            var result = await app.Profile.DeleteDocument(app.Server.Store.ProfileId, 601);

            // The delete reply's Data is false and carries the server's reason.
            Assert.False(result.Data);
            Assert.Equal("A verified document can't be deleted.", result.ErrorMsg);
            // The store still holds document 601 after the refused delete.
            Assert.Contains(app.Server.Store.All("Documents"), d => d.Int("ReferenceId") == 601);
        }
    }
}
