using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services.Abstract;

namespace SyvoVex.Services.Send;

/// <summary>
/// Gives each model (the main document and its loaded links, by title) the id the web service knows it by:
/// the model id whose openings best match the model's doors, else the model's title. One id is given once.
/// </summary>
public class ModelIdProvider
{
    private readonly IBraledorService _braledorService;
    private readonly Document _mainDocument;
    private readonly ProjectModel _project;
    private readonly Dictionary<string, string> _modelIds = new Dictionary<string, string>();

    public ModelIdProvider(IBraledorService braledorService, Document mainDocument, ProjectModel project)
    {
        _braledorService = braledorService;
        _mainDocument = mainDocument;
        _project = project;
    }

    public string GetModelId(string documentTitle)
    {
        if (_modelIds.TryGetValue(documentTitle, out var modelId))
        {
            return modelId;
        }

        var document = _mainDocument.Title == documentTitle
            ? _mainDocument
            : RevitService.GetLinkedDocuments(_mainDocument).FirstOrDefault(d => d.Title == documentTitle);
        try
        {
            modelId = document == null || _project == null
                ? null
                : new RevitDocService(document).GetModelIdFromBraledor(_project, _braledorService, _modelIds.Values);
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }

        if (string.IsNullOrEmpty(modelId) || _modelIds.ContainsValue(modelId))
        {
            modelId = documentTitle;
        }

        _modelIds[documentTitle] = modelId;
        return modelId;
    }
}
