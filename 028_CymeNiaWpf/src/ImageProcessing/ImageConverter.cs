/*
 * Converts between encoded image bytes and WPF bitmaps, and makes resized copies. Decoding builds
 * a frozen BitmapImage and returns null when a catchable error occurs. PNG export wraps a
 * BitmapSource in one frame and saves it through a fresh encoder. Thumbnails are made with
 * System.Drawing: the image is scaled to fit a box while its aspect ratio is kept, then
 * re-encoded, as JPEG unless another format is given.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;

namespace CymeNia.Wpf.ImageProcessing
{
    public static class ImageConverter
    {
        public static BitmapImage GetBitmapImageFromBytes([NotNull] byte[] binaryData)
        {
            if (binaryData == null)
            {
                throw new ArgumentNullException(nameof(binaryData));
            }

            try
            {
                // BeginInit and EndInit must bracket all property settings. The decode itself
                // happens at EndInit.
                var photo = new BitmapImage();

                using (var ms = new MemoryStream(binaryData))
                {
                    photo.BeginInit();
                    photo.StreamSource = ms;
                    // Embedded color profiles are ignored while decoding.
                    photo.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    // OnLoad reads the whole stream during EndInit, so the bitmap stays usable
                    // after the using block disposes the MemoryStream.
                    photo.CacheOption = BitmapCacheOption.OnLoad;
                    photo.EndInit();
                }

                // A frozen bitmap is immutable and can be used from threads other than the one
                // that created it.
                if (photo.CanFreeze)
                {
                    photo.Freeze();
                }

                return photo;
            }
            catch (Exception e) when (e.IsCatchableExceptionType())
            {
                // Callers must handle null as the result for data that cannot be decoded.
                LoggerContext.Current.LogWarning("Failed to convert an image from binary data.");
                return null;
            }
        }

        public static byte[] GetPngBytesFromImage([NotNull] BitmapSource bitmap)
        {
            // A new encoder is created on each call, because an encoder can be saved only once.
            var encoder = new PngBitmapEncoder();
            return GetBytesFromImage(bitmap, encoder);
        }

        public static byte[] GetThumbnailImage([NotNull] byte[] binaryData, int width, int height)
        {
            return GetThumbnailImage(binaryData, width, height, ImageFormat.Jpeg);
        }

        /// <summary>
        /// A null array makes the MemoryStream constructor throw. Data that cannot be decoded
        /// throws from Image.FromStream, because nothing is caught here.
        /// </summary>
        public static byte[] GetThumbnailImage([NotNull] byte[] binaryData, int width, int height, ImageFormat imageFormat)
        {
            using (var ms = new MemoryStream(binaryData))
            {
                using (var sourceImage = Image.FromStream(ms))
                {
                    var originalWidth = sourceImage.Width;
                    var originalHeight = sourceImage.Height;

                    // Calculate width and height with new desired size
                    var nRatioW = (float)width / originalWidth;
                    var nRatioH = (float)height / originalHeight;
                    // The smaller ratio makes both sides fit. Example: 800x600 into 200x200 gives
                    // ratios 0.25 and 0.333, so 0.25 is chosen, for 200x150. A box larger than the
                    // source gives a ratio above 1, so the image is enlarged.
                    var nRatio = nRatioH < nRatioW ? nRatioH : nRatioW; // Get smaller

                    // The result is clamped to at least 1 pixel. Example: 1000x1 scaled by 0.1
                    // would truncate the height to 0.
                    var nNewWidth = Math.Max(1, (int)(originalWidth * nRatio));
                    var nNewHeight = Math.Max(1, (int)(originalHeight * nRatio));

                    // Draws image
                    using (var newImage = new Bitmap(nNewWidth, nNewHeight))
                    {
                        using (var graphicsHandle = Graphics.FromImage(newImage))
                        using (var mss = new MemoryStream())
                        {
                            graphicsHandle.InterpolationMode = InterpolationMode.High;
                            // The whole source is drawn into the new bitmap's full area. High
                            // interpolation smooths the scaling.
                            graphicsHandle.DrawImage(sourceImage, 0, 0, nNewWidth, nNewHeight);

                            newImage.Save(mss, imageFormat);
                            return mss.ToArray();
                        }
                    }
                }
            }
        }

        private static byte[] GetBytesFromImage(BitmapSource bitmap, BitmapEncoder encoder)
        {
            // A single frame is added, so the output is a one-image file.
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
