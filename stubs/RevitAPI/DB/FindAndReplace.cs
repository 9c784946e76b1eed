// Stand-in for Revit's API (Autodesk.Revit.DB.TransactionGroup): transactions committed inside a started group
// are kept or undone together when the group is committed or rolled back (or disposed unfinished); the document's
// categories (Settings.Categories) enumerated.
using System;
using System.Collections;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document, string name) { _document = document ?? throw new ArgumentNullException(nameof(document)); }

        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction group has already been started.");
            if (_document.IsModifiable) throw new Exceptions.InvalidOperationException("A transaction group cannot start inside an open transaction.");
            _document.OpenScope();
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(true);
        public TransactionStatus RollBack() => End(false);

        private TransactionStatus End(bool keep)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction group has not been started.");
            _document.CloseScope(keep);
            return _status = keep ? TransactionStatus.Committed : TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    public partial class Categories : IEnumerable
    {
        /// <summary>The categories of the document's elements.</summary>
        public IEnumerator GetEnumerator() => _document.Elements.Select(e => e.Category).Where(c => c != null).Distinct().GetEnumerator();
    }
}
