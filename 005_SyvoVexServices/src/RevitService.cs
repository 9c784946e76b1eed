/*
 * Static entry point into the running Revit session. Application must be set before any member is
 * used, because CurrentDocument and GetElement read the active UI document from it.
 * GetLinkedDocuments returns the loaded documents of top-level link instances in a given document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SyvoVex.Services
{
    public static class RevitService
    {
        public static UIApplication Application { get; set; }
        /// <summary>
        /// Null when no document is active in the UI.
        /// </summary>
        public static Document CurrentDocument => Application.ActiveUIDocument?.Document;

        public static T GetElement<T>(int id) where T : Element
        {
            // The int id is widened to long for the ElementId. An element of another type, or a
            // missing element, gives null.
            return Application.ActiveUIDocument.Document.GetElement(new ElementId((long)id)) as T;
        }

        /// <summary>
        /// Walks the link instances of DocChild, skips instances whose type is a nested link and
        /// keeps the documents that are loaded. Instances are not de-duplicated, so a link placed
        /// twice adds its document once per instance.
        /// </summary>
        public static List<Document> GetLinkedDocuments(Document DocChild)
        {
            List<Document> LinkedDocuments = new List<Document>();
            FilteredElementCollector collector = new FilteredElementCollector(DocChild);

            var collect_elems = collector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(RevitLinkInstance)).ToElements();

            foreach (Element e in collect_elems)
            {
                // in current project this cast is acceptable.
                // But in real world it is not. We have to use other way to get document.
                // https://knowledge.autodesk.com/support/revit/learn-explore/caas/simplecontent/content/working-linked-models-revit-api.html
                if (e is RevitLinkInstance)
                {
                    RevitLinkInstance li = e as RevitLinkInstance;
                    var linkType = DocChild.GetElement(li.GetTypeId()) as RevitLinkType;
                    if (linkType.IsNestedLink)
                        continue;
                    var doc = li.GetLinkDocument();
                    if (doc != null)
                        LinkedDocuments.Add(doc);
                }
            }
            return LinkedDocuments;
        }
    }
}
