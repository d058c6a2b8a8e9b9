/*
 * Something that can show or hide an overlay, optionally with a progress indicator.
 */
namespace CymeNia.Wpf.Infrastructure
{
    public interface IOverlayable
    {
        bool IsShown { get; }

        void ShowOverlay(bool withProgressIndicator = false, bool isHitTestVisible = true);

        void HideOverlay();
    }
}
