using CymeNia.Common;

namespace CymeNia.Wpf.Shell
{
    /// <summary>
    ///     Shell state persistence
    /// </summary>
    public interface IShellSettingsSettingsProvider
    {
        /// <summary>
        ///     Gets the shell settings.
        /// </summary>
        ShellSettings ShellSettings { get; }

        /// <summary>
        ///     Saves the applicable changes to the settings file.
        /// </summary>
        void SaveChanges();
    }
}
