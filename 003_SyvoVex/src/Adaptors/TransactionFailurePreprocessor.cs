/*
 * Holds a Revit IFailuresPreprocessor so it can pass through ITransactionFailurePreprocessor and
 * be unwrapped by TransactionFailureHandlingOptions.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Adaptors
{
    internal class TransactionFailurePreprocessor : ITransactionFailurePreprocessor
    {
        private readonly IFailuresPreprocessor _failuresPreprocessor;

        public IFailuresPreprocessor Preprocessor 
        { 
            get 
            { 
                return _failuresPreprocessor; 
            } 
        }

        public TransactionFailurePreprocessor(IFailuresPreprocessor failuresPreprocessor)
        {
            // Stored as given, without a null check.
            _failuresPreprocessor = failuresPreprocessor;
        }
    }
}
