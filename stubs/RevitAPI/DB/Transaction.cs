// Stand-in for Revit's API (transactions and failure handling): a transaction makes the document
// modifiable; committing keeps its changes, rolling back (or disposing it unfinished) undoes them.
// Warnings posted while it is open (Document.PostFailure) go to its failures preprocessor at commit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }
    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public partial class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal bool ClearAfterRollback { get; private set; }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        public IFailuresPreprocessor GetFailuresPreprocessor() => Preprocessor;
        public FailureHandlingOptions SetClearAfterRollback(bool clear) { ClearAfterRollback = clear; return this; }
        public bool GetClearAfterRollback() => ClearAfterRollback;
    }

    public partial class FailureMessageAccessor
    {
        internal FailureMessageAccessor(string description, FailureSeverity severity) { Description = description; Severity = severity; }
        internal string Description { get; }
        internal FailureSeverity Severity { get; }
        public string GetDescriptionText() => Description;
        public FailureDefinitionId GetFailureDefinitionId() => new FailureDefinitionId(Description);
        public FailureSeverity GetSeverity() => Severity;
    }

    public partial class FailureDefinitionId
    {
        /// <summary>
        /// The Guid here is the MD5 hash of the description text, so two messages with the same
        /// text share an id, unlike Revit, where the id comes from a registered failure definition.
        /// </summary>
        internal FailureDefinitionId(string description) { Guid = new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(description ?? ""))); }
        public Guid Guid { get; }
    }

    public partial class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;
        internal FailuresAccessor(Document document, List<FailureMessageAccessor> messages) { Document = document; _messages = messages; }
        internal Document Document { get; }
        public Document GetDocument() => Document;
        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
        public FailureSeverity GetSeverity() => _messages.Count == 0 ? FailureSeverity.None : _messages.Max(m => m.Severity);
        public void DeleteWarning(FailureMessageAccessor message) { if (message.Severity == FailureSeverity.Warning) _messages.Remove(message); }
        public void DeleteAllWarnings() => _messages.RemoveAll(m => m.Severity == FailureSeverity.Warning);
        public string GetTransactionName() => Document.CurrentTransactionName;
    }

    public partial class Document
    {
        private readonly List<FailureMessageAccessor> _failures = new List<FailureMessageAccessor>();
        internal string CurrentTransactionName { get; set; }

        /// <summary>Stand-in only: posts a warning or an error to the open transaction.</summary>
        public void PostFailure(string description, FailureSeverity severity = FailureSeverity.Warning)
        {
            if (!IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            _failures.Add(new FailureMessageAccessor(description, severity));
        }

        /// <summary>Hands the posted failures to the preprocessor; true when the transaction may commit.</summary>
        internal bool ProcessFailures(IFailuresPreprocessor preprocessor)
        {
            PostDuplicateValueWarnings();
            if (_failures.Count == 0) return true;
            var accessor = new FailuresAccessor(this, _failures);
            var result = preprocessor?.PreprocessFailures(accessor) ?? FailureProcessingResult.Continue;
            bool errors = _failures.Any(f => f.Severity >= FailureSeverity.Error);
            _failures.Clear();
            return result != FailureProcessingResult.ProceedWithRollBack && !errors;
        }
    }

    public partial class Transaction : IDisposable
    {
        private readonly Document _document;
        private FailureHandlingOptions _options = new FailureHandlingOptions();
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document document) : this(document, null) { }
        public Transaction(Document document, string name) { _document = document ?? throw new ArgumentNullException(nameof(document)); Name = name; }

        public string Name { get; private set; }
        /// <summary>
        /// IsValidObject is fixed at true in this stub, unlike Revit, where it turns false once the
        /// transaction has been disposed.
        /// </summary>
        public bool IsValidObject => true;
        public bool HasStarted() => _status == TransactionStatus.Started;
        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;
        public TransactionStatus GetStatus() => _status;
        public FailureHandlingOptions GetFailureHandlingOptions() => _options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _options = options;
        public void SetName(string name) => Name = name;

        public TransactionStatus Start(string name) { Name = name; return Start(); }

        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            if (_document.IsModifiable) throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted while another transaction is open.");
            if (_document.IsReadOnly) throw new Exceptions.InvalidOperationException("The document is read-only.");
            if (string.IsNullOrEmpty(Name)) throw new Exceptions.InvalidOperationException("The transaction has no name.");
            _document.OpenScope();
            _document.OpenTransactions++;
            _document.CurrentTransactionName = Name;
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            bool keep = _document.ProcessFailures(_options.Preprocessor);
            End(keep);
            return _status = keep ? TransactionStatus.Committed : TransactionStatus.RolledBack;
        }

        public TransactionStatus Commit(FailureHandlingOptions options) { _options = options; return Commit(); }
        public TransactionStatus RollBack(FailureHandlingOptions options) { _options = options; return RollBack(); }

        public TransactionStatus RollBack()
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            _document.ProcessFailures(null);
            End(false);
            return _status = TransactionStatus.RolledBack;
        }

        private void End(bool keep)
        {
            _document.OpenTransactions--;
            _document.CloseScope(keep);
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    /// <summary>A nested scope inside an open transaction: its changes pass to the transaction or are undone.</summary>
    public partial class SubTransaction : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public SubTransaction(Document document) { _document = document ?? throw new ArgumentNullException(nameof(document)); }

        public bool HasStarted() => _status == TransactionStatus.Started;
        public TransactionStatus GetStatus() => _status;

        /// <summary>
        /// A second Start on a sub-transaction that is already started is not refused in this stub
        /// and opens one more scope, whereas Revit throws an InvalidOperationException for it.
        /// </summary>
        public TransactionStatus Start()
        {
            if (!_document.IsModifiable) throw new Exceptions.InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            _document.OpenScope();
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(true);
        public TransactionStatus RollBack() => End(false);

        private TransactionStatus End(bool keep)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            _document.CloseScope(keep);
            return _status = keep ? TransactionStatus.Committed : TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }
}
