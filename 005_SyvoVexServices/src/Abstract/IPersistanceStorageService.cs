/*
 * Contract for persisting a project's schedule selections, hardware set parameter and
 * intro-message flag.
 */
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Services.Abstract
{
    public interface IPersistanceStorageService
    {
        IApplication Application { get; set; }
        /// <summary>
        /// Callers supply the preprocessor that handles transaction failures during the save.
        /// </summary>
        void Save(
            long projectId, 
            string[] scheduleIds, 
            string hardwareSetParameterId, 
            bool doNotShowIntroMessage,
            ITransactionFailurePreprocessor preprocessor);
    }
}
