using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CymeNia.API.Authentication.Interfaces;
using CymeNia.API.Authentication.UserSession;
using CymeNia.API.Interfaces;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.Threading;
using Newtonsoft.Json;

namespace CymeNia.API.Implementations
{
	/// <summary>
	/// API service base.
	/// </summary>
	public abstract class ApiServiceBase<TApiResource>
	{
		/// <summary>
		/// Sent as the media type of every JSON request body built by CreateHttpRequestMessage.
		/// </summary>
		private const string ContentType = "application/json";
		/// <summary>
		/// Used both as a request header name and as a query-string parameter name, so the device
		/// id travels twice.
		/// </summary>
		private const string DeviceIdParameterName = "device-id";
		private const string TokenType = "Bearer";
		private const string GetMethod = "GET";
		private const string PostMethod = "POST";
		private const string PutMethod = "PUT";
		private const string PatchMethod = "PATCH";
		/// <summary>
		/// Counts the first send, so one request makes at most three sends: the original and two
		/// retries after an Unauthorized reply.
		/// </summary>
		private const int MaxRequestsAttemptsCount = 3;
		private const string SubscriptionKeyHeaderName = "Ocp-Apim-Subscription-Key";
		/// <summary>
		/// Header carrying the whole seconds elapsed since 2001-01-01 UTC, added only when the
		/// configuration asks for it.
		/// </summary>
		private const string BlApiSecurityAccessTokenHeaderName = "BL.APISecurityAccessToken";

		private readonly IJsonSerializer _jsonSerializer;
		private readonly IApiSessionService _apiSessionService;
		private readonly IApiServiceConfiguration _configuration;
		private readonly IEnvironmentInfoService _environmentInfoService;
		private readonly IDeviceIdProvider _deviceIdProvider;

		/// <summary>
		/// Serializes token reads and forced refreshes so concurrent calls that all get
		/// Unauthorized refresh one after another instead of racing on the session.
		/// </summary>
		private readonly IAsyncResourceLocker _authenticationLocker;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="CymeNia.API.Implementations.ApiServiceBase"/> class.
		/// </summary>
		/// <param name="jsonSerializer">JSON serializer.</param>
		/// <param name="apiSessionService">Api session service.</param>
		/// <param name="configuration">Api service client configuration.</param>
		/// <param name="environmentInfoService">Environment info service.</param>
		/// <param name="deviceIdProvider">Device id provider</param>
		protected ApiServiceBase(
			IJsonSerializer jsonSerializer,
			IApiSessionService apiSessionService,
			IApiServiceConfiguration configuration,
			IEnvironmentInfoService environmentInfoService,
			IDeviceIdProvider deviceIdProvider)
		{
			_jsonSerializer = jsonSerializer;
			_apiSessionService = apiSessionService;
			_configuration = configuration;
			_environmentInfoService = environmentInfoService;
			_deviceIdProvider = deviceIdProvider;

			_authenticationLocker = new AsyncResourceLocker();
		}

		/// <summary>
		/// Gets API resource path for API resource.
		/// </summary>
		/// <returns>Path of API resource.</returns>
		/// <param name="resource">API resource.</param>
		protected abstract string GetResourcePathFor(TApiResource resource);

		/// <summary>
		/// Gets subscription key for API resource.
		/// </summary>
		/// <returns>Subscription key.</returns>
		/// <param name="resource">API resource.</param>
		protected abstract string GetSubscriptionKeyFor(TApiResource resource);

		/// <summary>
		/// Executes GET-request to specified method of service respective to API resource
		/// with deserialization response.
		/// </summary>
		/// <returns>API call result.</returns>
		/// <param name="apiResource">API resource.</param>
		/// <param name="method">Method.</param>
		/// <param name="shouldAuthenticate">If true - URI is authenticate vendor's user.</param>
		/// <typeparam name="TResponse">Type of API call result.</typeparam>
		protected async Task<TResponse> GetAsync<TResponse>(
			TApiResource apiResource,
			string method,
			bool shouldAuthenticate = false)
		{
			return await SendHttpRequestAsync<TResponse>(
				apiResource,
				GetMethod,
				method,
				shouldAuthenticate);
		}

