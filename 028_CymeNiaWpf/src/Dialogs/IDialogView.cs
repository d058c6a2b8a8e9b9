/*
 * A view that also exposes its width and height, besides DataContext.
 */
namespace CymeNia.Wpf.Dialogs
{
    public interface IDialogView : IView
    {
        double Width { get; }

        double Height { get; }
    }
}
