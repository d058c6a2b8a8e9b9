/*
 * Client for an OAuth token service and a REST/OData API with two resources, Devices and
 * Applications. It gets tokens by password or refresh grant, keeps the access token, refresh token
 * and device id in fields, and attaches them to every API call. Each public API method builds a
 * relative path and passes it to GetAsync, PostAsync, PutAsync or PatchAsync, which build a new
 * HttpClient per call through CreateApiServiceClient. On a 401 these helpers refresh the tokens
 * once with the stored refresh token and repeat the call with retry turned off. Until a token
 * request succeeds, API calls are sent with no access token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Auth;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Devices;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.Serializers;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService
{
    [UsedImplicitly]
    public class CymeNiaApiService : ICymeNiaApiService
    {
        /// <summary>
        /// Media type for the JSON bodies that the POST, PUT and PATCH helpers send.
        /// </summary>
        private const string ContentType = "application/json";
        /// <summary>
        /// Used twice: as a request header name in CreateApiServiceClient and as a query parameter
        /// name in CymeNiaHttpClientHandler, so the device id goes out both ways.
        /// </summary>
        private const string DeviceIdParameterName = "device-id";
        /// <summary>
        /// Relative to AuthServiceUri, so the token URL is that base address resolved against this
        /// path.
        /// </summary>
        private const string AuthTokenEndpoint = "connect/token";
        /// <summary>
        /// Under OpenID Connect, offline_access asks the token service to also issue a refresh
        /// token. The 401 retry in the request helpers depends on having one.
        /// </summary>
        private const string RequiredScope = "api_identity offline_access";
        private const string TokenType = "Bearer";
        private const string PatchMethod = "PATCH";
        /// <summary>
        /// Header that carries the subscription key. GetSubscriptionKeyFor picks a separate value
        /// for each resource.
        /// </summary>
        private const string SubscriptionKeyHeaderName = "Ocp-Apim-Subscription-Key";

        /// <summary>
        /// The trailing slash matters. HttpClient resolves each relative method path against this
        /// base, so "Devices/RegisterNewDevice" becomes ".../Devices/v2/Devices/RegisterNewDevice".
        /// Without the slash, "v2" would be replaced.
        /// </summary>
        private const string DevicesResourcePath = "Devices/v2/";
        private const string GetNewDeviceIdMethod = "Devices/RegisterNewDevice";
        /// <summary>
        /// OData-style filter. The device id is inserted verbatim after "eq", with no quotes added
        /// here.
        /// </summary>
        private const string GetDeviceApplicationXrefsForDeviceMethodPattern = "DeviceXrefs?$filter=DeviceId eq {0}";
        private const string CreateDeviceApplicationXrefMethod = "DeviceXrefs";
        /// <summary>
        /// Composite key in the order (ApplicationId, DeviceId), filled from the contract in
        /// UpdateApplicationDeviceXrefAsync.
        /// </summary>
        private const string UpdateDeviceApplicationXrefMethod = "DeviceXrefs({0},{1})";

        private const string ApplicationsResourcePath = "Applications/v2/";
        private const string GetApplicationsMethod = "Applications";
        /// <summary>
        /// Expands each version's dependencies and pages with $skip and $top. For example, skip 20
        /// and take 10 give "Versions?$expand=VersionDependencies&amp;$skip=20&amp;$top=10".
        /// Callers append "&amp;$filter=..." to this.
        /// </summary>
        private const string GetApplicationVersionsWithDependenciesMethod = "Versions?$expand=VersionDependencies&$skip={0}&$top={1}";
        private const string ApplicationVersionsMethod = "Versions";
        private const string UpdateApplicationVersionMethod = "Versions({0})";
        private const string ApplicationVersionDependenciesMethod = "VersionDependencies";
        /// <summary>
        /// Composite key in the order (applicationVersionId, dependsOnApplicationId).
        /// </summary>
        private const string UpdateApplicationVersionDependencyMethod = "VersionDependencies({0},{1})";
        private const string UpdateApplicationMethod = "Applications({0})";

        private readonly ICymeNiaApiServiceConfiguration _configuration;
        private readonly IJsonSerializer _jsonSerializer;

        /// <summary>
        /// Mutable session state. CreateApiServiceClient reads all three fields each time it builds
        /// a client, so a change applies to the next request, including the retry after a refresh.
        /// </summary>
        private string _deviceId;
        private string _accessToken;
        private string _refreshToken;

        /// <summary>
        /// Raised when a token refresh gets a non-success status, and when a 401 can't be recovered
        /// by refreshing and retrying once.
        /// </summary>
        public event EventHandler SessionExpired;

        public CymeNiaApiService(ICymeNiaApiServiceConfiguration configuration, IJsonSerializer jsonSerializer)
        {
            _configuration = configuration;
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Replaces the device id used for later requests. GetNewDeviceIdAsync also sets it.
        /// </summary>
        public void SetDeviceId(string deviceId)
        {
            _deviceId = deviceId;
        }

        /// <summary>
        /// Resource-owner password grant, sent form-encoded to the token endpoint. On success both
        /// stored tokens are replaced, and the result carries the claims read from the access
        /// token.
        /// </summary>
        public async Task<AuthenticationResponse> AuthenticateAsync(string username, string password)
        {
            try
            {
                using (var httpClient = CreateAuthServiceClient())
                {
                    var httpResponseMessage = await httpClient.PostAsync(AuthTokenEndpoint, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        {"grant_type", "password"},
                        {"username", username},
                        {"password", password},
                        {"client_id", _configuration.ClientId},
                        {"client_secret", _configuration.ClientSecret},
                        {"scope", RequiredScope}
                    }));

                    // Any non-success status means the credentials were refused, so it returns
                    // isNetworkError false, unlike transport failures.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false);
                    }

                    var serializedContent = await httpResponseMessage.Content.ReadAsStringAsync();

                    var authenticationResultDataContract = _jsonSerializer.Deserialize<CreateAccessTokenResponseDataContract>(serializedContent);

                    // Covers a body that deserializes to null as well as one without an access
                    // token. Neither counts as a network error.
                    if (string.IsNullOrEmpty(authenticationResultDataContract?.AccessToken))
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false);
                    }

                    // The tokens are stored before the claims are parsed. If ReadJwtToken throws
                    // on a malformed token, the new tokens are kept anyway and the catch block
                    // reports isNetworkError true.
                    _accessToken = authenticationResultDataContract.AccessToken;
                    _refreshToken = authenticationResultDataContract.RefreshToken;

                    var claims = ParseClaims(authenticationResultDataContract.AccessToken);

                    return AuthenticationResponse.CreateSuccessful(authenticationResultDataContract.AccessToken, authenticationResultDataContract.RefreshToken, claims);
                }
            }
            catch (Exception exception)
            {
                // Exceptions that IsCatchableExceptionType rejects are rethrown unchanged. All
                // others become an unsuccessful response marked isNetworkError, since the server was
                // never answered.
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send authentication request.", exception);
                return AuthenticationResponse.CreateUnsuccessful(isNetworkError: true);
            }
        }

        /// <summary>
        /// Public, and also called by the request helpers with the stored refresh token. Unlike
        /// AuthenticateAsync, a rejected request here raises SessionExpired, because the session
        /// can't be renewed.
        /// </summary>
        public async Task<AuthenticationResponse> RefreshAccessTokenAsync(string refreshToken)
        {
            try
            {
                using (var httpClient = CreateAuthServiceClient())
                {
                    var httpResponseMessage = await httpClient.PostAsync(AuthTokenEndpoint, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        {"grant_type", "refresh_token"},
                        {"refresh_token", refreshToken},
                        {"client_id", _configuration.ClientId},
                        {"client_secret", _configuration.ClientSecret},
                        {"scope", RequiredScope}
                    }));

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        SessionExpired.RaiseEvent(this);

                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false);
                    }

                    var serializedContent = await httpResponseMessage.Content.ReadAsStringAsync();

                    var authenticationResultDataContract = _jsonSerializer.Deserialize<CreateAccessTokenResponseDataContract>(serializedContent);

                    if (string.IsNullOrEmpty(authenticationResultDataContract?.AccessToken))
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false);
                    }

                    // Both fields take whatever the response holds. If the response omits a
                    // refresh token, _refreshToken becomes null, and the next 401 retry sends a
                    // null refresh token.
                    _accessToken = authenticationResultDataContract.AccessToken;
                    _refreshToken = authenticationResultDataContract.RefreshToken;

                    var claims = ParseClaims(authenticationResultDataContract.AccessToken);

                    return AuthenticationResponse.CreateSuccessful(authenticationResultDataContract.AccessToken, authenticationResultDataContract.RefreshToken, claims);
                }
            }
            catch (Exception exception)
            {
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send refresh access token request.", exception);
                return AuthenticationResponse.CreateUnsuccessful(isNetworkError: true);
            }
        }

        /// <summary>
        /// Uses the Devices resource. The request goes out with whatever device id is currently
        /// set, or none.
        /// </summary>
        public async Task<GetNewDeviceIdResponseDataContract> GetNewDeviceIdAsync(string userAgent, string deviceName)
        {
            var getNewDeviceIdRequestDataContract = new GetNewDeviceIdRequestDataContract(userAgent, deviceName);

            var getNewDeviceIdResponseDataContract = await PostAsync<GetNewDeviceIdResponseDataContract>(ApiResource.Devices, GetNewDeviceIdMethod, getNewDeviceIdRequestDataContract);

            // On any failure the helper returns null, so the previous device id stays in place.
            if (getNewDeviceIdResponseDataContract != null)
            {
                _deviceId = getNewDeviceIdResponseDataContract.Value;
            }

            return getNewDeviceIdResponseDataContract;
        }

        public async Task<IReadOnlyCollection<ApplicationDataContract>> GetApplicationsAsync(bool shouldIncludeInactive)
        {
            var method = GetApplicationsMethod;

            // Excluding inactive ones gives "Applications?$filter=IsActive". Including them sends
            // the bare path.
            if (!shouldIncludeInactive)
            {
                method += "?$filter=IsActive";
            }

            var getCollectionDataContracts = await GetAsync<GetCollectionDataContract<ApplicationDataContract>>(ApiResource.Applications, method);
            // Null means the request failed or was rejected. The caller can't tell which without
            // reading the log.
            return getCollectionDataContracts?.Value;
        }

        public async Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsAsync(bool shouldIncludeInactive, IReadOnlyCollection<int> applicationIds, int skip, int take)
        {
            var method = string.Format(GetApplicationVersionsWithDependenciesMethod, skip, take);
            // Appends the filter from GetApplicationVersionsMethodFilter, which begins with "&"
            // when present, after the paging parameters.
            method += GetApplicationVersionsMethodFilter(shouldIncludeInactive, applicationIds);

            var getCollectionDataContracts = await GetAsync<GetCollectionDataContract<ApplicationVersionDataContract>>(ApiResource.Applications, method);
            return getCollectionDataContracts?.Value;
        }

        public async Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsByApplicationIdAsync(int applicationId, int skip, int take)
        {
            // Filters only on ApplicationId and does not exclude inactive applications. For
            // example, id 5 yields "...&$top=10&$filter=ApplicationId eq 5".
            var method = string.Format(GetApplicationVersionsWithDependenciesMethod, skip, take) + $"&$filter=ApplicationId eq {applicationId}";
            var getCollectionDataContracts = await GetAsync<GetCollectionDataContract<ApplicationVersionDataContract>>(ApiResource.Applications, method);

            return getCollectionDataContracts?.Value;
        }

        public async Task<IReadOnlyCollection<ApplicationDeviceXrefDataContract>> GetActiveApplicationDeviceXrefsForDeviceAsync(string deviceId)
        {
            var method = string.Format(GetDeviceApplicationXrefsForDeviceMethodPattern, deviceId);
            // Device–application cross-references are reached through the Applications resource
            // path and subscription key, not Devices.
            var getCollectionDataContracts = await GetAsync<GetCollectionDataContract<ApplicationDeviceXrefDataContract>>(ApiResource.Applications, method);

            return getCollectionDataContracts?.Value;
        }

        public async Task<bool> CreateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract deviceApplicationXrefDataContract)
        {
            return await PostAsync(ApiResource.Applications, CreateDeviceApplicationXrefMethod, deviceApplicationXrefDataContract);
        }

        public async Task<bool> UpdateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract applicationDeviceXrefDataContract)
        {
            // The key in the URL comes from the contract's own ApplicationId and DeviceId, so the
            // body and the address always name the same record.
            var method = string.Format(UpdateDeviceApplicationXrefMethod, applicationDeviceXrefDataContract.ApplicationId, applicationDeviceXrefDataContract.DeviceId);

            return await PutAsync(ApiResource.Applications, method, applicationDeviceXrefDataContract);
        }

        /// <summary>
        /// Returns only whether the POST got a success status. Any response body is not read.
        /// </summary>
        public async Task<bool> CreateApplicationVersionAsync(ApplicationVersionDataContract applicationVersionDataContract)
        {
            return await PostAsync(ApiResource.Applications, ApplicationVersionsMethod, applicationVersionDataContract);
        }

        public async Task<bool> UpdateApplicationVersionAsync(int applicationVersionId, ApplicationVersionDataContract applicationVersionDataContract)
        {
            var method = string.Format(UpdateApplicationVersionMethod, applicationVersionId);

            return await PutAsync(ApiResource.Applications, method, applicationVersionDataContract);
        }

        public async Task<bool> CreateApplicationVersionDependencyAsync(ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract)
        {
            return await PostAsync(ApiResource.Applications, ApplicationVersionDependenciesMethod, applicationVersionDependencyDataContract);
        }

        /// <summary>
        /// The URL key is taken from the two parameters, not from the contract, so they should
        /// match the payload's identifiers.
        /// </summary>
        public async Task<bool> UpdateApplicationVersionDependencyAsync(int applicationVersionId, int dependsOnApplicationId,
            ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract)
        {
            var method = string.Format(UpdateApplicationVersionDependencyMethod, applicationVersionId, dependsOnApplicationId);

            return await PutAsync(ApiResource.Applications, method, applicationVersionDependencyDataContract);
        }

        /// <summary>
        /// Uses PATCH, so only the fields in the update contract are sent. The result is just the
        /// success flag.
        /// </summary>
        public async Task<bool> UpdateApplicationAsync(int applicationId, UpdateApplicationDataContract updateApplicationDataContract)
        {
            var method = string.Format(UpdateApplicationMethod, applicationId);
            return await PatchAsync(ApiResource.Applications, method, updateApplicationDataContract);
        }

        /// <summary>
        /// Deserializes a success body into T. Returns null on a non-401 failure, on an
        /// unrecoverable 401, on a catchable exception, or when the body deserializes to null. The
        /// flag allows exactly one refresh-and-retry: the recursive call passes false, so a second
        /// 401 ends the chain.
        /// </summary>
        private async Task<T> GetAsync<T>(ApiResource apiResource, string method, bool shouldRefreshTokenOnSessionsExpired = true)
            where T : class
        {
            try
            {
                using (var httpClient = CreateApiServiceClient(apiResource))
                {
                    // A new client is built on every call, including the retry, so it picks up the
                    // access token just stored by the refresh.
                    var httpResponseMessage = await httpClient.GetAsync(method);

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // This is the retry, and it was rejected even with a fresh token. The
                            // session is reported expired instead of refreshing again.
                            if (!shouldRefreshTokenOnSessionsExpired)
                            {
                                SessionExpired.RaiseEvent(this);

                                return null;
                            }

                            // Uses the stored refresh token, not a caller-supplied one.
                            // RefreshAccessTokenAsync overwrites _accessToken on success, which
                            // the retried call then sends.
                            var authenticationResponse = await RefreshAccessTokenAsync(_refreshToken);
                            if (authenticationResponse.IsSuccessful)
                            {
                                return await GetAsync<T>(apiResource, method, shouldRefreshTokenOnSessionsExpired: false);
                            }

                            SessionExpired.RaiseEvent(this);

                            return null;
                        }

                        // Failures other than 401 are only logged, with no retry and no event.
                        LoggerContext.Current.LogWarning($"Failed execute method {method} with status code {httpResponseMessage.StatusCode}");
                        return null;
                    }

                    var serializedContent = await httpResponseMessage.Content.ReadAsStringAsync();

                    return _jsonSerializer.Deserialize<T>(serializedContent);
                }
            }
            catch (Exception exception)
            {
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send get request.", exception);
                return null;
            }
        }

        /// <summary>
        /// Same 401 handling as GetAsync, but it returns only whether the status was successful and
        /// never reads the response body.
        /// </summary>
        private async Task<bool> PostAsync(ApiResource apiResource, string method, object payload, bool shouldRefreshTokenOnSessionsExpired = true)
        {
            try
            {
                using (var httpClient = CreateApiServiceClient(apiResource))
                {
                    // Serialized once per attempt. The retry passes the original payload object,
                    // so it is serialized again.
                    var serializedContent = _jsonSerializer.Serialize(payload);
                    var httpResponseMessage = await httpClient.PostAsync(method, new StringContent(serializedContent, Encoding.UTF8, ContentType));

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (!shouldRefreshTokenOnSessionsExpired)
                            {
                                SessionExpired.RaiseEvent(this);

                                return false;
                            }

                            var authenticationResponse = await RefreshAccessTokenAsync(_refreshToken);
                            if (authenticationResponse.IsSuccessful)
                            {
                                return await PostAsync(apiResource, method, payload, shouldRefreshTokenOnSessionsExpired: false);
                            }

                            SessionExpired.RaiseEvent(this);

                            return false;
                        }

                        LoggerContext.Current.LogWarning($"Failed execute method {method} with status code {httpResponseMessage.StatusCode}");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception exception)
            {
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send post request.", exception);
                return false;
            }
        }

        /// <summary>
        /// Typed variant used where the response body matters, as in GetNewDeviceIdAsync. T has no
        /// class constraint, so every failure path returns default(T): null for reference types,
        /// zero-like values for value types.
        /// </summary>
        private async Task<T> PostAsync<T>(ApiResource apiResource, string method, object payload, bool shouldRefreshTokenOnSessionsExpired = true)
        {
            try
            {
                using (var httpClient = CreateApiServiceClient(apiResource))
                {
                    var serializedContent = _jsonSerializer.Serialize(payload);
                    var httpResponseMessage = await httpClient.PostAsync(method, new StringContent(serializedContent, Encoding.UTF8, ContentType));

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (!shouldRefreshTokenOnSessionsExpired)
                            {
                                SessionExpired.RaiseEvent(this);

                                return default(T);
                            }

                            var authenticationResponse = await RefreshAccessTokenAsync(_refreshToken);
                            if (authenticationResponse.IsSuccessful)
                            {
                                return await PostAsync<T>(apiResource, method, payload, shouldRefreshTokenOnSessionsExpired: false);
                            }

                            SessionExpired.RaiseEvent(this);

                            return default(T);
                        }

                        LoggerContext.Current.LogWarning($"Failed execute method {method} with status code {httpResponseMessage.StatusCode}");
                        return default(T);
                    }

                    var serializedContentResponse = await httpResponseMessage.Content.ReadAsStringAsync();

                    return _jsonSerializer.Deserialize<T>(serializedContentResponse);
                }
            }
            catch (Exception exception)
            {
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send post request.", exception);
                return default(T);
            }
        }

        /// <summary>
        /// PUT counterpart of PostAsync, with the same single-retry rule on 401 and a success flag
        /// as the result.
        /// </summary>
        private async Task<bool> PutAsync(ApiResource apiResource, string method, object payload, bool shouldRefreshTokenOnSessionsExpired = true)
        {
            try
            {
                using (var httpClient = CreateApiServiceClient(apiResource))
                {
                    var serializedContent = _jsonSerializer.Serialize(payload);
                    var httpResponseMessage = await httpClient.PutAsync(method, new StringContent(serializedContent, Encoding.UTF8, ContentType));

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (!shouldRefreshTokenOnSessionsExpired)
                            {
                                SessionExpired.RaiseEvent(this);

                                return false;
                            }

                            var authenticationResponse = await RefreshAccessTokenAsync(_refreshToken);
                            if (authenticationResponse.IsSuccessful)
                            {
                                return await PutAsync(apiResource, method, payload, shouldRefreshTokenOnSessionsExpired: false);
                            }

                            SessionExpired.RaiseEvent(this);

                            return false;
                        }

                        LoggerContext.Current.LogWarning($"Failed execute method {method} with status code {httpResponseMessage.StatusCode}");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception exception)
            {
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send put request.", exception);
                return false;
            }
        }

        /// <summary>
        /// Builds the request by hand with a PATCH method and sends it through SendAsync. The 401
        /// handling matches the other helpers.
        /// </summary>
        private async Task<bool> PatchAsync(ApiResource apiResource, string method, object payload, bool shouldRefreshTokenOnSessionsExpired = true)
        {
            try
            {
                using (var httpClient = CreateApiServiceClient(apiResource))
                {
                    var serializedContent = _jsonSerializer.Serialize(payload);

                    var httpRequestMessage = new HttpRequestMessage(new HttpMethod(PatchMethod), method)
                    {
                        Content = new StringContent(serializedContent, Encoding.UTF8, ContentType)
                    };

                    var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage);

                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (!shouldRefreshTokenOnSessionsExpired)
                            {
                                SessionExpired.RaiseEvent(this);

                                return false;
                            }

                            var authenticationResponse = await RefreshAccessTokenAsync(_refreshToken);
                            if (authenticationResponse.IsSuccessful)
                            {
                                return await PatchAsync(apiResource, method, payload, shouldRefreshTokenOnSessionsExpired: false);
                            }

                            SessionExpired.RaiseEvent(this);

                            return false;
                        }

                        LoggerContext.Current.LogWarning($"Failed execute method {method} with status code {httpResponseMessage.StatusCode}");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception exception)
            {
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to send patch request.", exception);
                return false;
            }
        }

        /// <summary>
        /// The token client has no bearer token, device id or subscription key. It only needs the
        /// auth base address.
        /// </summary>
        private HttpClient CreateAuthServiceClient()
        {
            return new HttpClient
            {
                BaseAddress = _configuration.AuthServiceUri
            };
        }

        /// <summary>
        /// Builds a per-request client for one resource. The base is ApiServiceUri resolved against
        /// the resource path; if ApiServiceUri has no trailing slash, Uri resolution replaces its
        /// last segment. The current access token, device id and subscription key are copied in
        /// here.
        /// </summary>
        private HttpClient CreateApiServiceClient(ApiResource apiResource)
        {
            var resourcePath = GetResourcePathFor(apiResource);
            var baseUri = new Uri(_configuration.ApiServiceUri, resourcePath);

            // The handler gets the device id as it is now. Since a new client is built per call,
            // later SetDeviceId calls still take effect on the next request.
            var httpClient = new HttpClient(new CymeNiaHttpClientHandler(_deviceId))
            {
                BaseAddress = baseUri
            };

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(TokenType, _accessToken);

            // The header is left out when there is no device id. The handler applies the same
            // check for the query parameter.
            if (!string.IsNullOrEmpty(_deviceId))
            {
                httpClient.DefaultRequestHeaders.Add(DeviceIdParameterName, _deviceId);
            }

            var subscriptionKey = GetSubscriptionKeyFor(apiResource);
            httpClient.DefaultRequestHeaders.Add(SubscriptionKeyHeaderName, subscriptionKey);

            return httpClient;
        }

        private static string GetResourcePathFor(ApiResource apiResource)
        {
            // The default branch is reached only for a value cast to ApiResource outside its two
            // members.
            switch (apiResource)
            {
                case ApiResource.Devices:
                    return DevicesResourcePath;
                case ApiResource.Applications:
                    return ApplicationsResourcePath;
                default:
                    throw new ArgumentOutOfRangeException(nameof(apiResource), apiResource, null);
            }
        }

        private string GetSubscriptionKeyFor(ApiResource apiResource)
        {
            switch (apiResource)
            {
                case ApiResource.Devices:
                    return _configuration.DevicesSubscriptionKey;
                case ApiResource.Applications:
                    return _configuration.ApplicationsSubscriptionKey;
                default:
                    throw new ArgumentOutOfRangeException(nameof(apiResource), apiResource, null);
            }
        }

        /// <summary>
        /// Builds the optional "&amp;$filter=..." suffix for the versions query. applicationIds
        /// must not be null, since Count is read first. With ids [3, 7] and inactive excluded, it
        /// returns "&amp;$filter=Application/IsActive And (ApplicationId eq 3 or ApplicationId eq 7
        /// )". With inactive included, it returns just "&amp;$filter=ApplicationId eq 3 or
        /// ApplicationId eq 7 ".
        /// </summary>
        private static string GetApplicationVersionsMethodFilter(bool shouldIncludeInactive, IReadOnlyCollection<int> applicationIds)
        {
            // With no ids there is nothing to OR together. The result is either the active-only
            // filter or an empty suffix, which leaves the query unfiltered.
            if (applicationIds.Count == 0)
            {
                if (!shouldIncludeInactive)
                {
                    return "&$filter=Application/IsActive";
                }

                return string.Empty;
            }

            var stringBuilder = new StringBuilder();

            for (var i = 0; i < applicationIds.Count; i++)
            {
                stringBuilder.Append($"ApplicationId eq {applicationIds.ElementAt(i)} ");

                // "or " goes between terms but not after the last one. Each term already ends in a
                // space, so the clause ends with one trailing space.
                if (i != applicationIds.Count - 1)
                {
                    stringBuilder.Append("or ");
                }
            }

            if (!shouldIncludeInactive)
            {
                // The parentheses keep the OR list grouped, so the IsActive condition applies to
                // every id rather than only the first.
                return $"&$filter={"Application/IsActive"} And ({stringBuilder})";
            }

            return $"&$filter={stringBuilder}";
        }

        /// <summary>
        /// Reads the claims from the JWT payload into a list. If the string isn't a well-formed
        /// JWT, this throws, and the caller's catch block handles it.
        /// </summary>
        private static IReadOnlyCollection<Claim> ParseClaims(string accessToken)
        {
            return new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(accessToken).Claims.ToList();
        }

        /// <summary>
        /// Selects both the resource path and the subscription key when a client is built.
        /// </summary>
        private enum ApiResource
        {
            Devices,
            Applications
        }

        /// <summary>
        /// Message handler that adds the device id as a query parameter to every request sent
        /// through the client it belongs to.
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
                // With no device id the URL is left unchanged, matching the header check in
                // CreateApiServiceClient.
                if (!string.IsNullOrEmpty(_deviceId))
                {
                    var uriBuilder = new UriBuilder(request.RequestUri);
                    // An existing query keeps its parameters, and "&device-id=..." is appended
                    // after its leading "?" is stripped. For example, "?$skip=0&$top=10" becomes
                    // "$skip=0&$top=10&device-id=D". With no query, the result is just
                    // "device-id=D".
                    uriBuilder.Query = !string.IsNullOrEmpty(uriBuilder.Query) && uriBuilder.Query.Contains("?") ?
                        $"{uriBuilder.Query.TrimStart('?')}&{DeviceIdParameterName}=" + _deviceId :
                        $"?{DeviceIdParameterName}=" + _deviceId;

                    // Strips leading question marks before the value is assigned back, so the
                    // separator UriBuilder puts in front of the query appears once.
                    uriBuilder.Query = uriBuilder.Query.TrimStart('?');
                    // The URL is rewritten on the request itself before the base handler sends it,
                    // so the server receives the extended query.
                    request.RequestUri = uriBuilder.Uri;
                }

                return base.SendAsync(request, cancellationToken);
            }
        }

    }
}
