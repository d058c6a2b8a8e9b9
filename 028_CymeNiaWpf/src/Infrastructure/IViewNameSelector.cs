/*
 * Maps a view model object to the name of its view.
 */
namespace CymeNia.Wpf.Infrastructure
{
    public interface IViewNameSelector
    {
        string GetViewNameFrom(object viewModel);
    }
}
