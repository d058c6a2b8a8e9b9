/*
 * Contract exposing horizontal and vertical DPI and converting lengths between WPF
 * device-independent units and pixels, separately for each axis.
 */
namespace CymeNia.Common.Wpf
{
    public interface IWpfMeasureManager
    {
        double DpiX { get; }

        double DpiY { get; }

        double ConvertXAxisWpfUnitsToPixels(double wpfUnits);

        double ConvertXAxisPixelsToWpfUnits(double pixels);

        double ConvertYAxisWpfUnitsToPixels(double wpfUnits);

        double ConvertYAxisPixelsToWpfUnits(double pixels);
    }
}
