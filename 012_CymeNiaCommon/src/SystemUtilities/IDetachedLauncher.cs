/*
 * Declares launching a file with optional arguments; the call returns a bool.
 */
namespace CymeNia.Common.SystemUtilities
{
    public interface IDetachedLauncher
    {
        bool LaunchFileAndDetach(string path, string arguments = null);
    }
}
