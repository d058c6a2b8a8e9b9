/*
 * Accepts a non-blank address whose local part and dot-separated domain labels match a
 * case-insensitive pattern. \z anchors at the true end, so a trailing newline fails.
 */
using System;
using System.Text.RegularExpressions;

namespace CymeNia.Common.Validation
{
    public static class EmailValidator
    {
        public static bool IsValid(string email)
        {
            return !String.IsNullOrWhiteSpace(email) &&
                // Regular Expression for email validation
                   Regex.IsMatch(email, @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\z", RegexOptions.IgnoreCase);
        }
    }
}
