/*
 * Converts between WPF device-independent units, fixed at 96 per inch, and screen pixels. It uses
 * the desktop DPI, read once at construction, with a separate factor for each axis.
 */
using System;
using System.Drawing;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.Wpf
{
    [UsedImplicitly]
    public class WpfMeasureManager : IWpfMeasureManager
    {
        private readonly float _dpiX;
        private readonly float _dpiY;

        public double DpiX
        {
            get { return _dpiX; }
        }

        public double DpiY
        {
            get { return _dpiY; }
        }

        public WpfMeasureManager()
        {
            // A Graphics object over the zero handle reads the screen's DPI. The fields are
            // readonly, so later DPI changes are not picked up.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiX = graphics.DpiX;
                _dpiY = graphics.DpiY;
            }
        }

        public double ConvertXAxisWpfUnitsToPixels(double wpfUnits)
        {
            const double wpfDpi = 96d;
            // For example, at 144 DPI, 100 units become 100 × 144 / 96 = 150 pixels, and the
            // inverse maps 150 back to 100.
            return wpfUnits * _dpiX / wpfDpi;
        }

        public double ConvertXAxisPixelsToWpfUnits(double pixels)
        {
            const double wpfDpi = 96d;
            return pixels / _dpiX * wpfDpi;
        }

        public double ConvertYAxisWpfUnitsToPixels(double wpfUnits)
        {
            const double wpfDpi = 96d;
            return wpfUnits * _dpiY / wpfDpi;
        }

        public double ConvertYAxisPixelsToWpfUnits(double pixels)
        {
            const double wpfDpi = 96d;
            return pixels / _dpiY * wpfDpi;
        }
    }
}
