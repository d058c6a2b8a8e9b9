/*
 * Immutable outcome of a request sent with error description: success, or failure with either a
 * network flag or a deserialized error body.
 */
namespace CymeNia.API.Implementations
{
	public class SendApiRequestResult<TErrorResult>
	{
		public bool IsSuccessful { get; }
		public bool IsNetworkError { get; }
		public TErrorResult Error { get; }

		private SendApiRequestResult(bool isSuccessful, bool isNetworkError, TErrorResult error = default(TErrorResult))
		{
			IsSuccessful = isSuccessful;
			IsNetworkError = isNetworkError;
			Error = error;
		}

		internal static SendApiRequestResult<TErrorResult> CreateSuccessful()
		{
			return new SendApiRequestResult<TErrorResult>(true, false);
		}

		/// <summary>
		/// IsNetworkError is true only when the caller passes true, which ApiServiceBase does after
		/// a caught sending exception.
		/// </summary>
		internal static SendApiRequestResult<TErrorResult> CreateUnsuccessful(
			bool isNetworkError = false,
			TErrorResult result = default(TErrorResult))
		{
			return new SendApiRequestResult<TErrorResult>(false, isNetworkError, result);
		}
	}
}
