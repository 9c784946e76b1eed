using System;
using System.Collections.Generic;

namespace Braledor.Services.AdvancedRetrieve.DTOs
{
    // ==================== Braledor Projects ====================

    /// <summary>
    /// Request to get Braledor projects.
    /// </summary>
    public class GetProjectsRequest
    {
        public string SearchText { get; set; } = string.Empty;
    }

    /// <summary>
    /// Response with Braledor projects.
    /// </summary>
    public class GetProjectsResponse
    {
        public bool Success { get; set; }

        public List<BraledorProject> Projects { get; set; } = new List<BraledorProject>();
        public string LastSelectedProjectId { get; set; } = string.Empty;

        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents a project warning.
    /// </summary>
    public class ProjectWarning
    {
        public DateTime? LastSharedDate { get; set; }
        public DateTime? InitialProvidedDate { get; set; }

        public ProjectWarningType WarningType { get; set; } = ProjectWarningType.None;
    }

    /// <summary>
    /// Request to get project warnings.
    /// </summary>
    public class GetProjectWarningsRequest
    {
        public string ProjectId { get; set; } = string.Empty;
    }

    /// <summary>
    /// Response with project warnings.
    /// </summary>
    public class GetProjectWarningsResponse
    {
        public bool Success { get; set; }

        public ProjectWarning Warning { get; set; } = new ProjectWarning();

        public string ErrorMessage { get; set; } = string.Empty;
    }

    // ==================== Retrieve Options ====================

    /// <summary>
    /// Retrieve options.
    /// </summary>
    public class RetrieveOptions
    {
        public bool MultiRetrieve { get; set; }
        public bool StaticSchedule { get; set; }
        public bool SingleRetrieve { get; set; }
    }

    // ==================== Phases ====================

    /// <summary>
    /// Request to get Revit phases.
    /// </summary>
    public class GetPhasesRequest
    {
    }

    /// <summary>
    /// Response with Revit phases.
    /// </summary>
    public class GetPhasesResponse
    {
        public bool Success { get; set; }

        public List<RevitPhase> Phases { get; set; } = new List<RevitPhase>();

        public string ErrorMessage { get; set; } = string.Empty;
    }

    // ==================== Phase Filters ====================

    /// <summary>
    /// Request to get Revit phase filters.
    /// </summary>
    public class GetPhaseFiltersRequest
    {
    }

    /// <summary>
    /// Response with Revit phase filters.
    /// </summary>
    public class GetPhaseFiltersResponse
    {
        public bool Success { get; set; }

        public List<RevitPhaseFilter> PhaseFilters { get; set; } = new List<RevitPhaseFilter>();

        public string ErrorMessage { get; set; } = string.Empty;
    }

    // ==================== Advanced Retrieve Schedules ====================

    /// <summary>
    /// Abstracted model for Multi-Retrieve schedule configuration.
    /// </summary>
    public class MultiRetrieveScheduleConfig
    {
        /// <summary>
        /// List of selected schedule IDs.
        /// </summary>
        public List<string> SelectedScheduleIds { get; set; } = new List<string>();

        /// <summary>
        /// Name of the Multi-Retrieve schedule.
        /// </summary>
        public string ScheduleName { get; set; } = string.Empty;

        /// <summary>
        /// If it should update previously created schedules with the same name.
        /// </summary>
        public bool UpdatePreviouslyCreated { get; set; }

        /// <summary>
        /// Id of the phase to use for Multi-Retrieve schedules.
        /// </summary>
        public string PhaseId { get; set; } = string.Empty;

        /// <summary>
        /// Name of the phase to use for Multi-Retrieve schedules.
        /// </summary>
        public string PhaseName { get; set; } = string.Empty;

        /// <summary>
        /// Id of the phase filter to use for Multi-Retrieve schedules.
        /// </summary>
        public string PhaseFilterId { get; set; } = string.Empty;

        /// <summary>
        /// Name of the phase filter to use for Multi-Retrieve schedules.
        /// </summary>
        public string PhaseFilterName { get; set; } = string.Empty;

