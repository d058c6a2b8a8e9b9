/*
 * After each stroke is collected on an InkCanvas, renders the whole canvas into a bitmap at its
 * actual size, encodes it as PNG and stores the bytes in the bindable Image property. The canvas
 * is painted through a VisualBrush onto a DrawingVisual, so it is drawn from the bitmap's origin
 * whatever its offset in its parent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors;
using System.IO;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class ImagedInkCanvasBehavior : Behavior<InkCanvas>
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(IEnumerable<byte>), typeof(ImagedInkCanvasBehavior));

        public IEnumerable<byte> Image
        {
            get { return (IEnumerable<byte>)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// At 96 DPI one device-independent unit maps to one pixel, so the bitmap size equals the
        /// rounded ActualWidth and ActualHeight.
        /// </summary>
        private const int DpiX = 96;
        private const int DpiY = 96;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.StrokeCollected += AssociatedObjectOnStrokeCollected;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.StrokeCollected -= AssociatedObjectOnStrokeCollected;
        }

        private void AssociatedObjectOnStrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            var inkCanvas = sender as InkCanvas;
            // Each stroke replaces Image with a snapshot of the entire canvas, not just the new
            // stroke.
            Image = inkCanvas == null
                ? null
                : GetByteArray(inkCanvas);
        }

        private static byte[] GetByteArray(FrameworkElement inkCanvas)
        {
            double width = inkCanvas.ActualWidth, height = inkCanvas.ActualHeight;

            // Example: a 300.6 by 200.4 canvas gives a 301 by 200 pixel bitmap.
            var rtb = new RenderTargetBitmap(
                (int)System.Math.Round(width),
                (int)System.Math.Round(height),
                DpiX, DpiY,
                PixelFormats.Default);

            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                var vb = new VisualBrush(inkCanvas);
                dc.DrawRectangle(vb, null, new Rect(new Point(), new Size(width, height)));
            }

            rtb.Render(dv);

            var bitmapEncoder = new PngBitmapEncoder();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(rtb));
            using (var ms = new MemoryStream())
            {
                bitmapEncoder.Save(ms);
                return ms.ToArray();
            }
        }
    }
}
