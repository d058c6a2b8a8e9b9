/*
 * The same success-or-failure wrapper as the described variant, except that a failure carries no
 * message. Success is built only by the implicit conversion from T, or by the non-generic
 * CreateSuccessful, which just casts.
 */
using System;

namespace CymeNia.Common
{
    public sealed class OperationResult<T>
    {
        private readonly T _result;

        public bool IsSuccessful
        {
            get;
            private set;
        }

        public T Result
        {
            get
            {
                // Failed results hold default(T), so reading Result throws instead of returning
                // that placeholder.
                if (!IsSuccessful)
                {
                    throw new InvalidOperationException();
                }
                return _result;
            }
        }

        private OperationResult(bool isSuccessful, T result)
        {
            IsSuccessful = isSuccessful;
            _result = result;
        }

        public static OperationResult<T> CreateUnsuccessful()
        {
            // default(T) only fills the field; Result never returns it for a failed instance.
            return new OperationResult<T>(false, default(T));
        }

        public static implicit operator OperationResult<T>(T result)
        {
            return CreateSuccessful(result);
        }

        private static OperationResult<T> CreateSuccessful(T result)
        {
            return new OperationResult<T>(true, result);
        }
    }

    public static class OperationResult
    {
        public static OperationResult<T> CreateSuccessful<T>(T result)
        {
            return (OperationResult<T>)result;
        }
    }
}
