namespace StaffingDTO.Enums
{
    /// <summary>
    /// Names of the form fields sent beside the files of a multipart upload; the name of a member
    /// is the field name.
    /// </summary>
    public enum PropertyKey
    {
        RecognizeDocumentType,
    }
}
