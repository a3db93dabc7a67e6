/*
 * String extension that checks email-like syntax with a regular expression; null, empty or
 * whitespace input returns false.
 */
using System;
using System.Text.RegularExpressions;

namespace RenviTro.Helpers.Extensions
{
    public static class IsEmailAddressExtension
    {
        public static bool IsEmailAddress(this string value)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            else
            {
                var regex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,3})+)$");
                var match = regex.Match(value);
                return match.Success;
            }
        }
    }
}