        /// <summary>
        /// If the user has interacted with this section (to prevent default selection override).
        /// </summary>
        public bool Interacted { get; set; } = false;

        /// <summary>
        /// Count of error in this retrieve.
        /// </summary>
        public int ErrorCount { get; set; } = 0;
    }

    /// <summary>
    /// Abstracted model for Static Schedule configuration.
    /// </summary>
    public class StaticScheduleConfig
    {
        /// <summary>
        /// Name of the Static schedule.
        /// </summary>
        public string ScheduleName { get; set; } = string.Empty;

        /// <summary>
        /// Name of the parameter to be updated by the Static schedule.
        /// </summary>
        public string ParameterName { get; set; } = string.Empty;

        /// <summary>
        /// If it should update previously created schedules with the same name and parameter name.
        /// </summary>
        public bool UpdatePreviouslyCreated { get; set; }

        /// <summary>
        /// If the user has interacted with this section (to prevent default selection override).
        /// </summary>
        public bool Interacted { get; set; } = false;

        /// <summary>
        /// Count of error in this retrieve.
        /// </summary>
        public int ErrorCount { get; set; } = 0;
    }

    /// <summary>
    /// Represents a group of schedules with a common prefix.
    /// </summary>
    public class RevitScheduleGroup
    {
        public string GroupName { get; set; } = string.Empty;
        public List<RevitSchedule> Schedules { get; set; } = new List<RevitSchedule>();
    }

    /// <summary>
    /// Request to get schedules from Revit model.
    /// </summary>
    public class GetSchedulesRequest
    {
    }

    /// <summary>
    /// Response with schedules from Revit model.
    /// </summary>
    public class GetSchedulesResponse
    {
        public bool Success { get; set; }
        public List<RevitScheduleGroup> ScheduleGroups { get; set; } = new List<RevitScheduleGroup>();
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Request to check if schedules exist.
    /// </summary>
    public class CheckSchedulesExistRequest
    {
    }

