/*
 * Wraps a Revit Transaction for ITransaction. It can also attach a failure preprocessor that turns
 * any reported failure into a rollback. Callers construct it, may attach failure handling, call
 * Start, then Commit or RollBack, and finally Dispose. Failure text reaches callers through
 * FailureOccured, relayed from the nested preprocessor.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Adaptors.DB
{
    internal sealed class TransactionAdaptor : ITransaction
    {
        public delegate void RollBackAllPreprocessorHandler(string message);

        private readonly Transaction _revitTransaction;

        public event PreprocessorHandler FailureOccured;

        public TransactionAdaptor(Document document, string message)
        {
            _revitTransaction = new Transaction(document, message);
        }
        
        public void Commit()
        {
            _revitTransaction.Commit();
        }

        public void Dispose()
        {
            _revitTransaction.Dispose();
        }

        public void RollBack()
        {
            _revitTransaction.RollBack();
        }

        public void Start()
        {
            _revitTransaction.Start();
        }

        public void StartRollBackAllFailures()
        {
            // The preprocessor is added to the transaction's current options, and those options
            // are then written back with SetFailureHandlingOptions.
            FailureHandlingOptions failureHandling = _revitTransaction.GetFailureHandlingOptions();
            
            var rollbackPreprocessor = new RollBackAllPreprocessor();
            // Forwards the joined failure text to this adaptor's own subscribers. The
            // null-conditional call lets that event have no subscribers.
            rollbackPreprocessor.FailureOccured += message => FailureOccured?.Invoke(message);
            failureHandling.SetFailuresPreprocessor(rollbackPreprocessor);

            _revitTransaction.SetFailureHandlingOptions(failureHandling);
        }

        public void Commit(ITransactionFailureHandlingOptions options)
        {
            throw new System.NotImplementedException();
        }

        public ITransactionFailureHandlingOptions GetFailureHandlingOptions()
        {
            return new TransactionFailureHandlingOptions(_revitTransaction.GetFailureHandlingOptions());
        }

        public void SetFailureHandlingOptions(ITransactionFailureHandlingOptions options)
        {
            // Options must be a TransactionFailureHandlingOptions, such as one obtained from
            // GetFailureHandlingOptions.
            var transactionOptions = options as TransactionFailureHandlingOptions;

            _revitTransaction.SetFailureHandlingOptions(transactionOptions.Options);
        }

        private sealed class RollBackAllPreprocessor : IFailuresPreprocessor
        {
            public event RollBackAllPreprocessorHandler FailureOccured;

            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                var messages = failuresAccessor.GetFailureMessages();
                if (messages.Any())
                {
                    // Each failure becomes one line of the form "definition id - description". The
                    // event is raised without a null check; this works because
                    // StartRollBackAllFailures subscribes before it attaches this preprocessor.
                    FailureOccured(string.Join(Environment.NewLine, messages.Select(f => f.GetFailureDefinitionId() + " - " + f.GetDescriptionText())));

                    // Any message, warning or error, rolls back the whole transaction. With no
                    // messages, Revit continues normally.
                    return FailureProcessingResult.ProceedWithRollBack;
                }

                return FailureProcessingResult.Continue;
            }
        }
    }
}
