/*
 * Declares the asynchronous request and response contract behind the advanced retrieve feature, so
 * callers can depend on it instead of a concrete provider. Each operation takes one request DTO
 * and returns a task of its matching response DTO. The operations cover reading projects, phases,
 * phase filters, schedules and parameters, checking for and creating the Braledor parameter,
 * counting openings, running the retrieve itself, and storing preferences and settings.
 */
using System.Threading;
using System.Threading.Tasks;

using Braledor.Services.AdvancedRetrieve.DTOs;

namespace Braledor.Services.AdvancedRetrieve.DataProviders
{
    public interface IAdvancedRetrieveDataProvider
    {
        /// <summary>
        /// Every method's cancellationToken defaults to default(CancellationToken), which equals
        /// CancellationToken.None, so callers may omit it.
        /// </summary>
        Task<GetProjectsResponse> GetProjectsAsync(GetProjectsRequest request, CancellationToken cancellationToken = default);
        Task<GetPhasesResponse> GetPhasesAsync(GetPhasesRequest request, CancellationToken cancellationToken = default);
        Task<GetPhaseFiltersResponse> GetPhaseFiltersAsync(GetPhaseFiltersRequest request, CancellationToken cancellationToken = default);
        Task<GetSchedulesResponse> GetSchedulesAsync(GetSchedulesRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// The Check methods return a response DTO, not a bare bool, so any answer stays inside its
        /// response type.
        /// </summary>
        Task<CheckSchedulesExistResponse> CheckSchedulesExistAsync(CheckSchedulesExistRequest request, CancellationToken cancellationToken = default);
        Task<GetAllParametersResponse> GetAllParametersAsync(GetAllParametersRequest request, CancellationToken cancellationToken = default);
        Task<GetGroupedParametersResponse> GetGroupedParametersAsync(GetGroupedParametersRequest request, CancellationToken cancellationToken = default);
        Task<GetBraledorDataOptionsResponse> GetBraledorDataOptionsAsync(GetBraledorDataOptionsRequest request, CancellationToken cancellationToken = default);
        Task<CheckBraledorParameterExistsResponse> CheckBraledorParameterExistsAsync(CheckBraledorParameterExistsRequest request, CancellationToken cancellationToken = default);
        Task<CreateBraledorParameterResponse> CreateBraledorParameterAsync(CreateBraledorParameterRequest request, CancellationToken cancellationToken = default);
        Task<GetOpeningsCountResponse> GetOpeningsCountAsync(GetOpeningsCountRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Runs the retrieve; the preceding queries supply projects, phases, schedules and
        /// parameters that can fill its request.
        /// </summary>
        Task<RetrieveResponse> RetrieveAsync(RetrieveRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Preferences and settings each come as a save and load or get pair, with separate request
        /// and response types per direction.
        /// </summary>
        Task<SavePreferencesResponse> SavePreferencesAsync(SavePreferencesRequest request, CancellationToken cancellationToken = default);
        Task<LoadPreferencesResponse> LoadPreferencesAsync(LoadPreferencesRequest request, CancellationToken cancellationToken = default);
        Task<GetSettingsResponse> GetSettingsAsync(GetSettingsRequest request, CancellationToken cancellationToken = default);
        Task<SaveSettingsResponse> SaveSettingsAsync(SaveSettingsRequest request, CancellationToken cancellationToken = default);
    }
}
