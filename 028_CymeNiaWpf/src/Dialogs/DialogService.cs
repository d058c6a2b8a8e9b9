/*
 * Shows dialogs that are resolved by name into a view and view model, hosts each in a window from
 * the factory, and returns a task that completes when that window closes. Both ShowDialogAsync
 * overloads follow the same order: resolve and bind, create the window, register in
 * _activeDialogs, hook Loaded, Closing, PreviewKeyDown and Closed, call the view model's
 * OnShowing, then show the owner overlay, register cancellation and show the window. The Closed
 * handler is the single exit point: it unhooks the handlers, notifies the view model and view,
 * removes the dialog from _activeDialogs, hides the overlay when no remaining dialog still needs
 * it, and completes the task. The shared _activeDialogs list is also what HideActiveDialogs and
 * ShowHiddenDialogs walk to hide and restore every open dialog together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Wpf.Shell;

namespace CymeNia.Wpf.Dialogs
{
    /// <summary>
    /// Entry point for opening dialogs; the two ShowDialogAsync overloads differ only in how the
    /// result task is completed.
    /// </summary>
    [UsedImplicitly]
    public class DialogService : IDialogService
    {
        private readonly IDialogWindowFactory _dialogWindowFactory;
        private readonly ViewViewModelTypeResolver _viewViewModelTypeResolver;
        /// <summary>
        /// Turns a resolved view or view model type into an instance; a result that does not
        /// implement the expected dialog interface makes ShowDialogAsync throw.
        /// </summary>
        private readonly Func<Type, object> _resolver;
        /// <summary>
        /// Holds one entry per dialog from just after its window is created until that window's
        /// Closed event; the overlay bookkeeping and the hide/show methods read this list.
        /// </summary>
        private readonly List<DialogInfo> _activeDialogs;

        public DialogService(IDialogWindowFactory dialogWindowFactory, ViewViewModelTypeResolver viewViewModelTypeResolver, Func<Type, object> resolver)
        {
            _dialogWindowFactory = dialogWindowFactory;
            _viewViewModelTypeResolver = viewViewModelTypeResolver;
            _resolver = resolver;
            _activeDialogs = new List<DialogInfo>();
        }

        /// <summary>
        /// The returned task completes with null once the window has closed, whether the user, the
        /// view model or the cancellation token closed it.
        /// </summary>
        public Task ShowDialogAsync(string dialogName, object showingParameter, bool shouldShowOverlay, DialogCancellationToken cancellationToken)
        {
            var dialogType = _viewViewModelTypeResolver.GetViewType(dialogName);
            var viewModelType = _viewViewModelTypeResolver.GetViewModelType(dialogType);

            var dialogView = _resolver(dialogType) as IDialogView;
            var dialogViewModel = _resolver(viewModelType) as IDialogViewModel;

            if (dialogView is null || dialogViewModel is null)
            {
                throw new ArgumentException("It is not a dialog.", nameof(dialogName));
            }

            var dialogUiElement = (UIElement)dialogView;
            // IsModal defaults to true, so a view that never sets it is shown with the blocking
            // ShowDialog.
            var isModal = (bool)dialogUiElement.GetValue(DialogView.IsModalProperty);

            dialogView.DataContext = dialogViewModel;

            var window = _dialogWindowFactory.CreateWindow(dialogView);

            var showDialogCompletionSource = new TaskCompletionSource<object>();

            // Only the first dialog over an owner takes responsibility for the overlay: when the
            // owner's overlay is already shown, this dialog records false and will neither show
            // nor later hide it itself.
            shouldShowOverlay = shouldShowOverlay && !CheckIfOwnerOverlayIsShown(window);
            var dialogInfo = new DialogInfo { ShouldShowOverlay = shouldShowOverlay, Window = window };
            // Registered before OnShowing so that even a dialog closed during OnShowing goes
            // through the Closed handler's removal from this list.
            _activeDialogs.Add(dialogInfo);

            RoutedEventHandler windowLoadedHandler = null;
            windowLoadedHandler = (sender, e) =>
            {
                dialogViewModel.OnLoaded();
                DialogViewOnLoaded(dialogView);
            };
            window.Loaded += windowLoadedHandler;

            var forceClose = false;
            var isClosed = false;
            IDisposable cancelRegistrationToken = null;
            // Closing decision: a view model that cannot be dismissed blocks every non-forced
            // close without OnClosing being asked; otherwise OnClosing always runs, but its cancel
            // request counts only when the close was not forced by closeDialog or the token.
            CancelEventHandler windowClosingHandler = SubscribeToClosing(window, e =>
            {
                if (!dialogViewModel.CanBeDismissed && !forceClose)
                {
                    e.Cancel = true;
                    return;
                }

                // A fresh canceller per Closing event, so a cancel request from an earlier close
                // attempt never carries over.
                var canceller = new DialogClosingCanceler();
                dialogViewModel.OnClosing(canceller);

                if (!forceClose)
                {
                    e.Cancel = canceller.ShouldCancelDialogClosing;
                }
            });

            // Work-around for closing window on ESC
            // Even if window.IsEscapeKeyPressed is set to false on Keyboard.FocusedElementChanging
            // the ESC press gets into the window and is still handled as is during ChildKeyDown, resulting
            // in the window being closed
            KeyEventHandler escapeButtonPressedHandler = null;
            escapeButtonPressedHandler = (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    // Posting the Close lets the current key event finish first; the close is not
                    // forced, so CanBeDismissed and OnClosing can still veto it.
                    window.Dispatcher.BeginInvoke(new Action(() => window.Close()));
                }
            };
            window.PreviewKeyDown += escapeButtonPressedHandler;

            // Runs once, on the window's Closed event, and undoes everything this method attached.
            SubscribeToClosed(window, () =>
            {
                window.Closing -= windowClosingHandler;
                window.Loaded -= windowLoadedHandler;
                window.PreviewKeyDown -= escapeButtonPressedHandler;

                dialogViewModel.OnClosed();
                DialogViewOnClosed(dialogView);

                isClosed = true;
                _activeDialogs.Remove(dialogInfo);
                // Hides the overlay only if no other open dialog over the same owner still claims
                // it. Example: A shows the overlay and B opens over the same owner with
                // ShouldShowOverlay false; closing B leaves A in the list, so the overlay stays,
                // and closing A then hides it.
                if (!_activeDialogs.Any(di => di.ShouldShowOverlay && Equals(di.Window.Owner, window.Owner)))
                {
                    HideOwnerOverlay(window);
                }

                showDialogCompletionSource.TrySetResult(null);
                // The registration may still be null here if the window closed before the token
                // was registered or no token was passed.
                cancelRegistrationToken?.Dispose();
            });

            // Handed to the view model; setting forceClose first makes the Closing handler ignore
            // CanBeDismissed and any cancel request from OnClosing.
            Action closeDialog = () =>
            {
                forceClose = true;
                window.Close();
            };

            var shell = new ShellAdapter(window, allowCloseWindow: true);
            dialogViewModel.OnShowing(showingParameter, closeDialog, shell);

            // True only if the Closed handler already ran during OnShowing; the dialog is then
            // finished, so no overlay, token registration or Show follows.
            if (isClosed)
            {
                return showDialogCompletionSource.Task;
            }

            if (shouldShowOverlay)
            {
                ShowOwnerOverlay(window);
            }

            // Registered only after OnShowing, so a cancellation can reach only a dialog that is
            // about to be shown; the close is posted to the window's dispatcher because the token
            // may fire on another thread.
            cancelRegistrationToken = cancellationToken?.Register(() =>
            {
                forceClose = true;
                window.Dispatcher.BeginInvoke(closeDialog);
            });

            var shouldBringToFront = DialogView.GetShouldBringToFront(dialogUiElement);
            // For a modal dialog ShowDialog blocks until the window closes, so the task below is
            // already complete when it is returned.
            ShowWindow(window, isModal, shouldBringToFront);

            return showDialogCompletionSource.Task;
        }

        /// <summary>
        /// Same flow as the non-generic overload, except that the task carries a DialogResult: the
        /// view model's closeDialog supplies it, and any other way of closing yields a cancelled
        /// result.
        /// </summary>
        public Task<DialogResult<TResult>> ShowDialogAsync<TResult>(string dialogName, object showingParameter, bool shouldShowOverlay, DialogCancellationToken cancellationToken)
        {
            var dialogType = _viewViewModelTypeResolver.GetViewType(dialogName);
            var viewModelType = _viewViewModelTypeResolver.GetViewModelType(dialogType);

            var dialogView = _resolver(dialogType) as IDialogView;
            var dialogViewModel = _resolver(viewModelType) as IDialogViewModel<TResult>;

            if (dialogView is null || dialogViewModel is null)
            {
                throw new ArgumentException("It is not a dialog.", nameof(dialogName));
            }

            var dialogUiElement = (UIElement)dialogView;
            var isModal = (bool)dialogUiElement.GetValue(DialogView.IsModalProperty);

            dialogView.DataContext = dialogViewModel;

            var window = _dialogWindowFactory.CreateWindow(dialogView);

            var showDialogCompletionSource = new TaskCompletionSource<DialogResult<TResult>>();

            shouldShowOverlay = shouldShowOverlay && !CheckIfOwnerOverlayIsShown(window);
            var dialogInfo = new DialogInfo { ShouldShowOverlay = shouldShowOverlay, Window = window };
            _activeDialogs.Add(dialogInfo);

            RoutedEventHandler windowLoadedHandler = null;
            windowLoadedHandler = (sender, e) =>
            {
                dialogViewModel.OnLoaded();
                DialogViewOnLoaded(dialogView);
            };
            window.Loaded += windowLoadedHandler;

            var forceClose = false;
            var isClosed = false;
            IDisposable cancelRegistrationToken = null;
            CancelEventHandler windowClosingHandler = SubscribeToClosing(window, e =>
            {
                if (!dialogViewModel.CanBeDismissed && !forceClose)
                {
                    e.Cancel = true;
                    return;
                }

                var canceller = new DialogClosingCanceler();
                dialogViewModel.OnClosing(canceller);

                if (!forceClose)
                {
                    e.Cancel = canceller.ShouldCancelDialogClosing;
                }
            });

            // Work-around for closing window on ESC
            // Even if window.IsEscapeKeyPressed is set to false on Keyboard.FocusedElementChanging
            // the ESC press gets into the window and is still handled as is during ChildKeyDown, resulting
            // in the window being closed
            KeyEventHandler escapeButtonPressedHandler = null;
            escapeButtonPressedHandler = (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    window.Dispatcher.BeginInvoke(new Action(() => window.Close()));
                }
            };
            window.PreviewKeyDown += escapeButtonPressedHandler;
            
            SubscribeToClosed(window, () =>
            {
                window.Closing -= windowClosingHandler;
                window.Loaded -= windowLoadedHandler;
                window.PreviewKeyDown -= escapeButtonPressedHandler;

                dialogViewModel.OnClosed();
                DialogViewOnClosed(dialogView);

                isClosed = true;
                _activeDialogs.Remove(dialogInfo);
                if (!_activeDialogs.Any(di => di.ShouldShowOverlay && Equals(di.Window.Owner, window.Owner)))
                {
                    HideOwnerOverlay(window);
                }

                // TrySetResult is a no-op when closeDialog already set a result, so this cancelled
                // result applies only to closes by ESC, the window itself or a non-forced Close.
                // Example: the view model calls closeDialog with CreateWithResult(42); the task
                // gets 42, and this later call changes nothing.
                showDialogCompletionSource.TrySetResult(DialogResult<TResult>.CreateCancelled());
                cancelRegistrationToken?.Dispose();
            });

            Action<DialogResult<TResult>> closeDialog = result =>
            {
                forceClose = true;
                // The result is set before Close so it wins over the cancelled result that the
                // Closed handler tries to set.
                showDialogCompletionSource.TrySetResult(result);
                window.Close();
            };

            var shell = new ShellAdapter(window, allowCloseWindow: true);
            dialogViewModel.OnShowing(showingParameter, closeDialog, shell);

            if (isClosed)
            {
                return showDialogCompletionSource.Task;
            }

            if (shouldShowOverlay)
            {
                ShowOwnerOverlay(window);
            }

            cancelRegistrationToken = cancellationToken?.Register(() =>
            {
                forceClose = true;
                // Token cancellation goes through closeDialog with a cancelled result, so the task
                // resolves as cancelled and the close is forced.
                window.Dispatcher.BeginInvoke(new Action(() => closeDialog(DialogResult<TResult>.CreateCancelled())));
            });

            var shouldBringToFront = DialogView.GetShouldBringToFront(dialogUiElement);
            ShowWindow(window, isModal, shouldBringToFront);

            return showDialogCompletionSource.Task;
        }

        /// <summary>
        /// Hides every visible dialog and drops the overlays of those that own one; IsHidden marks
        /// which ones ShowHiddenDialogs should bring back.
        /// </summary>
        public void HideActiveDialogs()
        {
            foreach (var activeDialog in _activeDialogs.Where(ad => !ad.IsHidden))
            {
                if (activeDialog.ShouldShowOverlay)
                {
                    HideOwnerOverlay(activeDialog.Window);
                }

                activeDialog.Window.Visibility = Visibility.Hidden;
                activeDialog.IsHidden = true;
            }
        }

        /// <summary>
        /// Reverses HideActiveDialogs for the dialogs it hid, showing their owners' overlays again
        /// where the dialog had claimed one.
        /// </summary>
        public void ShowHiddenDialogs()
        {
            foreach (var hiddenDialog in _activeDialogs.Where(ad => ad.IsHidden))
            {
                if (hiddenDialog.ShouldShowOverlay)
                {
                    ShowOwnerOverlay(hiddenDialog.Window);
                }

                hiddenDialog.Window.Visibility = Visibility.Visible;
                hiddenDialog.IsHidden = false;
            }
        }

        /// <summary>
        /// Hook for derived services, called after the view model's OnLoaded; empty by default.
        /// </summary>
        protected virtual void DialogViewOnLoaded(IDialogView dialogView)
        {
        }

        /// <summary>
        /// Hook for derived services, called after the view model's OnClosed and before the dialog
        /// leaves _activeDialogs; empty by default.
        /// </summary>
        protected virtual void DialogViewOnClosed(IDialogView dialogView)
        {
        }

        /// <summary>
        /// Returns the wrapping delegate because the Closed handler must detach exactly this
        /// instance.
        /// </summary>
        private static CancelEventHandler SubscribeToClosing(Window window, Action<CancelEventArgs> closingHandler)
        {
            // Need to capture the handler to detach it later
            CancelEventHandler windowClosingHandler = null;
            windowClosingHandler = (sender, e) => closingHandler(e);
            window.Closing += windowClosingHandler;

            return windowClosingHandler;
        }

        /// <summary>
        /// The handler detaches itself before running closedHandler, so closedHandler runs at most
        /// once per window.
        /// </summary>
        private static void SubscribeToClosed(Window window, Action closedHandler)
        {
            // We want to clean the references and prevent memory leak.
            // Need to hold reference to subscribe and unsubscribe in closed handler.
            EventHandler windowClosedHandler = null;
            windowClosedHandler = (sender, e) =>
            {
                window.Closed -= windowClosedHandler;
                closedHandler();
            };

            window.Closed += windowClosedHandler;
        }

        private static void ShowOwnerOverlay(Window popup)
        {
            GetOwnerAsOverlayableView(popup)?.ShowOverlay();
        }

        private static void HideOwnerOverlay(Window popup)
        {
            GetOwnerAsOverlayableView(popup)?.HideOverlay();
        }

        /// <summary>
        /// False when the window has no owner or the owner does not implement IOverlayable.
        /// </summary>
        private static bool CheckIfOwnerOverlayIsShown(Window popup)
        {
            return GetOwnerAsOverlayableView(popup)?.IsShown ?? false;
        }

        /// <summary>
        /// Returns null for a missing or non-overlayable owner, which turns ShowOwnerOverlay and
        /// HideOwnerOverlay into no-ops.
        /// </summary>
        private static IOverlayable GetOwnerAsOverlayableView(Window popup)
        {
            return popup.Owner as IOverlayable;
        }

        private static void ShowWindow(Window window, bool isModal, bool shouldBringToFront)
        {
            if (shouldBringToFront)
            {
                // Activate runs before the window is shown.
                window.Activate();
            }

            if (isModal)
            {
                window.ShowDialog();
            }
            else
            {
                // A non-modal dialog over a minimized owner is not shown yet; its Show is deferred
                // until the owner leaves the minimized state.
                if (window.Owner.WindowState != WindowState.Minimized)
                {
                    window.Show();

                    if (shouldBringToFront)
                    {
                        window.Owner.Activate(); // Focus on the owner to make window active
                    }
                }
                else
                {
                    // The owner is captured so that the same instance is later unsubscribed.
                    var windowOwner = window.Owner;
                    EventHandler windowOwnerStateChanged = null;
                    windowOwnerStateChanged = (s, e) =>
                    {
                        // StateChanged also fires for changes that leave the owner minimized; the
                        // handler waits for the first state other than Minimized, then shows the
                        // window and detaches itself.
                        if (windowOwner.WindowState == WindowState.Minimized)
                        {
                            return;
                        }

                        windowOwner.StateChanged -= windowOwnerStateChanged;
                        window.Show();
                    };

                    // If the dialog closes while still waiting for its owner, this drops the
                    // pending StateChanged handler so the window is never shown.
                    void WindowClosed(object s, EventArgs e)
                    {
                        window.Closed -= WindowClosed; // Unsubscribe to prevent memory leak
                        windowOwner.StateChanged -= windowOwnerStateChanged;
                    }

                    windowOwner.StateChanged += windowOwnerStateChanged;
                    window.Closed += WindowClosed;
                }
            }
        }
    }
}
