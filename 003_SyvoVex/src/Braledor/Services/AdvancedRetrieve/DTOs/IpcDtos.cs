using System.Collections.Generic;

namespace Braledor.Services.AdvancedRetrieve.DTOs
{
    // The IPC handler's DTOs that its requests and responses name and no other file holds.

    /// <summary>A Braledor project as the IPC client lists it.</summary>
    public class BraledorProject
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>A parameter of the Revit model (its parameter element's unique id), in a schedule when ScheduleId is set.</summary>
    public class RevitParameter
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string ScheduleId { get; set; } = string.Empty;
    }

    /// <summary>A phase of the Revit model.</summary>
    public class RevitPhase
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>A phase filter of the Revit model.</summary>
    public class RevitPhaseFilter
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>A door schedule of the Revit model.</summary>
    public class RevitSchedule
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public bool IsOnSheet { get; set; }
    }

    /// <summary>A Braledor data option (a parameter that Advanced Retrieve can fill).</summary>
    public class BraledorDataOption
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    public class GetAllParametersResponse
    {
        public bool Success { get; set; }
        public List<RevitParameter> Parameters { get; set; } = new List<RevitParameter>();
        public string ErrorMessage { get; set; } = string.Empty;
    }

    public class GetGroupedParametersResponse
    {
        public bool Success { get; set; }
        public List<RevitParameterGroup> ParameterGroups { get; set; } = new List<RevitParameterGroup>();
        public string ErrorMessage { get; set; } = string.Empty;
    }

    public class CheckBraledorParameterExistsResponse
    {
        public bool Success { get; set; }
        public bool Exists { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }

    public class GetOpeningsCountResponse
    {
        public bool Success { get; set; }
        public int OpeningsCount { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }

    public class LoadPreferencesResponse
    {
        public bool Success { get; set; }
        public AdvancedRetrieveConfig Config { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
