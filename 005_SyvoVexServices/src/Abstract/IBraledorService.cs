using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;

namespace SyvoVex.Services.Abstract
{
    public interface IBraledorService
    {
        string Email { get; }
        string Name { get; }
        string Roles { get; }
        string UserType { get; }
        long? UserId { get; }

        void AddFiles(long projectId, string projectName, IEnumerable<FileViewModel> files,
            CancellationToken cancellationToken = default(CancellationToken));

        void CreateProject();

        /// <summary>
        /// Creates a note on the server
        /// </summary>
        /// <param name="projectId">The project to create the note on.</param>
        /// <param name="content">The text of the note</param>
        /// <returns>Did the post succeed</returns>
        bool CreateProjectNote(long? projectId, string content);

        /// <summary>
        /// Creates a revit parameter on the server
        /// </summary>
        /// <param name="revitParameterModel">The revit parameter model to create on the server.</param>
        /// <returns>Did the post succeed</returns>
        bool CreateRevitParameter(RevitParameterModel revitParameterModel);

        /// <summary>
        /// Deletes a revit parameter on the server
        /// </summary>
        /// <param name="projectId">The project we will delete the revit parameter for.</param>
        /// <param name="id">The revit parameter we will delete on the server.</param>
        /// <returns>Did the post succeed</returns>
        bool DeleteRevitParameter(int projectId, int id);

        /// <summary>
        /// Gets the current version from the server
        /// </summary>
        /// <returns>The versions found by the web service</returns>
        List<VersionViewModel> GetCurrentVersion();

        List<OpeningViewModel> GetExistingOpenings(ProjectModel project);

        /// <summary>
        /// Gets projects from the web service
        /// </summary>
        /// <returns>A list of ProjectModel</returns>
        List<ProjectModel> GetProjects();

        ProjectDetailsModel GetProjectDetails(long projectId);

        /// <summary>
        /// Call the webservice to get public files.
        /// </summary>
        /// <param name="projectId">the selected project's Id to filter files</param>
        /// <returns>the list of Public files</returns>
        List<BraledorFileModel> GetPublicFiles(long? projectId);

        string GetRetrievalFileSasUrl(long projectId, long id);

        /// <summary>
        /// Gets a list of all the revit parameters for a project.
        /// </summary>
        /// <param name="projectId">The project we will get the revit parameters for.</param>
        /// <returns>A list of Revit Parameter Models</returns>
        List<RevitParameterModel> GetRevitParameters(int projectId);

        /// <summary>
        /// Call the webservice to get the Revitretrieval files.
        /// </summary>
        /// <param name="projectId">the selected project's Id to filter files</param>
        /// <returns>the list of Revit retrieval files</returns>
        List<BraledorFileModel> GetRevitRetrievalFiles(long? projectId);

        bool IsSignedIn();
        bool IsRevitPremium();

        // Application-level Logging
        void Log(string errorMessage);

        void Log(string errorMessage, string description, string email);

        bool CreateSupportTicket(string errorMessage, string description, string email);

        // Command-level Logging
        void LogCommandStartExecutionMetric(string commandName);

        void LogCommandDurationMetric(string commandName, long projectId = 0);

        void LogReportClickMetric(string tool, long projectId = 0);

        void LogReviewClickMetric(string tool, long projectId = 0);

        //  Plugin-level Logging
        void LogPluginStartupMetric();

        void LogPluginLoadTimeMetric(long loadTimeMs);

        void LogPluginUnloadTimeMetric(long unloadTimeMs);
        void LogLoginResultMetric(bool success, string failureReason = null);

        void LogSignOutMetric();

        // Behavior / Troubleshooting Logging
        void LogWizardCancelledMetric(string wizardName, string currentStep, long projectId = 0);
        void LogCommandFailureMetric(string commandName, Exception ex, long projectId = 0);
        void LogStepSkippedMetric(string wizardName, string skippedStep, long projectId = 0);
        void LogFeatureUsedMetric(string featureName, object payload = null, long projectId = 0);

        void Login();
        void LoginWithRefreshTokenOnly();
        bool IsAccessTokenExpired();
        Action LoginCallback { get; set; }
        void LogMetric(BaseMetricLogItemViewModel metric);
        List<AdvRetrieveHardwareProduct> ParseHardwareProducts (string productsStr);
        void ResetToken();
        void ResetLoginData();
        bool SetHasUsedRevit(long projectId);
        void Signout();
        void SilentLogin();
        void UpdateImportOpeningFileRecord(long projectId, BraledorFileModel file);

        /// <summary>
        /// Updates the revit parameter on the server
        /// </summary>
        /// <param name="revitParameterModel">The revit parameter model to update on the server.</param>
        /// <returns>Did the post succeed</returns>
        bool UpdateRevitParameter(RevitParameterModel revitParameterModel);
    }
}
