using System;
using System.Collections.Generic;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Services.Abstract;
using RestSharp;

namespace SyvoVex.Services;

/// <summary>
/// Service for reading Excel files.
/// </summary>
public class ExcelServiceReader
{
    private readonly IConfigurationManager _configuration;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExcelServiceReader"/> class.
    /// </summary>
    /// <param name="configuration">The application configuration manager.</param>
    public ExcelServiceReader(IConfigurationManager configuration)
    {
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
    }

    /// <summary>
    /// Converts Excel data to CSV format.
    /// </summary>
    public List<KeyValuePair<string, List<List<string>>>> ExcelToCSV(
        IBraledorService braledorService,
        long projectId,
        long? id)
    {
        if (!id.HasValue)
        {
            return new List<KeyValuePair<string, List<List<string>>>>();
        }

        var sasUrl = braledorService.GetRetrievalFileSasUrl(projectId, id.Value);
        if (string.IsNullOrEmpty(sasUrl))
        {
            return new List<KeyValuePair<string, List<List<string>>>>();
        }

        var restClient = new RestClient(_configuration.GetSetting("BraledorApiUrl"));
        var request = new RestRequest(sasUrl, RestSharpMethodWrapper.Get);
        var responseData = restClient.DownloadData(request);
        return ExcelService.ExcelToCSV(responseData);
    }
}