    /// <summary>
    /// Response with information about existing schedules.
    /// </summary>
    public class CheckSchedulesExistResponse
    {
        public bool MultiRetrieveScheduleExists { get; set; }
        public bool StaticScheduleExists { get; set; }
        public bool Success { get; set; }
        public string MultiRetrieveScheduleName { get; set; } = string.Empty;
        public string StaticScheduleName { get; set; } = string.Empty;
        public string StaticScheduleParameterName { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Configuration for Single Retrieve schedules.
    /// </summary>
    public class SingleRetrieveScheduleConfig
    {
        /// <summary>
        /// List of selected schedule IDs.
        /// </summary>
        public List<string> SelectedScheduleIds { get; set; } = new List<string>();

        /// <summary>
        /// If the user has interacted with this section (to prevent default selection override).
        /// </summary>
        public bool Interacted { get; set; } = false;

        /// <summary>
        /// Count of errors in this retrieve.
        /// </summary>
        public int ErrorCount { get; set; } = 0;
    }

    // ==================== Advanced Retrieve Data ====================

    /// <summary>
    /// Group of RevitParameters filtered only for method categories.
    /// </summary>
    public class RevitParameterGroup
    {
        public string GroupName { get; set; } = string.Empty;

        public List<RevitParameter> VisibleParameters { get; set; } 

        public List<RevitParameter> NotVisibleParameters { get; set; }

        public bool IsExpanded { get; set; } = false;
    }

    /// <summary>
    /// Request to get all parameters from Revit model.
    /// </summary>
    public class GetAllParametersRequest
    {
        /// <summary>
        /// Indicates whether to include parameters not in any schedule.
        /// </summary>
        public bool IncludeAllParameters { get; set; }

        /// <summary>
        /// Selected schedule IDs. If null, retrieves all parameters.
        /// </summary>
        public List<string> ScheduleIds { get; set; }
    }

    /// <summary>
    /// Request to get categorized parameters from Revit model.
    /// This will return grouped parameters only for Method categories.
    /// </summary>
    public class GetGroupedParametersRequest
    {
        /// <summary>
        /// Selected schedule IDs. If null, retrieves all parameters.
        /// </summary>
        public List<string> ScheduleIds { get; set; }

        /// <summary>
        /// If it returns only parameters present in schedule, or all even if not in any schedule.
        /// </summary>
        public bool IncludeAllParameters { get; set; }
    }

    /// <summary>
    /// Data type to represent Braledor's categories for available data to be retrieved.
    /// </summary>
    public class BraledorDataCategory
    {
        /// <summary>
        /// Name of the data category.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// List of data options under this category.
        /// </summary>
        public List<BraledorDataOption> Options { get; set; } = new List<BraledorDataOption>();

        /// <summary>
        /// Whether the category is predefined or custom (for UI options).
        /// </summary>
        public bool IsPredefined { get; set; } = false;
    }

    /// <summary>
    /// Request to get parameters from Revit model.
    /// </summary>
    public class GetParametersRequest
    {
        /// <summary>
        /// Selected schedule IDs. If empty, retrieves all parameters.
        /// </summary>
        public List<string> ScheduleIds { get; set; } = new List<string>();
        /// <summary>
        /// If it returns only parameters present in schedule, or all even if not in any schedule.
        /// </summary>
        public bool IncludeAllParameters { get; set; }
    }

    /// <summary>
    /// Response with parameters from Revit model.
    /// </summary>
    public class GetParametersResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// List of parameters grouped by visibility.
        /// </summary>
        public List<RevitParameterGroup> ParameterGroups { get; set; } = new List<RevitParameterGroup>();
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Request to get options for Braledor retrieves, do not return parameters.
    /// </summary>
    public class GetBraledorDataOptionsRequest
    {
    }

    /// <summary>
    /// Response to request to get options for Braledor retrieves. Response with data for UI combo box options.
    /// </summary>
    public class GetBraledorDataOptionsResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// List of data categories containing data options.
        /// </summary>
        public List<BraledorDataCategory> DataCategories { get; set; } = new List<BraledorDataCategory>();

        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Configuration for Multi-Retrieve data.
    /// </summary>
    public class MultiRetrieveDataConfig
    {
        /// <summary>
        /// Detail level for Multi-Retrieve data.
        /// </summary>
        public DetailLevel DetailLevel { get; set; }

        /// <summary>
        /// List of selected Braledor data options names to be retrieved.
        /// </summary>
        public List<BraledorDataOption> SelectedOptions { get; set; } = new List<BraledorDataOption>();

        /// <summary>
        /// If the user has interacted with this section (to prevent default selection override).
        /// </summary>
        public bool Interacted { get; set; } = false;

        /// <summary>
        /// Count of error in this retrieve.
        /// </summary>
        public int ErrorCount { get; set; } = 0;
    }

    /// <summary>
    /// Configuration for Advanced Retrieve Single Retrieve Config.
    /// </summary>
    public class SingleRetrieveDataConfig
    {
        /// <summary>
        /// The parameter selected by the Advanced Retrieve.
        /// </summary>
        public RevitParameter SelectedParameter { get; set; }

        /// <summary>
        /// If the user has interacted with this section (to prevent default selection override).
        /// </summary>
        public bool Interacted { get; set; } = false;

        /// <summary>
        /// Count of error in this retrieve.
        /// </summary>
        public int ErrorCount { get; set; } = 0;
    }
    /// <summary>
    /// Request to check existence of Braledor Parameter in Project.
    /// </summary>
    public class CheckBraledorParameterExistsRequest
    {
        public string ParameterName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Request to create an Braledor Parameter in Project.
    /// </summary>
    public class CreateBraledorParameterRequest
    {
        public string ParameterName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Response to request to create an Braledor Parameter in Project.
    /// </summary>
    public class CreateBraledorParameterResponse
    {
        public bool Success { get; set; }
        public RevitParameter CreatedParameter { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }

    // ==================== Advanced Retrieve Config ====================

    /// <summary>
    /// Configuration for Advanced Retrieve.
    /// </summary>
    public class AdvancedRetrieveConfig
    {
        public string BraledorProjectId { get; set; } = string.Empty;
        public string BraledorProjectName { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public RetrieveOptions Options { get; set; } = new RetrieveOptions();

        /// <summary>
        /// Multi-retrieve schedule configuration.
        /// </summary>
        public MultiRetrieveScheduleConfig MultiRetrieveSchedule { get; set; } = new MultiRetrieveScheduleConfig();

        /// <summary>
        /// Static schedule configuration.
        /// </summary>
        public StaticScheduleConfig StaticSchedule { get; set; } = new StaticScheduleConfig();

        /// <summary>
        /// Single retrieve schedule configuration.
        /// </summary>
        public SingleRetrieveScheduleConfig SingleRetrieveSchedule { get; set; } = new SingleRetrieveScheduleConfig();

        /// <summary>
        /// Multi-retrieve data configuration.
        /// </summary>
        public MultiRetrieveDataConfig MultiRetrieveData { get; set; } = new MultiRetrieveDataConfig();

        /// <summary>
        /// Single retrieve data configuration.
        /// </summary>
        public SingleRetrieveDataConfig SingleRetrieveData { get; set; } = new SingleRetrieveDataConfig();
    }

    // ==================== Retrieve ====================

    /// <summary>
    /// Request to start the retrieve process.
    /// </summary>
    public class RetrieveRequest
    {
        public AdvancedRetrieveConfig Config { get; set; } = new AdvancedRetrieveConfig();
    }

    /// <summary>
    /// Result of the retrieve process.
    /// </summary>
    public class RetrieveResult
    {
        public int HardwareSetsRetrieved { get; set; }
        public int OpeningsUpdated { get; set; }
        public int HardwareSetSchedulesCreated { get; set; }
        public int HardwareSetSchedulesUpdated { get; set; }
        public int MultiRetrieveSchedulesCreated { get; set; }
        public int MultiRetrieveSchedulesUpdated { get; set; }
        public int ElectrifiedHardwareSets { get; set; }
        public List<string> Failures { get; set; } = new List<string>();
    }

    /// <summary>
    /// Response to the retrieve process.
    /// </summary>
    public class RetrieveResponse
    {
        public bool Success { get; set; }
        public RetrieveResult Result { get; set; } = new RetrieveResult();
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Request to get count of openings in the retrieve process.
    /// </summary>
    public class GetOpeningsCountRequest
    {
    }

    // ==================== Advanced Retrieve Preferences ====================

    /// <summary>
    /// Request to save Advanced Retrieve preferences.
    /// </summary>
    public class SavePreferencesRequest
    {
        public AdvancedRetrieveConfig Config { get; set; } = new AdvancedRetrieveConfig();
    }

    /// <summary>
    /// Response from save preferences operation.
    /// </summary>
    public class SavePreferencesResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Request to load Advanced Retrieve preferences.
    /// </summary>
    public class LoadPreferencesRequest
    {
        public string BraledorProjectId { get; set; } = string.Empty;
    }

    // ==================== Advanced Retrieve Settings ====================

    /// <summary>
    /// Advanced Retrieve settings.
    /// </summary>
    public class AdvancedRetrieveSettings
    {
        /// <summary>
        /// Whether to use last preferences on startup.
        /// </summary>
        public bool UseSavedPreferencesOnStartup { get; set; }

        /// <summary>
        /// Whether to save preferences before retrieve.
        /// </summary>
        public bool SavePreferencesBeforeRetrieve { get; set; }
    }

    /// <summary>
    /// Request to get Advanced Retrieve settings.
    /// </summary>
    public class GetSettingsRequest
    {
    }

    /// <summary>
    /// Response with Advanced Retrieve settings.
    /// </summary>
    public class GetSettingsResponse
    {
        public bool Success { get; set; }
        public AdvancedRetrieveSettings Settings { get; set; } = new AdvancedRetrieveSettings();
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// Request to save Advanced Retrieve settings.
    /// </summary>
    public class SaveSettingsRequest
    {
        public AdvancedRetrieveSettings Settings { get; set; } = new AdvancedRetrieveSettings();
    }

    /// <summary>
    /// Response from save settings operation.
    /// </summary>
    public class SaveSettingsResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
