/*
 * Lists a document's phases and phase filters as the RevitPhase and RevitPhaseFilter DTOs used by
 * the advanced retrieve contract.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Braledor.Services.AdvancedRetrieve.DTOs;

namespace SyvoVex.External.Interfaces
{
    public interface IRevitPhaseService
    {
        public List<RevitPhase> GetPhases(UIApplication uiApplication, Document document);

        public List<RevitPhaseFilter> GetPhaseFilters(UIApplication uiApplication, Document document);
    }
}
