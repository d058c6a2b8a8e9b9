/*
 * Crops an encoded image to a target width-to-height ratio, keeping it centered, and returns PNG
 * bytes. GetVisibleRect works out the centered crop rectangle for a given size and ratio.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace CymeNia.Wpf.ImageProcessing
{
    public static class ImageCropper
    {
        public static byte[] CropToAspectRatio(byte[] originalImage, double aspectRatio)
        {
            if (originalImage == null)
            {
                return null;
            }

            var bitmapSource = ImageConverter.GetBitmapImageFromBytes(originalImage);
            var visibleRect = GetVisibleRect(new Size(bitmapSource.PixelWidth, bitmapSource.PixelHeight), aspectRatio);
            // The casts to int truncate any fractional position or size in the crop rectangle.
            var croppedBitmap = new CroppedBitmap(bitmapSource, new Int32Rect((int)visibleRect.X, (int)visibleRect.Y, (int)visibleRect.Width, (int)visibleRect.Height));

            return ImageConverter.GetPngBytesFromImage(croppedBitmap);
        }

        public static Rect GetVisibleRect(Size fullSize, double aspectRatio)
        {
            var originalAspectRatio = fullSize.Width / fullSize.Height;
            var visibleSize = new Size();

            // When the source is wider than the target, it keeps the full height and trims both
            // sides evenly. Example: 400x200 (ratio 2) cropped to ratio 1 gives a 200x200
            // rectangle at x = 100.
            if (originalAspectRatio > aspectRatio)
            {
                visibleSize.Width = aspectRatio * fullSize.Height;
                visibleSize.Height = fullSize.Height;

                var positionX = (fullSize.Width - visibleSize.Width) / 2;
                return new Rect(new Point(positionX, 0), visibleSize);
            }

            // Otherwise it keeps the full width and trims top and bottom evenly. Example: 200x400
            // at ratio 1 gives 200x200 at y = 100. Equal ratios land here and keep the whole image
            // at y = 0.
            visibleSize.Width = fullSize.Width;
            visibleSize.Height = fullSize.Width / aspectRatio;

            var positionY = (fullSize.Height - visibleSize.Height) / 2;
            return new Rect(new Point(0, positionY), visibleSize);
        }
    }
}
