// Stand-in for Revit's API (Autodesk.Revit.DB.Document): an in-memory model. Changes made while
// a transaction is open are recorded so that a roll-back undoes them; a change with no open
// transaction throws, as in Revit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private static int _documents;
        private readonly SortedDictionary<long, Element> _elements = new SortedDictionary<long, Element>();
        private readonly List<List<Action>> _undoScopes = new List<List<Action>>();
        private long _nextId = 1000;

        public Document(string title = "Project1") { Title = title; UniqueKey = $"{Guid.NewGuid():D}-{++_documents}"; }

        internal string UniqueKey { get; }
        public string Title { get; set; }
        public string PathName { get; set; } = "";
        public bool IsFamilyDocument { get; set; }
        public bool IsLinked { get; set; }
        public bool IsWorkshared { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsReadOnlyFile { get; set; }
        public bool IsDetached { get; set; }
        public bool IsModelInCloud { get; set; }
        public bool IsValidObject => true;
        public bool ReactionsAreUpToDate => true;
        public bool IsModified { get; private set; }
        public bool IsModifiable => OpenTransactions > 0;
        public Guid WorksharingCentralGUID { get; set; } = Guid.Empty;

        internal int OpenTransactions { get; set; }
        internal IEnumerable<Element> Elements => _elements.Values.ToList();

        /// <summary>Stand-in only: puts an element into the model (while it is being built, or inside a transaction).</summary>
        public T Add<T>(T element) where T : Element
        {
            if (element.Document == this) return element;
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            _elements[element.Id.Value] = element;
            if (IsModifiable) Record(() => _elements.Remove(element.Id.Value));
            return element;
        }

        /// <summary>Creates an element as Revit's API calls do: only inside a transaction.</summary>
        internal T Create<T>(T element) where T : Element
        {
            if (!IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            return Add(element);
        }

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id.Value, out var e) ? e : null;
        public Element GetElement(string uniqueId) => _elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        public ICollection<ElementId> Delete(ElementId id)
        {
            if (!_elements.TryGetValue(id.Value, out var element)) throw new Exceptions.ArgumentException("The element does not exist in the document.");
            Record(() => _elements[id.Value] = element);
            _elements.Remove(id.Value);
            return new List<ElementId> { id };
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> ids) => ids.SelectMany(Delete).ToList();

        public void Regenerate() { }

        public StorageType get_TypeOfStorage(BuiltInParameter parameter)
            => Elements.SelectMany(e => e.GetOrderedParameters()).FirstOrDefault(p => p.Id.Value == (long)parameter)?.StorageType ?? StorageType.None;

        /// <summary>Records how to undo a change; throws when no transaction is open.</summary>
        internal void Record(Action undo)
        {
            if (!IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            _undoScopes[^1].Add(undo);
            IsModified = true;
        }

        internal void OpenScope() => _undoScopes.Add(new List<Action>());

        /// <summary>Closes the innermost scope: kept changes pass to the enclosing scope, dropped ones are undone.</summary>
        internal void CloseScope(bool keep)
        {
            var scope = _undoScopes[^1];
            _undoScopes.RemoveAt(_undoScopes.Count - 1);
            if (keep) { if (_undoScopes.Count > 0) _undoScopes[^1].AddRange(scope); }
            else for (int i = scope.Count - 1; i >= 0; i--) scope[i]();
        }
    }
}
