using System.Text.RegularExpressions;

namespace RenviTro.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Puts a space before each capital that starts a new word: "NotAvailable" gives
        /// "Not Available", "iPhone12Pro" gives "i Phone12 Pro"; runs of capitals stay together
        /// ("HTTPServer" gives "HTTP Server").
        /// </summary>
        public static string SplitCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }
    }
}
