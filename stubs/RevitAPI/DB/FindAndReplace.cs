// Stand-in for Revit's API (Autodesk.Revit.DB.TransactionGroup): transactions committed inside a started group
// are kept or undone together when the group is committed or rolled back (or disposed unfinished); the document's
// categories (Settings.Categories) enumerated.
using System;
using System.Collections;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Categories : IEnumerable
    {
        /// <summary>The categories of the document's elements.</summary>
        public IEnumerator GetEnumerator() => _document.Elements.Select(e => e.Category).Where(c => c != null).Distinct().GetEnumerator();
    }
}