		/// <summary>
		/// Executes POST-request to specified method of service respective to API resource.
		/// </summary>
		/// <returns>Flag which indicates is "POST"-request executed successfully.</returns>
		/// <param name="apiResource">API resource.</param>
		/// <param name="method">Method.</param>
		/// <param name="payload">Payload.</param>
		/// <param name="shouldAuthenticate">If true - URI is authenticate vendor's user.</param>
		protected async Task<bool> PostAsync(
			TApiResource apiResource,
			string method,
			object payload,
			bool shouldAuthenticate = false)
		{
			return await SendHttpRequestAsync(
				apiResource,
				PostMethod,
				method,
				shouldAuthenticate,
				payload);
		}

		/// <summary>
		/// Executes POST-request to specified method of service respective to API resource
		/// with error description in result..
		/// </summary>
		/// <returns>Flag which indicates is "POST"-request executed successfully.</returns>
		/// <param name="apiResource">API resource.</param>
		/// <param name="method">Method.</param>
		/// <param name="payload">Payload.</param>
		/// <param name="shouldAuthenticate">If true - URI is authenticate vendor's user.</param>
		/// <typeparam name="TErrorResponse">Type of error response.</typeparam>
		protected async Task<SendApiRequestResult<TErrorResponse>> PostWithErrorDescriptionAsync<TErrorResponse>(
			TApiResource apiResource,
			string method,
			object payload,
			bool shouldAuthenticate = false)
		{
			return await SendHttpRequestWithErrorDescriptionAsync<TErrorResponse>(
				apiResource,
				PostMethod,
				method,
				payload,
				shouldAuthenticate);
		}

		/// <summary>
		/// Executes POST-request to specified method of service respective to API resource
		/// with deserialization response.
		/// </summary>
		/// <returns>API call result.</returns>
		/// <param name="apiResource">API resource.</param>
		/// <param name="method">Method.</param>
		/// <param name="payload">Payload.</param>
		/// <param name="shouldAuthenticate">If true - URI is authenticate vendor's user.</param>
		/// <typeparam name="TResponse">Type of API call result.</typeparam>
		protected async Task<TResponse> PostAsync<TResponse>(
			TApiResource apiResource,
			string method,
			object payload,
			bool shouldAuthenticate = false)
		{
			return await SendHttpRequestAsync<TResponse>(
				apiResource,
				PostMethod,
				method,
				shouldAuthenticate,
				payload);
		}

		/// <summary>
		/// Executes PUT-request to specified method of service respective to API resource
		/// with deserialization response.
		/// </summary>
		/// <returns>Flag which indicates is "PUT"-request executed successfully.</returns>
		/// <param name="apiResource">API resource.</param>
		/// <param name="method">Method.</param>
		/// <param name="payload">Payload.</param>
		/// <param name="shouldAuthenticate">If true - URI is authenticate vendor's user.</param>
		protected async Task<bool> PutAsync(
			TApiResource apiResource,
			string method,
			object payload,
			bool shouldAuthenticate = false)
		{
			return await SendHttpRequestAsync(
				apiResource,
				PutMethod,
				method,
				shouldAuthenticate,
				payload);
		}

		/// <summary>
		/// Executes PATCH-request to specified method of service respective to API resource
		/// with deserialization response.
		/// </summary>
		/// <returns>Flag which indicates is "PATCH"-request executed successfully.</returns>
		/// <param name="apiResource">API resource.</param>
		/// <param name="method">Method.</param>
		/// <param name="payload">Payload.</param>
		/// <param name="shouldAuthenticate">If true - URI is authenticate vendor's user.</param>
		protected async Task<bool> PatchAsync(
			TApiResource apiResource,
			string method,
			object payload,
			bool shouldAuthenticate = false)
		{
			return await SendHttpRequestAsync(
				apiResource,
				PatchMethod,
				method,
				shouldAuthenticate,
				payload);
		}

