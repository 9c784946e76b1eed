/*
 * Queries and maintains door schedules in a Revit document. It groups door schedules, collects
 * parameter groups from schedules chosen by id, tests whether schedules exist, and deletes key
 * schedules.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Braledor.Services.AdvancedRetrieve.DTOs;

namespace SyvoVex.External.Interfaces
{
    public interface IRevitScheduleService
    {
        public List<RevitScheduleGroup> GetDoorScheduleGroups(UIApplication uiApplication, Document document);

        public List<RevitParameterGroup> GetParameterGroupsFromSchedules(
            UIApplication uiApplication, Document document, List<string> scheduleIds);

        /// <summary>
        /// This overload also hands back the schedule name and key schedule parameter name through
        /// out parameters; the next overload answers only yes or no.
        /// </summary>
        public bool ExistsKeyScheduleWithOriginalIdParameter(
            UIApplication uiApplication, Document document, out string scheduleName, out string keyScheduleParameterName);

        public bool ExistsKeyScheduleWithOriginalIdParameter(
            UIApplication uiApplication, Document document);

        /// <summary>
        /// Takes only the Document, not the UIApplication that the other members need.
        /// </summary>
        public bool AnyDoorScheduleExists(Document document);

        int DeleteKeySchedulesWithHardwareParameters(
            UIApplication uiApplication, Document document, string currentScheduleName, bool updatePreviouslyCreated);
    }
}
