/*
 * Carries Revit FailureHandlingOptions through the ITransactionFailureHandlingOptions interface.
 * TransactionAdaptor unwraps them again through Options.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Adaptors.DB
{
    internal class TransactionFailureHandlingOptions : ITransactionFailureHandlingOptions
    {
        private readonly FailureHandlingOptions _options;

        public FailureHandlingOptions Options 
        { 
            get 
            { 
                return _options; 
            } 
        }

        public TransactionFailureHandlingOptions(FailureHandlingOptions options)
        {
            _options = options;
        }

        public ITransactionFailureHandlingOptions SetFailuresPreprocessor(ITransactionFailurePreprocessor preprocessor)
        {
            // The preprocessor must be a TransactionFailurePreprocessor, because its Revit
            // preprocessor is the one that gets installed.
            var transactionOptions = preprocessor as TransactionFailurePreprocessor;
            
            FailureHandlingOptions updatedOptions = _options.SetFailuresPreprocessor(transactionOptions.Preprocessor);

            // Wraps the options Revit returns in a new object. Pass that object to
            // ITransaction.SetFailureHandlingOptions to apply it.
            return new TransactionFailureHandlingOptions(updatedOptions);
        }
    }
}
