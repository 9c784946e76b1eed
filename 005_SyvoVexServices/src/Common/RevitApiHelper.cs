/*
 * Extension that returns a Revit ElementId's Value cast to int.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Services.Common
{
    public static class RevitApiHelper
    {
        public static int GetIntValue(this ElementId elementId)
        {
            return (int)elementId.Value;
        }
    }
}
