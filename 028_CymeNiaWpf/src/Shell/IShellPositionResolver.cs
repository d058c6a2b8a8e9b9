using System.Windows;

namespace CymeNia.Wpf.Shell
{
    /// <summary>
    ///     Determines and resolves the valid position of the shell window(s) within the container
    ///     (e.g. within the screen real-estate container boundaries).
    /// </summary>
    public interface IShellPositionResolver
    {
        /// <summary>
        ///     Restores or normalises the window to a valid position within the associated container.
        /// </summary>
        /// <param name="window">The window to normalise.</param>
        /// <param name="restoreBounds">The previous window bounds.</param>
        void RestorePreviousBounds(Window window, Rect restoreBounds);
    }
}
