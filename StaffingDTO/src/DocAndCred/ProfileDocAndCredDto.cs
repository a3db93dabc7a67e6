/*
 * Bundles one profile's resume and credential documents with a day offset and a nullable count of
 * expiring documents.
 */
using System.Collections.Generic;

namespace StaffingDTO.DocAndCred
{
    public class ProfileDocAndCredDto
    {
        public int ProfileId { get; set; }


        public ProfileDocumentDto Resume { get; set; }
        public int DocumentExpiringOffsetDay { get; set; }
        public int? TotalExpiringDocuments { get; set; }
        public IEnumerable<CredentialDocumentDto> CredentialDocuments { get; set; }

    }
}
