/*
 * Exposes Revit document queries and the retrieve operation as response objects, reading the
 * active document from the given UIApplication. Each document-based method follows the same path.
 * A missing active document returns Success false with a fixed message; otherwise the call goes to
 * one of four service objects, and the result is wrapped with Success true. Any exception is
 * logged through LoggerService and turned into a failure response holding empty collections and
 * the exception message, so callers check Success instead of catching. The four services are
 * created once per instance and shared by all calls, including each RetrieveService built by
 * ProcessRetrieve.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Braledor.Services.AdvancedRetrieve.DTOs;
using SyvoVex.External.Interfaces;
using SyvoVex.External.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SyvoVex.External
{
    /// <summary>
    /// Helper class for Revit operations
    /// Provides methods for Hardware Sets functionality
    /// </summary>
    public class RevitHelper
    {
        /// <summary>
        /// These four fields are fixed at construction and reused across calls. ProcessRetrieve
        /// passes these same instances into every RetrieveService it creates.
        /// </summary>
        private readonly IRevitDocumentService _documentService;
        private readonly IRevitParameterService _parameterService;
        private readonly IRevitScheduleService _scheduleService;
        private readonly IRevitPhaseService _phaseService;

        /// <summary>
        /// Initializes a new instance of the RevitHelper class
        /// </summary>
        public RevitHelper()
        {
            // The concrete services are created here rather than injected, so each RevitHelper
            // owns its own set. The schedule service is a RevitScheduleService, which is the type
            // CheckSchedulesExist matches on for its key schedule check.
            _documentService = new RevitDocumentService();
            _parameterService = new RevitParameterService();
            _scheduleService = new RevitScheduleService();
            _phaseService = new RevitPhaseService();
        }

        /// <summary>
        /// Gets available phases from a Revit document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A GetPhasesResponse containing phase information</returns>
        public GetPhasesResponse GetPhases(UIApplication app)
        {
            try
            {
                // The null-conditional turns a missing ActiveUIDocument into a null doc, which
                // leads to the failure response below instead of a NullReferenceException. A null
                // app still throws inside the try and ends in the catch with the exception
                // message.
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    return new GetPhasesResponse
                    {
                        Success = false,
                        Phases = new List<RevitPhase>(),
                        ErrorMessage = "No active document."
                    };
                }

                // Both app and doc go to the phase service, and the returned list is passed
                // through unchanged, so its contents and order come from that service.
                var phases = _phaseService.GetPhases(app, doc);

                return new GetPhasesResponse
                {
                    Success = true,
                    Phases = phases,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                // On the failure path Phases is an empty list rather than null, so callers can
                // enumerate it without a null check.
                LoggerService.LogException(ex);
                return new GetPhasesResponse
                {
                    Success = false,
                    Phases = new List<RevitPhase>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Gets available phase filters from a Revit document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A GetPhaseFiltersResponse containing phase filter information</returns>
        public GetPhaseFiltersResponse GetPhaseFilters(UIApplication app)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    return new GetPhaseFiltersResponse
                    {
                        Success = false,
                        PhaseFilters = new List<RevitPhaseFilter>(),
                        ErrorMessage = "No active document."
                    };
                }

                // Same path as GetPhases, with the phase service returning phase filters instead
                // of phases.
                var phaseFilters = _phaseService.GetPhaseFilters(app, doc);

                return new GetPhaseFiltersResponse
                {
                    Success = true,
                    PhaseFilters = phaseFilters,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                // Failure keeps PhaseFilters as an empty list, matching GetPhases, so the response
                // has the same shape on both paths.
                LoggerService.LogException(ex);
                return new GetPhaseFiltersResponse
                {
                    Success = false,
                    PhaseFilters = new List<RevitPhaseFilter>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Gets schedule information from the current Revit document organized into groups
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A GetSchedulesResponse containing grouped schedule information</returns>
        public GetSchedulesResponse GetSchedules(UIApplication app)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    return new GetSchedulesResponse
                    {
                        Success = false,
                        ScheduleGroups = new List<RevitScheduleGroup>(),
                        ErrorMessage = "No active document."
                    };
                }

                // Only door schedules are gathered, already grouped by the schedule service. The
                // helper does no filtering or sorting of its own.
                var scheduleGroups = _scheduleService.GetDoorScheduleGroups(app, doc);
                
                return new GetSchedulesResponse
                {
                    Success = true,
                    ScheduleGroups = scheduleGroups,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetSchedulesResponse
                {
                    Success = false,
                    ScheduleGroups = new List<RevitScheduleGroup>(),
                    ErrorMessage = ex.Message
                };
            }        
        }

        /// <summary>
        /// Gets door parameter information from the current Revit document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A GetAllParametersResponse containing parameter information</returns>
        public GetAllParametersResponse GetAllParameters(UIApplication app)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    return new GetAllParametersResponse
                    {
                        Success = false,
                        Parameters = new List<RevitParameter>(),
                        ErrorMessage = "No active document."
                    };
                }

                // The parameter list comes from the parameter service's door query, not from every
                // category.
                var parameters = _parameterService.GetDoorParameters(app, doc);
                
                return new GetAllParametersResponse
                {
                    Success = true,
                    Parameters = parameters,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetAllParametersResponse
                {
                    Success = false,
                    Parameters = new List<RevitParameter>(),
                    ErrorMessage = ex.Message
                };
            }        
        }

        /// <summary>
        /// Gets grouped parameter information based on schedule assignments
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <param name="scheduleIds">List of schedule IDs to analyze for parameters</param>
        /// <param name="includeAllParameters">Whether to include all parameters or only schedule parameters</param>
        /// <returns>A GetGroupedParametersResponse containing grouped parameter information</returns>
        public GetGroupedParametersResponse GetGroupedParameters(UIApplication app, List<string> scheduleIds, bool includeAllParameters)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    return new GetGroupedParametersResponse
                    {
                        Success = false,
                        ParameterGroups = new List<RevitParameterGroup>(),
                        ErrorMessage = "No active document."
                    };
                }

                // scheduleIds is passed on as received, with no null or empty check here, so the
                // schedule service decides what such a list produces.
                var parameterGroups = _scheduleService.GetParameterGroupsFromSchedules(app, doc, scheduleIds);
                
                return new GetGroupedParametersResponse
                {
                    Success = true,
                    ParameterGroups = parameterGroups,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetGroupedParametersResponse
                {
                    Success = false,
                    ParameterGroups = new List<RevitParameterGroup>(),
                    ErrorMessage = ex.Message
                };
            }        
        }
       
        /// <summary>
        /// Checks if the Braledor parameter exists in the document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A CheckBraledorParameterExistsResponse containing existence status</returns>
        public CheckBraledorParameterExistsResponse CheckBraledorParameterExists(UIApplication app)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    // Exists is forced to false when there is no document, so only Success tells
                    // "parameter missing" apart from "could not check".
                    return new CheckBraledorParameterExistsResponse
                    {
                        Success = false,
                        Exists = false,
                        ErrorMessage = "No active document."
                    };
                }

                // A false result here means the check ran and found no parameter. The response
                // still reports Success true.
                var exists = _parameterService.CheckBraledorParameterExists(app, doc);

                return new CheckBraledorParameterExistsResponse
                {
                    Success = true,
                    Exists = exists,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new CheckBraledorParameterExistsResponse
                {
                    Success = false,
                    Exists = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Creates the Braledor parameter in the document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <param name="request">The create parameter request</param>
        /// <returns>A CreateBraledorParameterResponse containing the creation result</returns>
        public CreateBraledorParameterResponse CreateBraledorParameter(UIApplication app, CreateBraledorParameterRequest request)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    // CreatedParameter is left at its default on this path.
                    return new CreateBraledorParameterResponse
                    {
                        Success = false,
                        ErrorMessage = "No active document."
                    };
                }

                // The parameter service both creates the parameter and returns it. A null return
                // is turned into Success false with a fixed message rather than an exception.
                var createdParameter = _parameterService.CreateBraledorParameter(app, doc);
                
                return new CreateBraledorParameterResponse
                {
                    Success = createdParameter != null,
                    CreatedParameter = createdParameter,
                    ErrorMessage = createdParameter == null ? "Failed to create parameter." : string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new CreateBraledorParameterResponse
                {
                    Success = false,
                    CreatedParameter = null,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Gets available Braledor data options for parameter binding
        /// </summary>
        /// <returns>A GetBraledorDataOptionsResponse containing categorized Braledor data options</returns>
        public async Task<GetBraledorDataOptionsResponse> GetBraledorDataOptionsAsync()
        {
            try
            {
                // The option list is built in code on every call, not read from the document or
                // the remote service, so adding an option means editing this list. Ids run hw1 to
                // hw15 and are unique, but names are not: "Electrified" appears as hw10 and as
                // hw14 under different categories, so consumers must key on Id. Only the first
                // category sets IsPredefined.
                var dataCategories = new List<BraledorDataCategory>
                {
                    new BraledorDataCategory
                    {
                        Name = "ZENVATRO Hardware Set Number",
                        IsPredefined = true,
                        Options = new List<BraledorDataOption>
                        {
                            new BraledorDataOption { Id = "hw1", Name = "ZENVATRO Hardware Set Number" }
                        }
                    },
                    new BraledorDataCategory
                    {
                        Name = "ZENVATRO Hardware Products",
                        Options = new List<BraledorDataOption>
                        {
                            new BraledorDataOption { Id = "hw2", Name = "Quantity" },
                            new BraledorDataOption { Id = "hw3", Name = "Unit of Measure" },
                            new BraledorDataOption { Id = "hw4", Name = "Description" },
                            new BraledorDataOption { Id = "hw5", Name = "Catalog Number" },
                            new BraledorDataOption { Id = "hw6", Name = "Manufacture Finish" },
                            new BraledorDataOption { Id = "hw7", Name = "Manufacturer" },
                            new BraledorDataOption { Id = "hw8", Name = "Product Notes" },
                            new BraledorDataOption { Id = "hw9", Name = "Category" },
                            new BraledorDataOption { Id = "hw10", Name = "Electrified" },
                            new BraledorDataOption { Id = "hw11", Name = "DHI Sequence" }
                        }
                    },
                    new BraledorDataCategory
                    {
                        Name = "ZENVATRO Hardware Notes",
                        Options = new List<BraledorDataOption>
                        {
                            new BraledorDataOption { Id = "hw12", Name = "Hardware Set Notes" },
                            new BraledorDataOption { Id = "hw13", Name = "Operational Description" }
                        }
                    },
                    new BraledorDataCategory
                    {
                        Name = "ZENVATRO Hardware Elec.",
                        Options = new List<BraledorDataOption>
                        {
                            new BraledorDataOption { Id = "hw14", Name = "Electrified" }
                        }
                    },                    
                    new BraledorDataCategory
                    {
                        Name = "ZENVATRO Door Hyperlink",
                        Options = new List<BraledorDataOption>
                        {
                            new BraledorDataOption { Id = "hw15", Name = "ZENVATRO Door Hyperlink" }
                        }
                    }
                };

                // The method takes no app or document, so it gives the same answer whether or not
                // a project is open.
                return new GetBraledorDataOptionsResponse
                {
                    Success = true,
                    DataCategories = dataCategories,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                // On failure DataCategories is an empty list, so callers can enumerate it without
                // a null check.
                return new GetBraledorDataOptionsResponse
                {
                    Success = false,
                    DataCategories = new List<BraledorDataCategory>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Gets the total count of openings (door instances) in the document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A GetOpeningsCountResponse containing the openings count</returns>
        public GetOpeningsCountResponse GetOpeningsCount(UIApplication app)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    // An OpeningsCount of zero on this path means no document, not no doors.
                    // Success tells the two apart.
                    return new GetOpeningsCountResponse
                    {
                        Success = false,
                        OpeningsCount = 0,
                        ErrorMessage = "No active document."
                    };
                }

                // Count door family instances in the document
                var openingsCount = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Doors)
                    .OfClass(typeof(FamilyInstance))
                    .Cast<FamilyInstance>()
                    .Count();

                // The collector scans the whole document rather than a view.
                // OfClass(FamilyInstance) keeps placed doors and drops door types, so the count
                // covers placed door instances across the entire model, and zero is a valid
                // successful result.
                return new GetOpeningsCountResponse
                {
                    Success = true,
                    OpeningsCount = openingsCount,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetOpeningsCountResponse
                {
                    Success = false,
                    OpeningsCount = 0,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Processes a retrieve request by delegating to the retrieve service
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <param name="request">The retrieve request</param>
        /// <param name="braledorService">The Braledor service</param>
        /// <returns>A RetrieveResponse containing the retrieved data</returns>
        public RetrieveResponse ProcessRetrieve(UIApplication app, RetrieveRequest request, IBraledorService braledorService)
        {
            try
            {                
                // A new RetrieveService is built on each call around the helper's shared services
                // and the caller-supplied IBraledorService, so no retrieve object outlives the
                // call. Unlike the other methods, no active-document check is made here before
                // delegating.
                var retrieveService = new RetrieveService(_documentService, _parameterService, _scheduleService, _phaseService, braledorService);
                return retrieveService.ProcessRetrieveRequest(app, request);
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                // Only exceptions thrown while building the service or during the retrieve reach
                // this point. A failure response returned by ProcessRetrieveRequest is passed
                // through as it is.
                return new RetrieveResponse
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Checks if specific schedules exist in the document
        /// </summary>
        /// <param name="app">The UIApplication instance</param>
        /// <returns>A CheckSchedulesExistResponse containing the existence status</returns>
        public CheckSchedulesExistResponse CheckSchedulesExist(UIApplication app)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    // With no document, both existence flags are false and ModelName is not set.
                    return new CheckSchedulesExistResponse
                    {
                        Success = false,
                        MultiRetrieveScheduleExists = false,
                        StaticScheduleExists = false,
                        ErrorMessage = "No active document."
                    };
                }

                // Reports whether any door schedule exists, using only the document.
                var multiRetrieveScheduleExists = _scheduleService.AnyDoorScheduleExists(doc);
                var staticScheduleExists = false;
                
                // Check for a key schedule with the OriginalId parameter
                if (_scheduleService is RevitScheduleService revitScheduleService)
                {
                    // ExistsKeyScheduleWithOriginalIdParameter is called through the concrete
                    // RevitScheduleService type, so the pattern match guards the call. If the
                    // field held some other IRevitScheduleService, the flag would stay false.
                    staticScheduleExists = revitScheduleService.ExistsKeyScheduleWithOriginalIdParameter(app, doc);
                }
                else
                {
                    staticScheduleExists = false; // Default to false if service doesn't support it
                }

                // ModelName is the document title from the document service and is set only on
                // this success path. Failure responses leave it at its default.
                return new CheckSchedulesExistResponse
                {
                    Success = true,
                    MultiRetrieveScheduleExists = multiRetrieveScheduleExists,
                    StaticScheduleExists = staticScheduleExists,
                    ModelName = _documentService.GetDocumentTitle(doc),
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new CheckSchedulesExistResponse
                {
                    Success = false,
                    MultiRetrieveScheduleExists = false,
                    StaticScheduleExists = false,
                    ErrorMessage = ex.Message
                };
            }
        }
    }
}
