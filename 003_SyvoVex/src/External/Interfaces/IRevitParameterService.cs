/*
 * Declares Revit parameter operations on a given Document, each also taking the UIApplication
 * except the key schedule lookup. They list door parameters, check for, fetch and create the
 * Braledor parameter, add parameters for data options to a schedule, and find a key schedule's
 * parameter.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Braledor.Services.AdvancedRetrieve.DTOs;

namespace SyvoVex.External.Interfaces
{
    public interface IRevitParameterService
    {
        public List<RevitParameter> GetDoorParameters(UIApplication uiApplication, Document document);
        public bool CheckBraledorParameterExists(UIApplication uiApplication, Document document);
        public SharedParameterElement GetBraledorParameterElement(UIApplication uiApplication,
                    Document document, string parameterName);
        public RevitParameter CreateBraledorParameter(UIApplication uiApplication, Document document);
        /// <summary>
        /// Identifies the schedule by a string id rather than a ViewSchedule, unlike
        /// GetKeyScheduleParameter below.
        /// </summary>
        List<RevitParameter> AddParametersToSchedule(UIApplication uiApplication, Document document, string scheduleId,
            List<BraledorDataOption> dataOptions);
        ParameterElement GetKeyScheduleParameter(ViewSchedule schedule, string parameterName);
    }
}
