/*
 * Holds an attestation statement and the signature image given for it. Setting the signature also
 * records when it was set. The image bytes are reachable only through the get and set methods, and
 * ProfileSignedTimestamp stays at its default until the first SetProfileSignature.
 */
using System;

namespace RenviTro.Models
{
    public class AttestationInfo
    {
        public DateTime ProfileSignedTimestamp { get; private set; }
        public string AttestationStatement { get; private set; }
        private byte[] ProfileSignatureImageBytes { get; set; }

        public AttestationInfo(string attestationStatement)
        {
            AttestationStatement = attestationStatement;
        }

        public byte[] GetProfileSignature()
        {
            return ProfileSignatureImageBytes;
        }

        public void SetProfileSignature(byte[] profileSignature)
        {
            // DateTime.Now is already local time, so ToLocalTime returns it unchanged. The array
            // reference is stored as given, not copied.
            ProfileSignedTimestamp = DateTime.Now.ToLocalTime();
            ProfileSignatureImageBytes = profileSignature;
        }
    }
}
