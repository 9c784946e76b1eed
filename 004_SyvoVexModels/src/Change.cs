/*
 * Holds a changed value as its new and previous strings.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Models
{
    public class Change
    {
        public string New { get; set; }
        public string Prev { get; set; }
    }
}