		/// <summary>
		/// Reduces the outcome to a flag: false on a null response, a non-success status, or a
		/// catchable exception, which is logged.
		/// </summary>
		private async Task<bool> SendHttpRequestAsync(
			TApiResource apiResource,
			string httpRequestMethod,
			string method,
			bool shouldAuthenticate,
			object payload)
		{
			try
			{
				HttpResponseMessage apiResponse = await SendRequestAsync(
					apiResource,
					httpRequestMethod,
					method,
					shouldAuthenticate,
					payload);

				// A null response means the user credentials could not be obtained for an
				// authenticated call.
				return apiResponse != null && apiResponse.IsSuccessStatusCode;
			}
			catch (Exception exception) when (exception.IsCatchableExceptionType())
			{
				LoggerContext.Current.LogError(
					"Failed to send " + httpRequestMethod + "/" + apiResource + "/" + method + " request.", exception);

				return false;
			}
		}

		/// <summary>
		/// Deserializes the body only on success; any failure, including a null response, yields
		/// default(TResult), so a null or zero result cannot be told apart from a failed call.
		/// </summary>
		private async Task<TResult> SendHttpRequestAsync<TResult>(
			TApiResource apiResource,
			string httpRequestMethod,
			string method,
			bool shouldAuthenticate,
			object payload = null)
		{
			string responseContent = string.Empty;
			string requestUrl = string.Empty;

			try
			{
				HttpResponseMessage apiResponse = await SendRequestAsync(
					apiResource,
					httpRequestMethod,
					method,
					shouldAuthenticate,
					payload);

				if (apiResponse == null || !apiResponse.IsSuccessStatusCode)
				{
					return default(TResult);
				}

				// Captured before reading the body so the deserialization log can show which URL
				// produced the bad content.
				requestUrl = apiResponse.RequestMessage.RequestUri.ToString();
				responseContent = await apiResponse.Content.ReadAsStringAsync();

				var result = _jsonSerializer.Deserialize<TResult>(responseContent);

				return result;
			}
			catch (JsonSerializationException exception)
			{
				LoggerContext.Current.LogError(
					string.Format(
						"Failed to deserialize API response to type {0}. Request URL: {1}. Response content: {2}.",
						typeof(TResult),
						requestUrl,
						responseContent),
					exception);

				return default(TResult);
			}
			catch (Exception exception) when (exception.IsCatchableExceptionType())
			{
				LoggerContext.Current.LogError(
					string.Format("Failed to send {0}/{1}/{2} request.", httpRequestMethod, apiResource, method),
					exception);

				return default(TResult);
			}
		}

