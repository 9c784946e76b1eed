/*
 * Turns calls on the injected IBraledorService into response objects for the project list and for
 * a per-project data-freshness warning. Both public methods catch every exception, log it through
 * LoggerService and return a response with Success false instead of throwing. The warning path
 * reads the project's retrieval files and its public files, takes the newest CreatedOn of each,
 * and picks one warning type by comparing those two dates. It runs IsOlder first and
 * IsDifferenceMoreThan14Days second, and that order decides which warning wins.
 */
using Braledor.Services.AdvancedRetrieve.DTOs;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SyvoVex.External
{
    public class BraledorServiceHelper
    {
        /// <summary>
        /// Set once in the constructor and never reassigned, so the methods below call it without
        /// null checks.
        /// </summary>
        private readonly IBraledorService _braledorService;

        public BraledorServiceHelper(IBraledorService braledorService)
        {
            // A null service is rejected when the helper is built, so the problem shows up at
            // construction rather than as a NullReferenceException inside a later call.
            _braledorService = braledorService ?? throw new ArgumentNullException(nameof(braledorService));
        }

        /// <summary>
        /// Maps each service project to a BraledorProject, turning its Id into a string. A null
        /// project list gives an empty list with Success true, not an error. LastSelectedProjectId
        /// is set to empty on both the success and failure paths.
        /// </summary>
        public GetProjectsResponse GetProjects()
        {
            try
            {
                var projects = _braledorService.GetProjects();
                var braledorProjects = new List<BraledorProject>();

                if (projects != null)
                {
                    foreach (var project in projects)
                    {
                        braledorProjects.Add(new BraledorProject
                        {
                            Id = project.Id.ToString(),
                            Name = project.Name
                        });
                    }
                }

                return new GetProjectsResponse
                {
                    Success = true,
                    Projects = braledorProjects,
                    LastSelectedProjectId = string.Empty,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                // The error message puts a fixed prefix before the exception text, unlike the
                // warnings method below, which returns ex.Message alone.
                return new GetProjectsResponse
                {
                    Success = false,
                    Projects = new List<BraledorProject>(),
                    LastSelectedProjectId = string.Empty,
                    ErrorMessage = $"Error getting projects: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Returns one warning type. NoDataAvailable is returned when there are no retrieval files.
        /// DataUnderReview is returned when the newest retrieval date is earlier than the newest
        /// shared export date. DataOutOfDate is returned when the two dates are more than 14 days
        /// apart otherwise. None covers every remaining case, including a missing date. Invalid
        /// input and exceptions give Success false with an empty ProjectWarning.
        /// </summary>
        public async Task<GetProjectWarningsResponse> GetProjectWarningsAsync(GetProjectWarningsRequest request)
        {
            try
            {
                // A null request or an empty id is rejected before parsing, with Success false
                // rather than an exception.
                if (request == null || string.IsNullOrEmpty(request.ProjectId))
                {
                    LoggerService.LogInfo("GetProjectWarnings: Invalid request - ProjectId is null or empty");
                    return new GetProjectWarningsResponse
                    {
                        Success = false,
                        Warning = new ProjectWarning(),
                        ErrorMessage = "ProjectId is required"
                    };
                }

                // Convert string ProjectId to int for internal processing
                if (!int.TryParse(request.ProjectId, out int projectId))
                {
                    // Ids that are not whole numbers, such as "12a", end here. The id arrives as a
                    // string, like the ones GetProjects hands out, but the service calls below
                    // need an int.
                    LoggerService.LogInfo($"GetProjectWarnings: Invalid ProjectId format: {request.ProjectId}");
                    return new GetProjectWarningsResponse
                    {
                        Success = false,
                        Warning = new ProjectWarning(),
                        ErrorMessage = "ProjectId must be a valid integer"
                    };
                }

                LoggerService.LogInfo($"GetProjectWarnings: Processing request for ProjectId: {projectId}");

                // Get retrieval files for the project to check data under review
                var retriavalFiles = _braledorService.GetRevitRetrievalFiles(projectId);

                // A null or empty file list counts as a successful call with the NoDataAvailable
                // warning, not as an error. No dates are set on that warning.
                if (retriavalFiles == null || !retriavalFiles.Any())
                {
                    LoggerService.LogInfo($"GetProjectWarnings: No retrieval files found for ProjectId: {projectId}");
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning
                        {
                            WarningType = ProjectWarningType.NoDataAvailable,
                        },
                        ErrorMessage = string.Empty
                    };
                }

                // Find the latest CreatedOn date from retrieval files
                var latestDataProvidedDate = retriavalFiles.OrderBy(item => item.CreatedOn).LastOrDefault()?.CreatedOn;

                // The logged value is the newest CreatedOn among the retrieval files, found by
                // sorting ascending and taking the last element.
                LoggerService.LogInfo($"GetProjectWarnings: Latest data provided date: {latestDataProvidedDate}");

                // Pattern to identify Revit export files
                var regex = new Regex(@"^[R,r]evit\d*\d*_[E,e]xport");

                // Get public files to check for share-status
                var publicFiles = _braledorService.GetPublicFiles(projectId);
                // Only public files whose non-empty name matches the export pattern count. Null
                // entries and unnamed files are dropped before the regex runs. If the list is null
                // or nothing matches, lastSharedDate is null, both date checks below return false,
                // and the result is None.
                var lastSharedDate = publicFiles?
                    .Where(f => f is not null && !string.IsNullOrEmpty(f.Name) && regex.IsMatch(f.Name!))
                    .OrderBy(file => file.CreatedOn)
                    .LastOrDefault()?.CreatedOn;

                LoggerService.LogInfo($"GetProjectWarnings: Last shared date: {lastSharedDate}");

                // Check for DataUnderReview first (priority)
                if (IsOlder(latestDataProvidedDate, lastSharedDate))
                {
                    // Reached when the newest retrieval date is strictly earlier than the newest
                    // shared export, for example retrieval on day 3 and share on day 10. Both
                    // dates are returned to the caller.
                    LoggerService.LogInfo("GetProjectWarnings: Data under review warning");
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning
                        {
                            WarningType = ProjectWarningType.DataUnderReview,
                            LastSharedDate = lastSharedDate,
                            InitialProvidedDate = latestDataProvidedDate
                        },
                        ErrorMessage = string.Empty
                    };
                }

                // Check for DataOutOfDate second
                if (IsDifferenceMoreThan14Days(latestDataProvidedDate, lastSharedDate))
                {
                    // Reached only when the retrieval date is not earlier than the share date, so
                    // here the retrieval is more than 14 days newer. Retrieval on day 20 and share
                    // on day 5 at the same time of day is 15 days and gives DataOutOfDate. A gap
                    // of exactly 14 days gives None.
                    LoggerService.LogInfo("GetProjectWarnings: Data out of date warning");
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning
                        {
                            WarningType = ProjectWarningType.DataOutOfDate,
                            LastSharedDate = lastSharedDate,
                            InitialProvidedDate = latestDataProvidedDate
                        },
                        ErrorMessage = string.Empty
                    };
                }

                // No warning - data is current
                LoggerService.LogInfo("GetProjectWarnings: No warning");
                return new GetProjectWarningsResponse
                {
                    Success = true,
                    Warning = new ProjectWarning
                    {
                        WarningType = ProjectWarningType.None
                    },
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetProjectWarningsResponse
                {
                    Success = false,
                    Warning = new ProjectWarning(),
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Compares the absolute gap in fractional days, so argument order does not matter. A gap
        /// of 14.5 days counts, but exactly 14.0 does not. A missing date on either side returns
        /// false.
        /// </summary>
        private bool IsDifferenceMoreThan14Days(DateTime? date1, DateTime? date2)
        {
            if (!date1.HasValue || !date2.HasValue)
                return false;

            var difference = Math.Abs((date1.Value - date2.Value).TotalDays);
            return difference > 14;
        }

        /// <summary>
        /// True only when both dates exist and the first is strictly earlier. Equal dates return
        /// false, so a share at the same moment as the retrieval raises no DataUnderReview warning.
        /// </summary>
        private bool IsOlder(System.DateTime? date1, DateTime? date2)
        {
            if (!date1.HasValue || !date2.HasValue)
                return false;

            return date1.Value < date2.Value;
        }
    }
}
