/*
 * Submits feedback by building an issue payload through the factory, serializing it to JSON and
 * posting it to the issues path of the configured REST endpoint. Each call creates and disposes
 * its own HttpClient, which carries the token in the Authorization header. Failures come back as
 * false with a log entry rather than an exception, as long as the exception passes the catch
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.Serializers;
using CymeNia.MantisBT.Configuration;
using CymeNia.MantisBT.DataContracts;
using CymeNia.MantisBT.DataContracts.Factories;

namespace CymeNia.MantisBT
{
  public class MantisBTClient : IMantisBTClient
  {
    private const string ContentType = "application/json";

    /// <summary>
    /// Resolved against BaseAddress: a base path of /api/rest/ gives /api/rest/issues, while
    /// /api/rest without the trailing slash would give /api/issues.
    /// </summary>
    private const string IssuesPath = "issues";
    private const string Post = "POST";

    private readonly IMantisBTConfiguration _configuration;
    private readonly IJsonSerializer _jsonSerializer;
    private readonly IIssueDataContractFactory _issueDataContractFactory;

    public MantisBTClient(IMantisBTConfiguration configuration, IJsonSerializer jsonSerializer,
      IIssueDataContractFactory issueDataContractFactory)
    {
      _configuration = configuration;
      _jsonSerializer = jsonSerializer;
      _issueDataContractFactory = issueDataContractFactory;
    }

    async public Task<bool> SendFeedbackAsync(string summary, string description,
      IReadOnlyCollection<FeedbackAttachment> attachments)
    {
      try
      {
        using (var client = CreateApiServiceClient())
        {
          var issue = _issueDataContractFactory.CreateFrom(
            summary,
            description,
            attachments);

          var message = CreateHttpRequestMessage(Post, IssuesPath, issue);

          var response = await client.SendAsync(message);

          // A non-success status is logged as a warning and reported as false, not thrown.
          if (!response.IsSuccessStatusCode)
          {
            LoggerContext.Current.LogWarning(
              $"Failed to send report. Server responded: {response.StatusCode} {response.ReasonPhrase}");
          }

          return response.IsSuccessStatusCode;
        }
      }
      catch (Exception ex) when (ex.IsCatchableExceptionType())
      {
        // Covers errors from building the payload, serializing it, reading the Uri setting and
        // sending the request; exceptions rejected by the filter still propagate.
        LoggerContext.Current.LogError("Failed to send report.", ex);
        return false;
      }
    }

    private HttpClient CreateApiServiceClient()
    {
      // The token is passed as the header scheme, so it forms the whole Authorization value with
      // no parameter.
      return new HttpClient(new HttpClientHandler())
      {
        BaseAddress = _configuration.ApiServiceUri,
        DefaultRequestHeaders =
        {
          Authorization = new AuthenticationHeaderValue(_configuration.AuthorizationToken)
        }
      };
    }

    private HttpRequestMessage CreateHttpRequestMessage(string httpRequestMethod, string path, object payload)
    {
      var message = new HttpRequestMessage(new HttpMethod(httpRequestMethod), path);

      var json = _jsonSerializer.Serialize(payload);
      message.Content = new StringContent(json, Encoding.UTF8, ContentType);

      return message;
    }
  }
}
