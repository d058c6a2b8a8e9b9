/*
 * Contract for showing named dialogs asynchronously, with an optional parameter, overlay and
 * cancellation token, with or without a typed result, and for hiding and reshowing active dialogs.
 */
using System.Threading.Tasks;

namespace CymeNia.Wpf.Dialogs
{
    public interface IDialogService
    {
        Task ShowDialogAsync(string dialogName, object showingParameter = null, bool shouldShowOverlay = true, DialogCancellationToken cancellationToken = null);

        Task<DialogResult<TResult>> ShowDialogAsync<TResult>(string dialogName, object showingParameter = null, bool shouldShowOverlay = true, DialogCancellationToken cancellationToken = null);

        void HideActiveDialogs();

        void ShowHiddenDialogs();
    }
}
