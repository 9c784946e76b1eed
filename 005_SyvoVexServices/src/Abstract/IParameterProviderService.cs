using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Services.Abstract
{
    public interface IParameterProviderService
    {
        /// <summary>
        /// Check if all realy necessary parameters for work with openings are exists
        /// </summary>
        /// <param name="document">Current document</param>
        /// <param name="handler">Failure preprocessor for transaction</param>
        /// <returns>True - if all is exists, False - if necessery parameter missed</returns>
        bool CheckZenvatroParameterExists(IDocument document, PreprocessorHandler handler);
    }
}
