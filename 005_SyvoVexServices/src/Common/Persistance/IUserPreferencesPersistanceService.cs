/*
 * Contract for loading and saving user preferences as a string against a Revit document.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Services.Common.Persistance
{
    public interface IUserPreferencesPersistanceService
    {
        string Load(Document document);
        void Save(Document document, string userPreferencesDataList, IFailuresPreprocessor pp=null);
    }
}
