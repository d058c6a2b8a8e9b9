/*
 * Checks whether a file or byte array holds an image that System.Drawing can decode. A file path
 * must also end in one of a fixed set of extensions.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace CymeNia.Wpf.ImageProcessing
{
    public static class ImageValidator
    {
        private static readonly string[] ValidImageFormats = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

        public static bool IsValidImage(string path)
        {
            // The check short-circuits, so a file with the wrong extension is never read.
            return IsValidExtension(path) && IsValidImage(File.ReadAllBytes(path));
        }

        public static bool IsValidImage(byte[] bytes)
        {
            try
            {
                using (var ms = new MemoryStream(bytes))
                {
                    Image.FromStream(ms);
                }
            }
            catch (ArgumentException)
            {
                // Only ArgumentException counts as invalid data. Any other exception propagates to
                // the caller.
                return false;
            }

            return true;
        }

        private static bool IsValidExtension(string path)
        {
            var extension = Path.GetExtension(path);
            // Lowercasing makes the match case-insensitive, so ".PNG" passes. A path with no
            // extension gives an empty string and fails.
            return extension != null && ValidImageFormats.Contains(extension.ToLower());
        }
    }
}
