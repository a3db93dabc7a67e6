/*
 * Profile document record with dates, flags, file name and raw bytes, plus an identifier generated
 * on creation.
 */
using System;

namespace RenviTro.Models
{
    public class ProfileDocumentDOM
    {
        public ProfileDocumentDOM()
        {
            // Format "N" yields 32 hex digits without hyphens; the value is new for each instance
            // and read-only afterwards.
            this.UxIdStr = Guid.NewGuid().ToString("N");
        }

        public string UxIdStr { get; }

        public int Id { get; set; }

        public int ProfileId { get; set; }

        public string DocumentTypeCode { get; set; }

        public DateTime? DocumentDate { get; set; }

        public DateTime? DocumentExpirationDate { get; set; }

        public string DocumentNotes { get; set; }

        /// <summary>
        /// Nullable flags let an unset value stay distinct from false.
        /// </summary>
        public bool? IsConfidential { get; set; }

        public bool? IsVerified { get; set; }

        public string FileName { get; set; }

        public byte[] DataBytes { get; set; }
    }
}
