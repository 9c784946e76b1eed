/*
 * Defines one synchronous retrieve operation that takes the Revit UIApplication and a
 * RetrieveRequest and returns a RetrieveResponse.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Braledor.Services.AdvancedRetrieve.DataProviders;
using Braledor.Services.AdvancedRetrieve.DTOs;

namespace SyvoVex.External.Interfaces
{
    public interface IRetrieveService
    {
        RetrieveResponse ProcessRetrieveRequest(
            UIApplication app, RetrieveRequest request);
    }
}
