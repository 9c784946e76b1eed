/*
 * Generates PDFs for the selected sheets, one model at a time, grouping them by document path. For
 * a linked model it first finds the matching link instance in the host and unloads its link type.
 * It then opens the linked file as a document of its own and points Document at it until cleanup.
 * Sheet ids become a ViewSet, and SendProcessingService produces the PDFs while its events are
 * forwarded to this class's handlers. Afterwards the linked document is closed, the link reloaded
 * and Document restored. A failure in one model is logged and counted in Summary.FailuresCount
 * while the others go on. OperationCanceledException passes out of Process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using SyvoVex.Models;

namespace SyvoVex.Services.Send
{
    public class SheetsProcessor
    {
        public event EventHandler ErrorOccured;
        public event EventHandler SheetsProcessingStarted;

        public event ProcessingHandler ProcessStatusChanged;
        /// <summary>
        /// Handlers on this event are attached to SendProcessingService.ProcessStatusChanged only
        /// while PDFs are generated, apart from ProcessStatusChanged, which this class raises
        /// itself.
        /// </summary>
        public event ProcessingHandler ProcessStatusChangedInvoke;

        public Document Document { get; set; }
        public IEnumerable<ViewSheetModel> Sheets { get; set; }
        public IExportDataSummary Summary { get; set; }
        public IEnumerable<FileViewModel> Process(CancellationToken cancellationToken)
        {
            // Captured once because TryOpenLinkedDocument reassigns Document to a linked model
            // until cleanup.
            var mainDocument = Document;

            var modelSheetGroups = Sheets.GroupBy(s => s.DocumentPath);
            var pathsOfOutputPDFs = new List<FileViewModel>();

            foreach (var modelSheets in modelSheetGroups)
            {
                // Checked only between models, so a cancel throws before the next model starts
                // rather than here during the current one.
                SendCancellationLog.ThrowIfCanceled(cancellationToken, "sheets: before model group [" + modelSheets.Key + "]");
                ProcessModelSheets(modelSheets, mainDocument, cancellationToken, pathsOfOutputPDFs);
            }

            // Collected across all models; a model that failed adds nothing.
            return pathsOfOutputPDFs;
        }

        private void ProcessModelSheets(IGrouping<string, ViewSheetModel> modelSheets, Document mainDocument, CancellationToken cancellationToken, List<FileViewModel> pathsOfOutputPDFs)
        {
            Document currentLinkedDocument = null;
            RevitLinkType linkedType = null;
            // Only the first sheet's IsLinked decides how the whole group is handled.
            if (modelSheets.First().IsLinked)
            {
                if (!TryOpenLinkedDocument(modelSheets, mainDocument, out currentLinkedDocument, out linkedType))
                {
                    LoggerService.LogInfo("SEND: Linked model could not be opened for [" + modelSheets.Key + "]. Continuing with the remaining models.");
                    Summary.FailuresCount++;
                    // TryOpenLinkedDocument can fail after unloading the link type, and linkedType
                    // is already set by then. Cleanup therefore reloads the link and restores
                    // Document.
                    CleanupLinkedDocument(currentLinkedDocument, linkedType, mainDocument);
                    return;
                }
            }

            try
            {
                var viewSet = BuildViewSet(modelSheets, currentLinkedDocument, mainDocument);
                // An empty view set skips generation without counting a failure.
                if (!viewSet.IsEmpty)
                {
                    ProcessViewSet(modelSheets, currentLinkedDocument, mainDocument, cancellationToken, pathsOfOutputPDFs, viewSet);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelling is a user decision, not a failure of the model being processed.
                throw;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                LoggerService.LogInfo("SEND: Sheet processing failed for [" + modelSheets.Key + "]. Continuing with the remaining models.");
                Summary.FailuresCount++;
            }
            finally
            {
                // Observed records a checkpoint only when a cancel request has been recorded;
                // otherwise it does nothing.
                if (currentLinkedDocument != null || linkedType != null)
                {
                    SendCancellationLog.Observed("sheets: restoring linked model state");
                }

                CleanupLinkedDocument(currentLinkedDocument, linkedType, mainDocument);
            }
        }

        private bool TryOpenLinkedDocument(IGrouping<string, ViewSheetModel> modelSheets, Document mainDocument, out Document currentLinkedDocument, out RevitLinkType linkedType)
        {
            currentLinkedDocument = null;
            linkedType = null;

            try
            {
                // Matches the instance whose loaded link document has the group's PathName;
                // instances with no loaded document give null and never match. Document is the
                // host here, as each cleanup restores it.
                var linkedModelInstance = new FilteredElementCollector(Document)
                    .OfClass(typeof(RevitLinkInstance))
                    .Cast<RevitLinkInstance>()
                    .Where(instance => instance.GetLinkDocument()?.PathName == modelSheets.First().DocumentPath)
                    .FirstOrDefault();

                var linkedTypeId = linkedModelInstance?.GetTypeId();

                // Without a matching instance the method returns false before anything is
                // unloaded.
                if (linkedTypeId == null || linkedTypeId == ElementId.InvalidElementId)
                {
                    return false;
                }

                var linkedModelPath = modelSheets.First().DocumentPath;
                // linkedType is set before Unload so that, if a later step throws, the caller's
                // cleanup can still reload it.
                linkedType = mainDocument.GetElement(linkedTypeId) as RevitLinkType;

                LoggerService.LogInfo("Found linked file: " + linkedModelPath);

                // The link is unloaded from the host before its file is opened as a separate
                // document; CleanupLinkedDocument reloads it.
                linkedType.Unload(null);

                currentLinkedDocument = mainDocument.Application.OpenDocumentFile(linkedModelPath);
                // Document points at the linked model until CleanupLinkedDocument's finally
                // restores the host.
                Document = currentLinkedDocument;

                return true;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return false;
            }
        }

        private ViewSet BuildViewSet(IGrouping<string, ViewSheetModel> modelSheets, Document currentLinkedDocument, Document mainDocument)
        {
            var viewSet = new ViewSet();
            foreach (var sheet in modelSheets)
            {
                var sheetId = sheet.SheetId;
                // Sheet ids are resolved in the linked document when one is open, otherwise in the
                // host.
                var viewSheet = (currentLinkedDocument ?? mainDocument).GetElement(sheetId) as ViewSheet;
                viewSet.Insert(viewSheet);
            }
            LoggerService.LogInfo($"SEND: View set is Empty: {viewSet.IsEmpty}");
            return viewSet;
        }

        private void ProcessViewSet(IGrouping<string, ViewSheetModel> modelSheets, Document currentLinkedDocument, Document mainDocument, CancellationToken cancellationToken, List<FileViewModel> pathsOfOutputPDFs, ViewSet viewSet)
        {
            // Raised once per model with a non-empty view set, so a run over several models raises
            // it several times.
            SheetsProcessingStarted?.Invoke(this, EventArgs.Empty);
            ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs("sheets processing started"));
            LoggerService.LogInfo($"Count of sheets in view set: {viewSet.Size}");

            try
            {
                LoggerService.LogInfo("Generating PDF file");

                // The handlers are attached only for this generation and detached on success,
                // cancel and failure, so they do not pile up across models.
                SendProcessingService.ProcessStatusChanged += ProcessStatusChangedInvoke;
                SendProcessingService.ErrorOccured += ErrorOccured;

                var pathsOfOutputPDF = SendProcessingService.GeneratePDF(modelSheets, currentLinkedDocument != null ? currentLinkedDocument : mainDocument, cancellationToken);
                pathsOfOutputPDFs.AddRange(pathsOfOutputPDF);

                SendProcessingService.ErrorOccured -= ErrorOccured;
                SendProcessingService.ProcessStatusChanged -= ProcessStatusChangedInvoke;
            }
            catch (OperationCanceledException)
            {
                SendProcessingService.ErrorOccured -= ErrorOccured;
                SendProcessingService.ProcessStatusChanged -= ProcessStatusChangedInvoke;
                throw;
            }
            catch (Exception ex)
            {
                SendProcessingService.ErrorOccured -= ErrorOccured;
                SendProcessingService.ProcessStatusChanged -= ProcessStatusChangedInvoke;
                LoggerService.LogException(ex);
                // The failure is counted and swallowed here, so ProcessModelSheets' own catch does
                // not count it again.
                Summary.FailuresCount++;
            }
        }

        /// <summary>
        /// Errors while closing or reloading are logged and not rethrown. Document is restored in
        /// finally whatever happens.
        /// </summary>
        private void CleanupLinkedDocument(Document currentLinkedDocument, RevitLinkType linkedType, Document mainDocument)
        {
            try
            {
                if (currentLinkedDocument != null)
                {
                    // Close(false) closes the linked document without saving changes.
                    var isClosed = currentLinkedDocument.Close(false);
                    if (!isClosed)
                    {
                        LoggerService.LogInfo("Linked model close error");
                    }
                    else
                    {
                        LoggerService.LogInfo("Linked model closed");
                    }
                }

                if (linkedType != null)
                {
                    // Reload returns a result whose LoadResult is logged.
                    var loadResult = linkedType.Reload();
                    LoggerService.LogInfo("Linked model reload result: " + loadResult.LoadResult.ToString());
                }
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }
            finally
            {
                Document = mainDocument;
            }
        }
    }
}
