/*
 * Carries a dialog's outcome, either cancelled with a default Result or completed with a supplied
 * value; the private constructor leaves the two factory methods as the only way to build one.
 */
namespace CymeNia.Wpf.Dialogs
{
    public sealed class DialogResult<TResult>
    {
        public bool IsCancelled { get; }

        public TResult Result { get; }

        private DialogResult(bool isCancelled, TResult result = default)
        {
            IsCancelled = isCancelled;
            Result = result;
        }

        public static DialogResult<TResult> CreateCancelled()
        {
            return new DialogResult<TResult>(isCancelled: true);
        }

        public static DialogResult<TResult> CreateWithResult(TResult result)
        {
            return new DialogResult<TResult>(isCancelled: false, result: result);
        }
    }
}