		/// <summary>
		/// Distinguishes three failures: a reply with a deserialized error body, a missing response
		/// or unreadable error body, and an exception, which alone is flagged as a network error.
		/// </summary>
		private async Task<SendApiRequestResult<TErrorResponse>> SendHttpRequestWithErrorDescriptionAsync<TErrorResponse>(
			TApiResource apiResource,
			string httpRequestMethod,
			string method,
			object payload,
			bool shouldAuthenticate)
		{
			string responseContent = string.Empty;
			string requestUrl = string.Empty;

			try
			{
				HttpResponseMessage apiResponse = await SendRequestAsync(
					                                  apiResource,
					                                  httpRequestMethod,
					                                  method,
					                                  shouldAuthenticate,
					                                  payload);
				if (apiResponse != null && apiResponse.IsSuccessStatusCode)
				{
					return SendApiRequestResult<TErrorResponse>.CreateSuccessful();
				}

				// Null here means credentials were unavailable, so no request was sent and there
				// is no body to parse.
				if (apiResponse == null)
				{
					return SendApiRequestResult<TErrorResponse>.CreateUnsuccessful();
				}

				requestUrl = apiResponse.RequestMessage.RequestUri.ToString();
				responseContent = await apiResponse.Content.ReadAsStringAsync();

				TErrorResponse errorResult = _jsonSerializer.Deserialize<TErrorResponse>(responseContent);

				return SendApiRequestResult<TErrorResponse>.CreateUnsuccessful(result: errorResult);
			}
			catch (JsonSerializationException exception)
			{
				LoggerContext.Current.LogError(
					string.Format(
						"Failed to deserialize error API response to type {0}. Request URL: {1}. Response content: {2}.",
						typeof(TErrorResponse),
						requestUrl,
						responseContent),
					exception);

				return SendApiRequestResult<TErrorResponse>.CreateUnsuccessful();
			}
			catch (Exception exception) when (exception.IsCatchableExceptionType())
			{
				LoggerContext.Current.LogError(
					string.Format("Failed to send {0}/{1}/{2} request.", httpRequestMethod, apiResource, method),
					exception);

				return SendApiRequestResult<TErrorResponse>.CreateUnsuccessful(true);
			}
		}

		/// <summary>
		/// Sends once and recurses on Unauthorized; each retry forces a token refresh before
		/// reading credentials again. attemptCount starts at 1.
		/// </summary>
		private async Task<HttpResponseMessage> SendRequestAsync(
			TApiResource apiResource,
			string httpRequestMethod,
			string method,
			bool shouldAuthenticate,
			object payload = null,
			int attemptCount = 1,
			bool shouldForceRefreshToken = false)
		{
			string accessToken = null;

			if (shouldAuthenticate)
			{
				// The refresh and the credential read happen under one lock so a retry never reads
				// a token another caller is midway through replacing.
				using (await _authenticationLocker.GetAccessAsync())
				{
					if (shouldForceRefreshToken)
					{
						await _apiSessionService.RefreshAccessTokenAsync();
					}

					GetUserCredentialsResult userCredentials = await _apiSessionService.GetUserCredentialsAsync();

					if (!userCredentials.IsSuccessful)
					{
						// Returning null instead of sending an unauthenticated request; callers
						// treat null as a failure.
						return null;
					}

					accessToken = userCredentials.AccessToken;
				}
			}

			HttpResponseMessage response;

			// A new client and handler are built per attempt so headers reflect the token just
			// obtained; the response stays usable after the client is disposed because its content
			// is buffered by SendAsync by default.
			using (HttpClient httpClient = CreateApiServiceClient(apiResource, accessToken))
			{
				HttpRequestMessage httpRequestMessage = CreateHttpRequestMessage(
					                                        httpRequestMethod,
					                                        method,
					                                        payload);

				response = await httpClient.SendAsync(httpRequestMessage);
			}

			if (response.IsSuccessStatusCode)
			{
				return response;
			}

			// Only Unauthorized is retried; every other failure status is logged and returned as
			// is.
			if (response.StatusCode != HttpStatusCode.Unauthorized)
			{
				LoggerContext.Current.LogWarning(
					$"Failed execute method {method} with status code {response.StatusCode}");

				return response;
			}

			// No retry when the attempt limit is reached, or when authentication was requested but
			// produced an empty token, since refreshing would not change the outcome.
			if (attemptCount >= MaxRequestsAttemptsCount ||
				(shouldAuthenticate && string.IsNullOrEmpty(accessToken)))
			{
				return response;
			}

			return await SendRequestAsync(
				apiResource,
				httpRequestMethod,
				method,
				shouldAuthenticate,
				payload,
				attemptCount + 1,
				true);
		}

