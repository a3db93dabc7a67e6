namespace RenviTro.Helpers.Extensions
{
    public static class IsNullOrWhiteSpaceExtension
    {
        /// <summary>
        /// string.IsNullOrWhiteSpace as an extension; safe to call on null.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
