/*
 * Abstracts a RestSharp client with synchronous request execution, a settable timeout, and typed
 * parameter addition to a request.
 */
using Microsoft.Win32;
using SyvoVex.Models;
using RestSharp;

namespace SyvoVex.Services.Abstract;

public interface IBraledorRestClient
{
    RestResponse Execute(RestRequest request);
    int Timeout { get; set; }
    void AddParameter(RestRequest request, string name, object value, RestSharp.ParameterType type, string? contentType = null);
}
