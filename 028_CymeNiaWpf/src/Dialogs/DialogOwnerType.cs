/*
 * Names two choices of dialog owner: the active window or the main window.
 */
namespace CymeNia.Wpf.Dialogs
{
    public enum DialogOwnerType
    {
        ActiveWindow,
        MainWindow
    }
}
