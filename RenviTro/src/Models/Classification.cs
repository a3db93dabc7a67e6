/*
 * Holds one professional classification of a profile, with its license details and attached
 * documents, and builds the display strings for it. The DTO constructor copies only name, id and
 * code; state, dates and requirement flags are set through properties. Heading, SubHeading and
 * SubHeading1 are assembled from private string properties. What they show depends on whether a
 * license or certification is required, and the attachment count comes from Documents, which the
 * explicit IDocumnet methods add to and remove from.
 */
using System.Collections.Generic;
using RenviTro.Document;
using RenviTro.Dtos;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;
using System.Globalization;
using RenviTro.Extensions;
using System;

namespace RenviTro.Models
{
    public class Classification : IDocumnet
    {
        /// <summary>
        /// Fixed en-US culture, so ExpirationDate is read in month/day order whatever the device
        /// culture is.
        /// </summary>
        readonly CultureInfo cultureUS = new CultureInfo("en-US");
        public Classification() 
        {
          Documents = new List<ProfileDocumentDOM>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Documents starts as an empty list before the
        /// DTO fields are copied.
        /// </summary>
        public Classification(ClassificationDto classificationDto) : this()
        {
            Name = classificationDto.ProfessionalClassificationName;
            Id = classificationDto.ProfessionalClassificationId;
            Code = classificationDto.ProfessionalClassificationCode;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
        public int? ProfessionalClassificationId { get; set; }
        public string State { get; set; }
        public string LicenseNumber { get; set; }
        public string ExpirationDate { get; set; }

        public string CompletionDate { get; set; }

        /// <summary>
        /// An empty or whitespace ExpirationDate yields today's date at midnight, and a string
        /// DateTime.Parse cannot read throws FormatException.
        /// </summary>
        public DateTime ExpireDate
        {
            get
            {
               return  !string.IsNullOrWhiteSpace(ExpirationDate) ? DateTime.Parse(ExpirationDate,cultureUS): DateTime.Now.Date;
            }
        }

        public bool IsExpired { get; set; }

        public bool? IsExpiring { get; set; }

        public bool RequiresLicense { get; set; }

        public bool RequiresCertification { get; set; }

        public bool RequiresCompletionDate { get; set; }

        public bool RequiresExpirationDate { get; set; }
        /// <summary>
        /// Resource Manager variation.
        /// </summary>
        public bool IsVerified { get; set; }
        // Don't need to include this in the view model for display
        public List<ProfileDocumentDOM> Documents { get; set; }


        public bool CanViewDetail { get; set; }
        public bool CanDelete { get; set; }
        /// <summary>
        /// Set while the document's detail page is being opened.
        /// </summary>
        public bool IsViewCall { get; set; }
        public int TranslationCodeId { get; set; }      
        public int CategoryTypeId { get; set; }

        /// <summary>
        /// Returns the instance itself; JsonIgnore keeps the serializer from following this
        /// self-reference.
        /// </summary>
        [JsonIgnore]
        public Classification Model { get => this; }
        public string Heading => Name;
        /// <summary>
        /// For example, State "TX" with a non-empty ExpirationDate gives "TX, Expires:" followed by
        /// that string; when neither a license nor a certification is required the line is empty.
        /// </summary>
        public string SubHeading
        {
            get
            {
                return IsProfessionalDetailsRequired ? StateStr + ExpireStr : string.Empty;
            }
        }
        /// <summary>
        /// When details are required, two documents with IsVerified true give "Attachments +2", a
        /// newline, then "Verified". Otherwise only the verification text is shown.
        /// </summary>
        public string SubHeading1
        {
            get
            {
                return IsProfessionalDetailsRequired ? SubHeadingStr : VerifiedString;
            }
        }

        string SubHeadingStr
        {
            get { return DocInfoStr + Environment.NewLine + VerifiedString; }
        }

        string StateStr
        {
            get { return !string.IsNullOrWhiteSpace(State) ? State + ", " : string.Empty; }
        }

        string ExpireStr
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ExpirationDate) ? "Expires:" + ExpirationDate : string.Empty;
            }
        }

        string DocInfoStr
        {
            get
            {
                // A null Documents makes the comparison false, so it reads "Not Uploaded" just as
                // an empty list does.
                return Documents?.Count() > 0 ? string.Format("Attachments +{0}", Documents?.Count()) : "Not Uploaded";
            }
        }
        string VerifiedString
        {
            get { return IsVerified ? "Verified" : "Not verified"; }
        }

        // it is not required to enter a date and state on classification that does not require a license
        public bool IsProfessionalDetailsRequired => RequiresLicense || RequiresCertification;
      
        /// <summary>
        /// Explicit implementation, reachable only through an IDocumnet reference; the same file
        /// can be added more than once.
        /// </summary>
        void IDocumnet.AddFile(ProfileDocumentDOM newFile)
        {
            Documents.Add(newFile);
        }

        /// <summary>
        /// List.Remove drops the first matching entry and does nothing if the file is not in the
        /// list.
        /// </summary>
        void IDocumnet.RemoveFile(ProfileDocumentDOM file)
        {
            Documents.Remove(file);
        }

    }
}
