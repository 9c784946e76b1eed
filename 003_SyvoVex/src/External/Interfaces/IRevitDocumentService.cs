/*
 * Gets the active Revit document and its title, and runs an action inside a named Transaction,
 * returning a bool.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SyvoVex.External.Interfaces
{
    public interface IRevitDocumentService
    {
        Document GetActiveDocument(UIApplication uiApplication);
        string GetDocumentTitle(Document document);
        bool ExecuteTransaction(Document document, string transactionName, System.Action<Transaction> action);
    }
}
