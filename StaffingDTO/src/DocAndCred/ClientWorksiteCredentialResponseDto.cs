/*
 * Holds the result of checking a client worksite's credential requirements on one date, and
 * formats the failing required documents as display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StaffingDTO.DocAndCred
{

    public class ClientWorksiteCredentialResponseDto
    {
        public int ClientId { get; set; }
        public int WorksiteId { get; set; }
        public DateTime ValidationDate { get; set; }
        public List<InvalidRequiredDocumentDto> InvalidRequiredDocuments { get; set; }

        public string InvalidReasonFormatted
        {
            get
            {
                // Gives one line per Type, in first-seen order, joined by newlines: entries
                // License/A and License/B give "License: A, B". A null InvalidRequiredDocuments
                // list makes GroupBy throw.
                var result = InvalidRequiredDocuments.GroupBy(ird => ird.Type)
                    .Select
                    (
                        ird => ird.Key + ": " + string.Join(", ", ird.Select(s => s.Name))
                    )
                    .ToList();

                return string.Join(Environment.NewLine, result);
            }
        }
    }
}
