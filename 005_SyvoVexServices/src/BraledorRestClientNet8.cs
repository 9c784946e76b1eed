/*
 * Wraps one RestSharp client to run requests synchronously, expose its timeout and attach
 * parameters or bodies to requests; disposing the wrapper disposes the client.
 */
using System;
using SyvoVex.Services.Abstract;
using RestSharp;

namespace SyvoVex.Services;

public sealed class BraledorRestClientNet8 : IBraledorRestClient, IDisposable
{
    private readonly RestClient _restClient;

    public BraledorRestClientNet8()
    {
        _restClient = new RestClient();
    }

    public RestResponse Execute(RestRequest request)
    {
        // Blocks on the async call, so any task failure surfaces wrapped in an AggregateException.
        return _restClient.ExecuteAsync(request).Result;
    }

    public int Timeout
    {
        get => _restClient.Options.MaxTimeout;
        set => _restClient.Options.MaxTimeout = value;
    }

    public void AddParameter(RestRequest request, string name, object value, RestSharp.ParameterType type, string? contentType = null)
    {
        // Only a request-body value with a content type becomes a body; a null content type sends
        // it through the generic parameter branch.
        if (type == RestSharp.ParameterType.RequestBody && contentType != null)
        {
            request.AddHeader("Content-Type", contentType);
            request.AddBody(value, contentType);
        }
        else
        {
            var param = Parameter.CreateParameter(name, value, type, encode: true);
            request.AddParameter(param);
        }
    }

    public void Dispose()
    {
        _restClient?.Dispose();
    }
}
