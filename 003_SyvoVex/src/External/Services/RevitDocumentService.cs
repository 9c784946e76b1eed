using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.External.Interfaces;
using SyvoVex.Services;

namespace SyvoVex.External.Services
{
    /// <summary>
    /// Revit document service implementation
    /// </summary>
    public class RevitDocumentService : IRevitDocumentService
    {
        /// <summary>
        /// Gets the active Revit document
        /// </summary>
        /// <param name="uiApplication">The UI application</param>
        /// <returns>The active document or null</returns>
        public Document GetActiveDocument(UIApplication uiApplication)
        {
            if (uiApplication == null)
                throw new System.ArgumentNullException(nameof(uiApplication));

            return uiApplication.ActiveUIDocument?.Document;
        }

        /// <summary>
        /// Gets the document title
        /// </summary>
        /// <param name="document">The Revit document</param>
        /// <returns>The document title</returns>
        public string GetDocumentTitle(Document document)
        {
            if (document == null)
                return string.Empty;

            try
            {
                return document.Title;
            }
            catch (System.Exception ex)
            {
                LoggerService.LogException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Executes an action within a transaction
        /// </summary>
        /// <param name="document">The Revit document</param>
        /// <param name="transactionName">The transaction name</param>
        /// <param name="action">The action to execute</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool ExecuteTransaction(Document document, string transactionName, System.Action<Transaction> action)
        {
            if (document == null || action == null)
                return false;

            using (var tx = new Transaction(document))
            {
                try
                {
                    tx.Start(transactionName);
                    action(tx);
                    tx.Commit();
                    return true;
                }
                catch (System.Exception ex)
                {
                    LoggerService.LogException(ex);
                    if (tx.HasStarted())
                    {
                        tx.RollBack();
                    }
                    return false;
                }
            }
        }
    }
}
