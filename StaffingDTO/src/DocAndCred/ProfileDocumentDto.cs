/*
 * Shapes for profile document files: stored file metadata, the fields sent to add a document or a
 * license-bearing profile document, a batch of new files, a viewable file link with its content
 * type, a required document found invalid, and raw image bytes.
 */
using System;
using System.Collections.Generic;

namespace StaffingDTO.DocAndCred
{
    public class ProfileDocumentDto
    {
        public int ProfileDocumentId { get; set; }
        public int ProfileId { get; set; }

        public string DocumentTypeCode { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? DocumentExpirationDate { get; set; }
        public string DocumentNotes { get; set; }
        public bool? IsConfidential { get; set; }
        public bool? IsVerified { get; set; }
    }


    public class AddDocumentFileDto
    {
        public string Code { get; set; }
        public int CategoryTypeId { get; set; }
        public string Description { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? CompletionDate { get; set; }
    }
    /// <summary>
    /// Adds State and LicenseNumber to the base add fields, matching the same-named fields on
    /// CredentialDocumentDto.
    /// </summary>
    public class AddProfileDocumentDto : AddDocumentFileDto
    {
        public string State { get; set; }
        public string LicenseNumber { get; set; }
    }

    public class NewDocumentFileDto
    {
        public IEnumerable<ProfileDocumentDto> Files { get; set; }
    }

    public class ViewDocumentDto
    {
        public string FileUrl { get; set; }
        public ContentTypeDto ContentType { get; set; }
    }

    /// <summary>
    /// Splits a content type into its media type, charset and any extra parameters.
    /// </summary>
    public class ContentTypeDto
    {
        public string CharSet { get; set; }
        public string[] Parameters { get; set; }
        public string MediaType { get; set; }
    }

    /// <summary>
    /// Item type of ClientWorksiteCredentialResponseDto.InvalidRequiredDocuments; its Type and Name
    /// feed that class's grouped text.
    /// </summary>
    public class InvalidRequiredDocumentDto
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }

    public class RecognizeDocumentDto
    {
        public byte[] ImageData { get; set; }
    }
}
