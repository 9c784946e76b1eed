/*
 * Lists the phases and phase filters of a Revit document as small records holding each element's
 * UniqueId and name. Both methods follow the same pattern: a null UIApplication throws, and a null
 * document or any failure during collection gives an empty list, with the error logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Braledor.Services.AdvancedRetrieve.DTOs;
using SyvoVex.External.Interfaces;
using SyvoVex.Services;

namespace SyvoVex.External.Services
{
    /// <summary>
    /// Revit phase service implementation
    /// </summary>
    public class RevitPhaseService : IRevitPhaseService
    {
        /// <summary>
        /// Gets all phases in the document
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <returns>List of Revit phases</returns>
        public List<RevitPhase> GetPhases(UIApplication uiApplication, Document document)
        {
            // A null UIApplication is a caller error, while a null document just yields no phases.
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            if (document == null)
                return new List<RevitPhase>();

            try
            {
                // Every Phase element in the document is collected and kept in collector order.
                // The UniqueId lets callers find each phase again later.
                var phases = new FilteredElementCollector(document)
                    .OfClass(typeof(Phase))
                    .Cast<Phase>()
                    .Select(p => new RevitPhase
                    {
                        Id = p.UniqueId,
                        Name = p.Name
                    })
                    .ToList();

                return phases;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new List<RevitPhase>();
            }
        }

        /// <summary>
        /// Gets all phase filters in the document
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <returns>List of Revit phase filters</returns>
        public List<RevitPhaseFilter> GetPhaseFilters(UIApplication uiApplication, Document document)
        {
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            if (document == null)
                return new List<RevitPhaseFilter>();

            try
            {
                // Same pattern as GetPhases, applied to PhaseFilter elements. Because ToList runs
                // inside the try, an exception yields an empty list rather than a partial one.
                var filters = new FilteredElementCollector(document)
                    .OfClass(typeof(PhaseFilter))
                    .Cast<PhaseFilter>()
                    .Select(f => new RevitPhaseFilter
                    {
                        Id = f.UniqueId,
                        Name = f.Name
                    })
                    .ToList();

                return filters;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new List<RevitPhaseFilter>();
            }
        }
    }
}
