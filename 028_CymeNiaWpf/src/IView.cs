/*
 * Minimal view contract: only a readable and writable DataContext.
 */
namespace CymeNia.Wpf
{
    public interface IView
    {
        object DataContext { get; set; }
    }
}
