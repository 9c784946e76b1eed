/*
 * Extension helpers over the Revit API: a test for categories that are neither built-in nor
 * invalid and have no usual category abilities, typed element queries, a guarded active-document
 * check, a parameter lookup by name, and resolution of a document's local file path. GetLocalPath
 * relies on IsDocumentOnline and IsDocumentShared; for a cloud, workshared model it searches the
 * local collaboration cache for a file named after the central GUID, skipping CentralCache
 * folders.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Services.Common;
using SyvoVex.Services; 

namespace SyvoVex.Services.Classes.Extensions
{
    public static class RevitApiExtensions
    {
        public static bool IsImportedCategory(this Category category)
        {
            // An id whose integer value maps to a BuiltInCategory member counts as built-in, so
            // the flags below are never checked for it.
            if (Enum.IsDefined(typeof(BuiltInCategory), (int)RevitApiHelper.GetIntValue(category.Id)))
            {
                return false;
            }
            if (category.Id == ElementId.InvalidElementId)
            {
                return false;
            }
            // Imported only when none of the four abilities is present; any single one makes the
            // result false.
            return !category.AllowsBoundParameters && !category.CanAddSubcategory && !category.HasMaterialQuantities && !category.IsCuttable;
        }

        public static IEnumerable<T> GetElementsFromDocument<T>(this Document document) where T : Element
        {
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>();
        }

        public static IEnumerable<T> GetCategorizedElementsFromDocument<T>(this Document document, BuiltInCategory category) where T : Element
        {
            return new FilteredElementCollector(document).OfClass(typeof(T)).OfCategory(category).Cast<T>();
        }

        public static bool IsValidActiveUIDocument(this UIApplication applicationData)
        {
            try
            {
                // Reading ActiveUIDocument may throw; the exception is logged and reported as
                // false instead of reaching the caller.
                return (applicationData.ActiveUIDocument != null);
            }
            catch (Exception ex) { LoggerService.LogException(ex); }
            return false;
        }

        public static Parameter SearchParameter(this FamilyInstance element, InternalDefinition definition)
        {
            Parameter parameter = null;
            // Matching is by name alone, so the first parameter with that name wins, and null
            // comes back when none matches.
            foreach (Parameter parameter2 in element.Parameters)
            {
                if (parameter2.Definition.Name == definition.Name)
                {
                    parameter = parameter2;
                    break;
                }
            }
            return parameter;
        }

        public static string GetLocalPath(this Document doc)
        {
            if (doc.IsDocumentOnline() && doc.IsDocumentShared())
            {
                string fileName = doc.WorksharingCentralGUID.ToString() + ".rvt";
                // The folder is chosen by the running application's version number and searched in
                // every subfolder; FirstOrDefault yields null when no match lies outside a
                // CentralCache folder, and GetFiles throws if the folder does not exist.
                return Directory.GetFiles(
                        Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "Autodesk\\Revit\\Autodesk Revit " + doc.Application.VersionNumber,
                            "CollaborationCache"),
                        fileName,
                        SearchOption.AllDirectories)
                    .FirstOrDefault(x => new FileInfo(x).Directory?.Name != "CentralCache");
            }
            // Local and non-workshared documents use their saved path unchanged.
            return doc.PathName;
        }

        public static bool IsDocumentShared(this Document doc)
        {
            try
            {
                // The value is discarded; only whether reading it succeeds or throws decides the
                // result, and a throw is logged.
                Guid centralGuid = doc.WorksharingCentralGUID;
                return true;
            }
            catch (Exception ex) { LoggerService.LogException(ex); }

            return false;
        }

        public static bool IsDocumentOnline(this Document doc)
        {
            // Only these two prefixes count as online, and the comparison is case-sensitive.
            return (doc.PathName.StartsWith("BIM 360://") || doc.PathName.StartsWith("Autodesk Docs://"));
        }
    }
}
