/*
 * Describes one credential document on a profile: its expiry and verification state, license
 * details, what the viewer may do with it, its lookup type and its attached files.
 */
using System.Collections.Generic;

namespace StaffingDTO.DocAndCred
{
    public class CredentialDocumentDto
    {
        public int ReferenceId { get; set; }
        public int ProfileId { get; set; }
        public bool IsExpired { get; set; }
        /// <summary>
        /// Nullable, unlike IsExpired, so an unset value can be told apart from false.
        /// </summary>
        public bool? IsExpiring { get; set; }
        public System.DateTime? ExpirationDate { get; set; }
        public System.DateTime? CompletionDate { get; set; }
        public bool IsVerified { get; set; }
        public string State { get; set; }
        public string LicenseNumber { get; set; }
        public string Description { get; set; }
        public bool CanViewDetail { get; set; }
        public bool CanDelete { get; set; }

        /// <summary>
        /// Type metadata for this document, such as whether expiration or completion dates are
        /// required.
        /// </summary>
        public DocumentLookupItemDto LookupInfo { get; set; }
        public IEnumerable<ProfileDocumentDto> Files { get; set; }
    }
}
