/*
 * Reports a deferred operation as finished by calling the constructor's callback on each Complete
 * call.
 */
using System;

namespace CymeNia.Common.Threading
{
    internal class DelegateOperationDeferral : IOperationDeferral
    {
        private readonly Action _onOperationCompleted;

        public DelegateOperationDeferral(Action onOperationCompleted)
        {
            _onOperationCompleted = onOperationCompleted;
        }

        public void Complete()
        {
            _onOperationCompleted();
        }
    }
}
