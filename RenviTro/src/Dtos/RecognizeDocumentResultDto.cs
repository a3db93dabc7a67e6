using System;
using StaffingDTO.DocAndCred;

namespace RenviTro.Dtos
{
    /// <summary>
    /// What the document recognition service found on a scanned document: whether it matched a
    /// document type, that type, and the dates, state and number read from the document, if any.
    /// </summary>
    public class RecognizeDocumentResultDto
    {
        public bool FoundMatch { get; set; }
        public DocumentLookupItemDto LookupItem { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? CompletionDate { get; set; }
        public string State { get; set; }
        public string LicenseNumber { get; set; }

        // The dates as the review page shows them; empty when not found.
        public string ExpirationDateStr => ExpirationDate?.ToString("MM/dd/yyyy") ?? string.Empty;
        public string CompletionDateStr => CompletionDate?.ToString("MM/dd/yyyy") ?? string.Empty;
    }
}
