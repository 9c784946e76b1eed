/*
 * Manages a fixed set of shared door parameters in a Revit document. It checks whether each one is
 * present, binds missing ones to door instances from a shared parameter file, and adds them as
 * fields on a schedule. Lookups point the application's shared parameter file at
 * ParameterService.BraledorParametersConfig and restore the earlier path in a finally block, so
 * the application-wide setting survives errors and early returns. AddParametersToSchedule drives
 * the rest: it picks names from the data options, calls CheckBraledorParameterExists and
 * CreateBraledorParameter for each, then adds fields inside transactions run through the document
 * service. A null UIApplication throws ArgumentNullException, while most other failures are logged
 * and returned as null, false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Braledor.Services.AdvancedRetrieve.DTOs;
using SyvoVex.External.Interfaces;
using SyvoVex.Services;

namespace SyvoVex.External.Services
{
    /// <summary>
    /// Revit parameter service implementation
    /// </summary>
    public class RevitParameterService : IRevitParameterService
    {
        /// <summary>
        /// Runs every document change in this class. Its ExecuteTransaction commits when the action
        /// completes, and rolls back and returns false when the action throws.
        /// </summary>
        private readonly IRevitDocumentService _documentService;

        // Parameter names
        public const string PARAM_HARDWARE_SET = "ZENVATRO Hardware Set";
        /// <summary>
        /// These names are matched in two ways: as a substring of definition names in the shared
        /// parameter file, and as the exact name when scanning schedule fields.
        /// </summary>
        public const string PARAM_HARDWARE_ORIGINAL_ID = "ZENVATRO Hardware Original Id";
        public const string PARAM_HARDWARE_PRODUCTS = "ZENVATRO Hardware Products";
        public const string PARAM_HARDWARE_ELEC = "ZENVATRO Hardware Elec";
        public const string PARAM_HARDWARE_NOTES = "ZENVATRO Hardware Notes";
        public const string PARAM_OPENING_URL = "ZENVATRO Opening URL";

        /// <summary>
        /// Each instance builds its own RevitDocumentService, so instances share no state.
        /// </summary>
        public RevitParameterService()
        {
            _documentService = new RevitDocumentService();
        }

        /// <summary>
        /// Gets all door instance parameters
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <returns>List of Revit parameters</returns>
        public List<RevitParameter> GetDoorParameters(UIApplication uiApplication, Document document)
        {
            // A missing UIApplication is treated as a caller error and throws, while a missing
            // document just yields an empty list.
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            if (document == null)
                return new List<RevitParameter>();

            try
            {
                // Each item's id comes from the UniqueId of its Element and its name from the item
                // itself. Because ToList runs inside the try, an exception yields an empty list,
                // never a partial one.
                var parameters = ParameterService.GetAllDoorInstanceParameters(document);
                return parameters.Select(p => new RevitParameter
                {
                    Id = p.Element.UniqueId,
                    Name = p.Name
                }).ToList();
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new List<RevitParameter>();
            }
        }

        /// <summary>
        /// Checks if Braledor Hardware Set parameter exists
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <returns>True if parameter exists, false otherwise</returns>
        public bool CheckBraledorParameterExists(UIApplication uiApplication, Document document)
        {
            // Defaults the check to the Hardware Set parameter.
            return CheckBraledorParameterExists(uiApplication, document, PARAM_HARDWARE_SET);
        }

        /// <summary>
        /// Checks if specific Braledor parameter exists
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <param name="parameterName">The parameter name to check</param>
        /// <returns>True if parameter exists, false otherwise</returns>
        public bool CheckBraledorParameterExists(UIApplication uiApplication, Document document, string parameterName)
        {
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            // A missing document reads as the parameter not existing.
            if (document == null)
                return false;

            try
            {
                // Get the Braledor parameter definition
                Definition definition = null;
                // The shared parameter file path is an application-wide setting. The current path
                // is saved here and put back in the finally block, even when the early return
                // below fires.
                Application application = document.Application;
                string currentFile = application.SharedParametersFilename;
                
                try
                {
                    application.SharedParametersFilename = ParameterService.BraledorParametersConfig;
                    DefinitionFile definitionFile = application.OpenSharedParameterFile();

                    // Only the first group is searched. Among its definitions whose name contains
                    // parameterName, the last one wins. An empty Groups collection makes First
                    // throw, which the outer catch turns into false.
                    definition = definitionFile.Groups.First().Definitions
                        .LastOrDefault(d => d.Name.Contains(parameterName));

                    if (definition == null)
                    {
                        return false;
                    }
                }
                finally
                {
                    application.SharedParametersFilename = currentFile;
                }

                // Look up the shared parameter element in the document
                SharedParameterElement sharedParameterFilter = SharedParameterElement.Lookup(document,
                    ((ExternalDefinition)definition).GUID);

                // Existence means only that the definition's GUID resolves to a
                // SharedParameterElement in this document. Which categories it is bound to is not
                // checked.
                return sharedParameterFilter != null;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the Braledor parameter element
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <param name="parameterName">The parameter name</param>
        /// <returns>The parameter element or null</returns>
        public SharedParameterElement GetBraledorParameterElement(UIApplication uiApplication, Document document, string parameterName)
        {
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            if (document == null)
                return null;

            try
            {
                // Get the Braledor parameter definition
                Definition definition = null;
                // This is the same definition search as CheckBraledorParameterExists, but it hands
                // back the element itself instead of a flag.
                Application application = document.Application;
                string currentFile = application.SharedParametersFilename;
                
                try
                {
                    application.SharedParametersFilename = ParameterService.BraledorParametersConfig;
                    DefinitionFile definitionFile = application.OpenSharedParameterFile();

                    definition = definitionFile.Groups.First().Definitions
                        .LastOrDefault(d => d.Name.Contains(parameterName));

                    if (definition == null)
                    {
                        return null;
                    }
                }
                finally
                {
                    application.SharedParametersFilename = currentFile;
                }

                // Look up the shared parameter element in the document
                SharedParameterElement sharedParameterFilter = SharedParameterElement.Lookup(document,
                    ((ExternalDefinition)definition).GUID);

                // A null result here means the definition was found in the file but no element
                // with its GUID exists in the document.
                return sharedParameterFilter;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the Braledor Hardware Set parameter
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <returns>The created parameter or null</returns>
        public RevitParameter CreateBraledorParameter(UIApplication uiApplication, Document document)
        {
            // Defaults creation to the Hardware Set parameter.
            return CreateBraledorParameter(uiApplication, document, PARAM_HARDWARE_SET);
        }

        /// <summary>
        /// Creates a specific Braledor parameter
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <param name="parameterName">The parameter name to create</param>
        /// <returns>The created parameter or null</returns>
        public RevitParameter CreateBraledorParameter(UIApplication uiApplication, Document document, string parameterName)
        {
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            if (document == null)
                return null;

            try
            {
                // Assigned inside the transaction lambda below, so the value outlives the
                // transaction. It stays null when no definition matches or when the match is not
                // an ExternalDefinition.
                SharedParameterElement param = null;

                var application = document.Application;
                var currentFile = application.SharedParametersFilename;
                try
                {
                    // ParameterService.LoadSharedParametersFile supplies the definition file.
                    // Whatever path is set while it is in use, the finally block restores the one
                    // saved above.
                    var definitionFile = ParameterService.LoadSharedParametersFile(application);
                    // The binding's category set holds only the Door category, so the parameter is
                    // attached to door instances.
                    var categorySet = application.Create.NewCategorySet();
                    
                    // Use Door category
                    var doorCategory = document.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
                    categorySet.Insert(doorCategory);

                    // Try to add parameter from each group
                    foreach (var definitionGroup in definitionFile.Groups)
                    {
                        // Each group gets its own transaction. An action that returns early on no
                        // match still commits, so ExecuteTransaction reports true and the loop
                        // stops. A later group is only reached when the action for an earlier one
                        // throws and its transaction is rolled back.
                        if (_documentService.ExecuteTransaction(document, "Adding " + parameterName + " Parameter",
                            tx =>
                            {
                                // Unlike the lookup methods, this takes the first definition whose
                                // name contains parameterName, and it can search any group rather
                                // than only the first.
                                var definition = definitionGroup.Definitions
                                    .FirstOrDefault(d => d.Name.Contains(parameterName));

                                if (definition == null) return;

                                // A new instance binding over the door category set is built. It
                                // is inserted under the Text group only when the definition is not
                                // already bound, so an existing binding is left unchanged.
                                var instanceBinding = application.Create.NewInstanceBinding(categorySet);

                                // Insert the binding if it doesnt already exists
                                if (!document.ParameterBindings.Contains(definition))
                                    document.ParameterBindings.Insert(definition, instanceBinding,
                                        GroupTypeId.Text);

                                // Only shared definitions carry a GUID. The element is looked up
                                // after the insert so the lookup sees the binding just made.
                                if (definition is ExternalDefinition exDef)
                                {
                                    param = SharedParameterElement.Lookup(document, exDef.GUID);

                                    // Allow the parameter to vary between groups (but skip for Electric parameter)
                                    if (parameterName != PARAM_HARDWARE_ELEC)
                                    {
                                        // Every parameter except the electrical one is set to
                                        // allow different values across group instances.
                                        param.GetDefinition().SetAllowVaryBetweenGroups(document, true);
                                    }
                                }
                            }))
                        {
                            break; // Success, exit the loop
                        }
                    }
                }
                finally
                {
                    application.SharedParametersFilename = currentFile;
                }

                // The returned entry carries the element's UniqueId and its definition name,
                // falling back to an empty name. It has no ScheduleId.
                if (param != null)
                {
                    return new RevitParameter
                    {
                        Id = param.UniqueId,
                        Name = param.GetDefinition()?.Name ?? string.Empty
                    };
                }

                return null;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Adds parameters to schedule
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <param name="document">The Revit document</param>
        /// <param name="scheduleId">The schedule ID</param>
        /// <param name="dataOptions">The data options to determine which params to add</param>
        /// <returns>List of added parameters</returns>
        public List<RevitParameter> AddParametersToSchedule(UIApplication uiApplication, Document document, string scheduleId, List<BraledorDataOption> dataOptions)
        {
            if (uiApplication == null)
                throw new ArgumentNullException(nameof(uiApplication));

            if (document == null)
                return new List<RevitParameter>();

            // A null or empty schedule id returns an empty list without touching the document. A
            // null dataOptions is treated as no options, which still adds Hardware Set, plus
            // Original Id on key schedules.
            if (string.IsNullOrEmpty(scheduleId))
                return new List<RevitParameter>();

            if (dataOptions == null)
                dataOptions = new List<BraledorDataOption>();

            var parameters = new List<RevitParameter>();

            try
            {
                // The id is resolved as a UniqueId. Anything that is not a ViewSchedule gives an
                // empty list.
                var schedule = document.GetElement(scheduleId) as ViewSchedule;
                if (schedule == null)
                    return parameters;

                // Determine which parameters to add based on data options
                var paramNames = new List<string>();

                // Check if it's a key schedule
                bool isKeySchedule = schedule.Definition.IsKeySchedule;
                // Key schedules get the Original Id parameter first. It is added as a hidden field
                // further down.
                if (isKeySchedule)
                {
                    paramNames.Add(PARAM_HARDWARE_ORIGINAL_ID);
                }

                // Always add hardware set
                paramNames.Add(PARAM_HARDWARE_SET);

                // Check if products are needed (any hw2-hw11)
                bool needProducts = dataOptions.Any(o => o.Id != null && 
                    (o.Id == "hw2" || o.Id == "hw3" || o.Id == "hw4" || o.Id == "hw5" || o.Id == "hw6" || 
                     o.Id == "hw7" || o.Id == "hw8" || o.Id == "hw9" || o.Id == "hw10" || o.Id == "hw11"));

                // Check if notes are needed (hw12 or hw13)
                bool needNotes = dataOptions.Any(o => o.Id != null && (o.Id == "hw12" || o.Id == "hw13"));

                // Check if electric is needed (hw14)
                bool needElec = dataOptions.Any(o => o.Id != null && o.Id == "hw14");

                // Check if URL is needed (hw15) and not a key schedule
                bool needUrl = dataOptions.Any(o => o.Id != null && o.Id == "hw15");

                // Worked example: options hw3, hw12 and hw15 on an ordinary schedule give Hardware
                // Set, Products, Notes and Opening URL, in that order. On a key schedule the same
                // options give Original Id, Hardware Set, Products and Notes, because the URL is
                // dropped for key schedules.
                if (needProducts) paramNames.Add(PARAM_HARDWARE_PRODUCTS);
                if (needNotes) paramNames.Add(PARAM_HARDWARE_NOTES);
                if (needElec) paramNames.Add(PARAM_HARDWARE_ELEC);
                if (needUrl && !isKeySchedule) paramNames.Add(PARAM_OPENING_URL);

                // Add each parameter to schedule
                foreach (var paramName in paramNames)
                {
                    // If param doesn't exist in rvt file, create it
                    bool parameterExists = CheckBraledorParameterExists(uiApplication, document, paramName);
                    // Holds the entry to report for this name. It is set either by creation here
                    // or inside the transaction below.
                    RevitParameter param = null;
                    if (!parameterExists)
                    {
                        param = CreateBraledorParameter(uiApplication, document, paramName);
                        // If creation returns null, the name is skipped entirely and nothing is
                        // added to the schedule for it.
                        if (param == null) continue;
                    }

                    // The transaction's boolean result is not checked. Whatever param holds
                    // afterwards decides whether this name is reported.
                    _documentService.ExecuteTransaction(document, "Add " + paramName + " to Schedule", tx =>
                    {
                        // Check if already in schedule
                        bool isAlreadyInSchedule = false;
                        // Fields are matched on the exact parameter name, whereas the shared
                        // parameter file is searched by substring. Fields not backed by a
                        // ParameterElement are skipped.
                        var scheduleFields = schedule.Definition.GetFieldOrder();
                        foreach (var fieldId in scheduleFields)
                        {
                            var field = schedule.Definition.GetField(fieldId);
                            var parameterId = field.ParameterId;
                            if (parameterId == ElementId.InvalidElementId) continue;

                            var paramElement = document.GetElement(parameterId) as ParameterElement;
                            if (paramElement == null) continue;

                            var definition = paramElement.GetDefinition();
                            if (definition == null) continue;

                            if (definition.Name == paramName)
                            {
                                isAlreadyInSchedule = true;
                                break;
                            }
                        }

                        // If not in schedule, add it
                        if (!isAlreadyInSchedule)
                        {
                            // Load shared parameters
                            Definition definition = null;
                            // The shared parameter file is reopened for each missing field, with
                            // the same save-and-restore of the application's path as the lookup
                            // methods.
                            var application = document.Application;
                            var currentFile = application.SharedParametersFilename;
                            
                            try
                            {
                                application.SharedParametersFilename = ParameterService.BraledorParametersConfig;
                                DefinitionFile definitionFile = application.OpenSharedParameterFile();
                                definition = definitionFile.Groups.First().Definitions
                                    .LastOrDefault(d => d.Name.Contains(paramName));
                            }
                            finally
                            {
                                application.SharedParametersFilename = currentFile;
                            }

                            if (definition != null && definition is ExternalDefinition exDef)
                            {
                                SharedParameterElement param2 = SharedParameterElement.Lookup(document, exDef.GUID);
                                if (param2 != null)
                                {
                                    // Add parameter to schedule
                                    ScheduleField fd = schedule.Definition.AddField(ScheduleFieldType.Instance, param2.Id);
                                    // The Original Id field is added hidden; every other parameter
                                    // is added visible.
                                    fd.IsHidden = paramName == PARAM_HARDWARE_ORIGINAL_ID;
                                    
                                    // An entry from CreateBraledorParameter is kept as is. Newly
                                    // created parameters are therefore reported without a
                                    // ScheduleId, and only parameters that already existed get one
                                    // here.
                                    if (param == null)
                                    {
                                        param = new RevitParameter
                                        {
                                            Id = param2.UniqueId,
                                            Name = paramName,
                                            ScheduleId = scheduleId
                                        };
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Already in schedule, get the parameter
                            if (param == null)
                            {
                                // When the field is already present and nothing was created, the
                                // field scan is repeated to build the entry from the schedule's
                                // own parameter element.
                                foreach (var fieldId in schedule.Definition.GetFieldOrder())
                                {
                                    var field = schedule.Definition.GetField(fieldId);
                                    var parameterId = field.ParameterId;
                                    if (parameterId == ElementId.InvalidElementId) continue;

                                    var paramElement = document.GetElement(parameterId) as ParameterElement;
                                    if (paramElement == null) continue;

                                    var definition = paramElement.GetDefinition();
                                    if (definition == null) continue;

                                    if (definition.Name == paramName)
                                    {
                                        param = new RevitParameter
                                        {
                                            Id = paramElement.UniqueId,
                                            Name = paramName,
                                            ScheduleId = scheduleId
                                        };
                                        break;
                                    }
                                }
                            }
                        }
                    });

                    if (param != null)
                    {
                        parameters.Add(param);
                    }
                }

                // Names are reported in the order built above, and skipped names are left out.
                return parameters;
            }
            catch (Exception ex)
            {
                // An exception partway through returns the parameters gathered so far.
                LoggerService.LogException(ex);
                return parameters;
            }
        }

        /// <summary>
        /// Gets a parameter from a key schedule by name
        /// </summary>
        /// <param name="schedule">The schedule to search in</param>
        /// <param name="parameterName">The parameter name to find</param>
        /// <returns>The ParameterElement if found, otherwise null</returns>
        public ParameterElement GetKeyScheduleParameter(ViewSchedule schedule, string parameterName)
        {
            // A null schedule or an empty name returns null, as does any schedule that is not a
            // key schedule.
            if (schedule == null || string.IsNullOrEmpty(parameterName))
                return null;

            try
            {
                if (!schedule.Definition.IsKeySchedule)
                    return null;

                // Get all schedule fields
                var scheduleFields = schedule.Definition.GetFieldOrder();
                
                foreach (var fieldId in scheduleFields)
                {
                    var field = schedule.Definition.GetField(fieldId);
                    if (field == null)
                        continue;

                    // Get the parameter associated with this field
                    ElementId parameterId = field.ParameterId;
                    if (parameterId == ElementId.InvalidElementId)
                        continue;

                    // Get the parameter element from the document
                    ParameterElement paramElement = schedule.Document.GetElement(parameterId) as ParameterElement;
                    if (paramElement == null)
                        continue;

                    // Check if the parameter definition matches our target parameter
                    var paramDefinition = paramElement.GetDefinition();
                    // This is an exact name match, and the first matching field in field order
                    // wins.
                    if (paramDefinition != null && paramDefinition.Name == parameterName)
                    {
                        return paramElement;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and fall through to the null result.
                LoggerService.LogException(ex);
            }

            return null;
        }
    }
}
