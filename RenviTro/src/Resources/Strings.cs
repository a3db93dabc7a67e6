namespace RenviTro.Resources
{
    /// <summary>
    /// Texts shown to the user that are not in the Resource table.
    /// </summary>
    public static class Strings
    {
        public const string GenericErrorMsg = "Something went wrong. Please try again.";
    }
}
