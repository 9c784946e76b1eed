using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyvoVex.Models;
using Autodesk.Revit.DB;
using System.Threading;
using System.Windows.Documents;

namespace SyvoVex.Services
{
    public static class SendProcessingService
    {
        /// <summary>
        /// Event designated for firing status update messages within UI
        /// </summary>
        public static event ProcessingHandler ProcessStatusChanged;

        /// <summary>
        /// Event is fired when error occured during PDF preparation
        /// </summary>
        public static event EventHandler ErrorOccured;

        public static IDocumentPaginatorSource LastDWF { get; set; }

        /// <summary>
        /// Save ViewSheets model stored in memory to PDF format and get the full name of the saved files.
        /// </summary>
        /// <param name="sheets">Valid <see cref="ViewSheetModel"/> collection. Its elements are updated with a
        /// resolved <see cref="ViewSheet"/> reference.</param>
        /// <param name="document">Valid <see cref="Autodesk.Revit.DB.Document"/> instance</param>
        /// <param name="cancellationToken">Provides an ability to handle Task Cancellation</param>
        /// <returns>Collection of <see cref="FileViewModel"/> models with saved PDF information</returns>
        public static List<FileViewModel> GeneratePDF(IEnumerable<ViewSheetModel> sheets, Document document,
            CancellationToken cancellationToken)
        {
            var filedata = new List<FileViewModel>();
            foreach (var sheet in sheets)
            {
                sheet.Sheet = document.GetElement(sheet.SheetId) as ViewSheet;
            }

            if (sheets.Any())
            {
                ViewSheetsPDF pdfBuilder = ViewSheetsPDF.GetInstance(document, sheets);
                pdfBuilder.ProcessStatusChanged += (sender, args) => { ProcessStatusChanged?.Invoke(sender, args); };

                filedata = BuildPDFFileModels(pdfBuilder.CreatePDFs(cancellationToken),
                    pdfBuilder.FilePageStartIndexes, sheets.ToList());

                if (pdfBuilder.ErrorWhileSheetCreationOccured)
                {
                    ErrorOccured?.Invoke(pdfBuilder, EventArgs.Empty);
                }
            }

            return filedata;
        }

        /// <summary>
        /// Building <see cref="FileViewModel"/> models for output PDF files managing sheet range for every PDF file 
        /// regarding <paramref name="pageStartIndexes"/> value
        /// </summary>
        /// <param name="filePaths">Collection of absolute paths to created PDF-files</param>
        /// <param name="pageStartIndexes">
        /// List of <see cref="int"/> values identifying where new PDF file inserted.
        /// </param>
        /// <param name="sheets"></param>
        /// <returns>List of <see cref="FileViewModel"/> models</returns>
        private static List<FileViewModel> BuildPDFFileModels(List<string> filePaths, List<int> pageStartIndexes,
            List<ViewSheetModel> sheets)
        {
            List<FileViewModel> filedata = [];
            bool managingLessThanOne = pageStartIndexes != null && pageStartIndexes.Count == filePaths.Count;

            for (int i = 0; i < filePaths.Count; i++)
            {
                List<ViewSheetModel> sheetsRange = managingLessThanOne
                    ? GetSheetsRange(sheets, pageStartIndexes[i],
                        i + 1 < pageStartIndexes.Count ? pageStartIndexes[i + 1] : sheets.Count)
                    : sheets;
                filedata.Add(new FileViewModel
                {
                    Path = filePaths[i],
                    IsExportSuccessful = sheetsRange.Count == 0 || sheetsRange.Any(s => s.IsExportSuccessful),
                    ContentKind = FileContentKind.Sheets,
                    ContentNames = sheetsRange.Select(s => s.Name).ToList(),
                    ContentBreakdown = GetViewTypeBreakdown(sheetsRange),
                    PartNumber = filePaths.Count > 1 ? i + 1 : 0,
                    PartsCount = filePaths.Count > 1 ? filePaths.Count : 0
                });
            }

            return filedata;
        }

        private static List<ViewSheetModel> GetSheetsRange(List<ViewSheetModel> sheets, int start, int end)
        {
            start = Math.Max(0, Math.Min(start, sheets.Count));
            end = Math.Max(start, Math.Min(end, sheets.Count));
            return sheets.GetRange(start, end - start);
        }

        /// <summary>
        /// Placed views on a sheet (not the sheet itself), grouped by Revit view type, ordered by descending count.
        /// </summary>
        private static IList<KeyValuePair<string, int>> GetViewTypeBreakdown(IEnumerable<ViewSheetModel> sheets)
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (var viewSheetModel in sheets)
            {
                try
                {
                    ViewSheet sheet = viewSheetModel.Sheet;
                    if (sheet == null)
                    {
                        continue;
                    }

                    HashSet<ViewType> placedViewTypes = [];
                    foreach (ElementId placedViewId in sheet.GetAllPlacedViews())
                    {
                        if (sheet.Document.GetElement(placedViewId) is View placedView)
                        {
                            placedViewTypes.Add(placedView.ViewType);
                        }
                    }

                    foreach (ViewType placedViewType in placedViewTypes)
                    {
                        string label = GetViewTypeLabel(placedViewType);
                        counts.TryGetValue(label, out int count);
                        counts[label] = count + 1;
                    }
                }
#pragma warning disable CA1031 // best-effort: a breakdown failure must not abort the sheet export
                catch (Exception ex)
#pragma warning restore CA1031
                {
                    LoggerService.LogInfo($"GeneratePDF: cannot read placed views of a sheet: {ex.Message}");
                }
            }

            return counts
                .OrderByDescending(c => c.Value)
                .ThenBy(c => c.Key)
                .ToList();
        }

        private static string GetViewTypeLabel(ViewType viewType)
        {
            switch (viewType)
            {
                case ViewType.FloorPlan:
                    return "floor plans";
                case ViewType.CeilingPlan:
                    return "ceiling plans";
                case ViewType.AreaPlan:
                    return "area plans";
                case ViewType.EngineeringPlan:
                    return "engineering plans";
                case ViewType.Elevation:
                    return "elevations";
                case ViewType.Section:
                    return "sections";
                case ViewType.Detail:
                    return "details";
                case ViewType.ThreeD:
                    return "3D views";
                case ViewType.DraftingView:
                    return "drafting views";
                case ViewType.Legend:
                    return "legends";
                case ViewType.Rendering:
                    return "renderings";
                case ViewType.Schedule:
                    return "schedules";
                case ViewType.Walkthrough:
                    return "walkthroughs";
                default:
                    return $"{viewType.ToString().ToLowerInvariant()} views";
            }
        }
    }
}
