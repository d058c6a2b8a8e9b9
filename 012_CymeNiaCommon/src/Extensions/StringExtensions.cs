/*
 * Parses an enum name ignoring case; an unknown name or null throws.
 */
using System;

namespace CymeNia.Common.Extensions
{
    public static class StringExtensions
    {
        public static T ToEnum<T>(this string value) where T : struct
        {
            return (T) Enum.Parse(typeof(T), value, true);
        }
    }
}
