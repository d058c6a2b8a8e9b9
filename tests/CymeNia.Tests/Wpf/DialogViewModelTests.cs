/*
 * Checks both dialog view model bases through their interfaces: OnShowing hands the view model a
 * close callback, and the protected overrides close the dialog at once so the callback can be
 * inspected.
 */
using System;
using CymeNia.Wpf.Dialogs;
using Xunit;

namespace CymeNia.Tests.Wpf
{
    public class DialogViewModelTests
    {
        [Fact]
        public void TypedDialogClosesWithItsResult()
        {
            IDialogViewModel<string> viewModel = new AnswerDialogViewModel();
            DialogResult<string> result = null;

            // CloseDialog is called inside OnShowing, so the callback has run and result is set
            // before the asserts read it.
            viewModel.OnShowing("question", dialogResult => result = dialogResult, null);

            Assert.True(viewModel.CanBeDismissed);
            Assert.False(result.IsCancelled);
            Assert.Equal("answer to question", result.Result);
        }

        [Fact]
        public void DialogClosesThroughTheServicesCallbackAndHearsOfTheClose()
        {
            var viewModel = new ClosingDialogViewModel();
            var closed = 0;

            ((IDialogViewModel)viewModel).OnShowing(null, () => closed++, null);
            ((IDialogViewModel)viewModel).OnClosed();

            // Close in the protected OnShowing should invoke the callback exactly once, and the
            // interface's OnClosed should reach the protected override.
            Assert.Equal(1, closed);
            Assert.True(viewModel.HeardClosed);
        }

        private class AnswerDialogViewModel : DialogViewModel<string>
        {
            protected override void OnShowing(object showingParameter)
            {
                CloseDialog("answer to " + showingParameter);
            }
        }

        private class ClosingDialogViewModel : DialogViewModel
        {
            public bool HeardClosed { get; private set; }

            protected override void OnShowing(object showingParameter)
            {
                Close();
            }

            protected override void OnClosed()
            {
                HeardClosed = true;
            }
        }
    }
}