		/// <summary>
		/// The base address is the configured service URI combined with the resource path;
		/// relative-URI rules apply, so a resource path starting with "/" replaces any path already
		/// in the service URI.
		/// </summary>
		private HttpClient CreateApiServiceClient(
			TApiResource apiResource,
			string accessToken = null)
		{
			string resourcePath = GetResourcePathFor(apiResource);

			var productServiceUri = new Uri(_configuration.ApiServiceUri, resourcePath);

			string deviceId = _deviceIdProvider.DeviceId;
			var client = new HttpClient(new CymeNiaHttpClientHandler(deviceId))
			{
				BaseAddress = productServiceUri
			};

			if (!string.IsNullOrEmpty(accessToken))
			{
				client.DefaultRequestHeaders.Authorization =
					new AuthenticationHeaderValue(TokenType, accessToken);
			}

			if (!string.IsNullOrEmpty(deviceId))
			{
				client.DefaultRequestHeaders.Add(DeviceIdParameterName, deviceId);
			}

			if (_configuration.ShouldSendApiSecurityAccessToken)
			{
				int securityAccessToken = GetBlApiSecurityAccessToken();

				client.DefaultRequestHeaders.Add(
					BlApiSecurityAccessTokenHeaderName,
					securityAccessToken.ToString());
			}

			string subscriptionKey = GetSubscriptionKeyFor(apiResource);

			// Added unconditionally, even when the subscription key is null or empty.
			client.DefaultRequestHeaders.Add(SubscriptionKeyHeaderName, subscriptionKey);

			return client;
		}

		/// <summary>
		/// Appends the device id to the query string of every request it sends, in addition to the
		/// header set on the client.
		/// </summary>
		private sealed class CymeNiaHttpClientHandler : HttpClientHandler
		{
			private readonly string _deviceId;

			public CymeNiaHttpClientHandler(string deviceId)
			{
				_deviceId = deviceId;
			}

			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
			{
				// Without a device id the request URI is left untouched.
				if (string.IsNullOrEmpty(_deviceId))
				{
					return base.SendAsync(request, cancellationToken);
				}
				
				var uriBuilder =  new UriBuilder(request.RequestUri);
				// UriBuilder.Query returns the query with its leading "?", so the existing query
				// is kept and the parameter is appended with "&"; with no query it becomes the
				// only parameter. Example: "?a=1" becomes "a=1&device-id=X".
				uriBuilder.Query = !string.IsNullOrEmpty(uriBuilder.Query) && uriBuilder.Query.Contains("?")
					? uriBuilder.Query.TrimStart('?') + "&" + DeviceIdParameterName + "=" + _deviceId
					: "?" + DeviceIdParameterName + "=" + _deviceId;

				// On .NET Framework the Query setter prepends "?" itself, so the leading "?" is
				// stripped first to avoid "??".
				uriBuilder.Query = uriBuilder.Query.TrimStart('?');
				
				request.RequestUri = uriBuilder.Uri;
				return base.SendAsync(request, cancellationToken);
			}
		}

		private HttpRequestMessage CreateHttpRequestMessage(
			string httpRequestMethod,
			string method,
			object payload)
		{
			// method is a path relative to the client's BaseAddress.
			var result = new HttpRequestMessage(new HttpMethod(httpRequestMethod), method);

			// Requests without a payload, such as GET, are sent with no body.
			if (payload == null)
			{
				return result;
			}

			string content = _jsonSerializer.Serialize(payload);

			result.Content = new StringContent(content, Encoding.UTF8, ContentType);

			return result;
		}

		private int GetBlApiSecurityAccessToken()
		{
			var referenceDate = new DateTime(2001, 1, 1);
			// Seconds since 2001-01-01 taken from the injected clock; the reference date has
			// unspecified kind, so the subtraction ignores kinds. The cast to int holds until
			// about 2069, when the seconds exceed int.MaxValue.
			int apiSecurityAccessToken = (int)(_environmentInfoService.CurrentUtcDateTime - referenceDate).TotalSeconds;

			return apiSecurityAccessToken;
		}
	}
}
