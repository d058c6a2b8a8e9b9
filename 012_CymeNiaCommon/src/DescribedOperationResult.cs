/*
 * Carries either a successful value or an error message, so a caller checks IsSuccessful before
 * reading Result. Success instances come only from the implicit conversion from T, which the
 * non-generic helper reuses. Failures come from CreateUnsuccessful.
 */
using System;

namespace CymeNia.Common
{
    public sealed class DescribedOperationResult<T>
    {
        private readonly T _result;

        public bool IsSuccessful { get; }

        public T Result
        {
            get
            {
                // Reading Result on a failed instance throws InvalidOperationException, so check
                // IsSuccessful first.
                if (!IsSuccessful)
                {
                    throw new InvalidOperationException();
                }
                return _result;
            }
        }

        public string ErrorMessage { get; }

        private DescribedOperationResult(bool isSuccessful, T result, string errorMessage = null)
        {
            IsSuccessful = isSuccessful;
            _result = result;
            ErrorMessage = errorMessage;
        }

        public static DescribedOperationResult<T> CreateUnsuccessful(string errorMessage)
        {
            return new DescribedOperationResult<T>(false, default(T), errorMessage);
        }

        public static implicit operator DescribedOperationResult<T>(T result)
        {
            return CreateSuccessful(result);
        }

        private static DescribedOperationResult<T> CreateSuccessful(T result)
        {
            return new DescribedOperationResult<T>(true, result);
        }
    }

    public static class DescribedOperationResult
    {
        public static DescribedOperationResult<T> CreateSuccessful<T>(T result)
        {
            // The cast invokes the implicit operator, so type inference picks T from the argument.
            return (DescribedOperationResult<T>)result;
        }
    }
}
