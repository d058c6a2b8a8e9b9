/*
 * Lists where a dialog first appears: centered, or one of four corners.
 */
namespace CymeNia.Wpf.Dialogs
{
    public enum DialogStartupPlacement
    {
        Center,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
