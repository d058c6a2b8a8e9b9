/*
 * Gives dialog view models Prism's BindableBase change notification, adding nothing itself.
 */
using Prism.Mvvm;

namespace CymeNia.Wpf.Dialogs
{
    public abstract class DialogViewModelBase : BindableBase
    {
    }
}
