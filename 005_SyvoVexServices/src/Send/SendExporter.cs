/*
 * Delivers an export run's files in one of two ways. Online, it uploads them with built
 * descriptions through IBraledorService; offline, it copies schedule files and moves generated
 * PDFs into OfflineFolder. It then posts ProjectNote when one is set. Callers set Document,
 * Project, Files, Summary, OnlineExport and OfflineFolder before Export. Summary supplies the
 * generated PDFs and collects the failure, blocked and submitted counts. Progress is one running
 * count over schedule files and PDFs. isSendingData records whether anything reached the service,
 * and Export's finally then flags the project through SetHasUsedRevit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services.Abstract;

namespace SyvoVex.Services.Send
{
    public class SendExporter
    {
        private readonly IBraledorService _braledorService;
        /// <summary>
        /// True once any upload succeeds or the note is posted during the current Export; read only
        /// in Export's finally.
        /// </summary>
        private bool isSendingData;
        /// <summary>
        /// Limit in UTF-8 bytes, not characters, for a whole file description.
        /// </summary>
        internal const int MaxDescriptionLength = 499;
        /// <summary>
        /// Byte cap for the model name part, applied even when the description has more room.
        /// </summary>
        private const int MaxModelNameLength = 200;

        public SendExporter(IBraledorService braledorService)
        {
            _braledorService = braledorService ?? throw new ArgumentNullException(nameof(braledorService));
        }

        public event EventHandler SendingToBraledorStarted;
        public event ProcessingHandler ProcessStatusChanged;

        public Document Document { get; set; }
        public ProjectModel Project { get; set; }
        public string ProjectNote { get; set; }
        public IEnumerable<FileViewModel> Files { get; set; }
        public bool OnlineExport { get; set; }
        public string OfflineFolder { get; set; }
        public IExportDataSummary Summary { get; set; }

        public void Export(CancellationToken cancellationToken)
        {
            // Reset per run so an earlier run's success cannot trigger SetHasUsedRevit again.
            isSendingData = false;
            SendingToBraledorStarted?.Invoke(this, EventArgs.Empty);
            ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs(ExportCaption));

            // A cancel that is already requested ends the run before the try, so nothing is sent,
            // no note is posted and the project is not flagged.
            if (cancellationToken.IsCancellationRequested)
            {
                SendCancellationLog.Observed("export: before sending anything to Braledor");
                return;
            }

            try
            {
                if (OnlineExport)
                {
                    ExportOnline(cancellationToken);
                }
                else
                {
                    ExportOffline(cancellationToken);
                }

                // The note is posted in both modes, so an offline export still calls the service
                // for it; a cancel during the file phase skips it.
                if (!String.IsNullOrEmpty(ProjectNote) && !cancellationToken.IsCancellationRequested)
                {
                    PostProjectNote(ProjectNote);
                }
            }
            finally
            {
                // Inside finally, so the project is still flagged when something was sent before a
                // later step threw.
                if (isSendingData)
                {
                    _braledorService.SetHasUsedRevit(Project.Id);
                }
            }
        }

        private void ExportOnline(CancellationToken cancellationToken)
        {
            // Descriptions are set before AddFiles, which receives the file models carrying them.
            SetFileDescriptions(Files);

            if (cancellationToken.IsCancellationRequested)
            {
                SendCancellationLog.Observed("export: before uploading the schedule files");
                return;
            }

            // All schedule files go in one call; the loop below then reads each file's
            // IsExportSuccessful and ExportFailureType to tally the results.
            _braledorService.AddFiles(Project.Id, Document.ProjectInformation.Name, Files, cancellationToken);

            var uploaded = 0;
            // Schedule files and PDFs share one total. With 3 files and 2 PDFs the messages run "1
            // of 5" to "5 of 5", and a cancel during the PDF loop leaves them short.
            var total = Files.Count() + Summary.PDFFilesGenerated.Count;
            foreach (var file in Files)
            {
                if (file.IsExportSuccessful)
                {
                    isSendingData = true;
                    LoggerService.LogInfo("Successfully uploaded file [" + file.FileName + "].");
                }
                else
                {
                    LoggerService.LogInfo("Failed to upload file [" + file.FileName + "].");
                    // Blocked uploads are counted apart from other failures.
                    if (file.ExportFailureType == FileExportFailureType.Blocked)
                    {
                        Summary.BlockedFilesCount++;
                    }
                    else
                    {
                        Summary.FailuresCount++;
                    }
                }

                ReportExportProgress(++uploaded, total, file.FileName);
            }

            foreach (var file in Summary.PDFFilesGenerated)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    SendCancellationLog.Observed("export: before uploading PDF [" + file.FileName + "]");
                    return;
                }

                // PDFs go one per call, which lets the cancel check run between uploads. A PDF
                // that failed generation is filtered out, so AddFiles gets an empty sequence for
                // it.
                SetFileDescriptions(new[] { file });
                _braledorService.AddFiles(Project.Id, Document.ProjectInformation.Name, new List<FileViewModel> { file }
                            .Where(f => f.IsExportSuccessful), cancellationToken);

                // A successful PDF adds to PDFFilesSubmitted; any other counts as a plain failure,
                // as PDFs have no blocked category here.
                if (file.IsExportSuccessful)
                {
                    isSendingData = true;
                    Summary.PDFFilesSubmitted++;
                    LoggerService.LogInfo("Successfully uploaded file [" + file.FileName + "].");
                }
                else
                {
                    Summary.FailuresCount++;
                    LoggerService.LogInfo("Failed to upload file [" + file.FileName + "].");
                }

                ReportExportProgress(++uploaded, total, file.FileName);
            }
        }

        /// <summary>
        /// Text chosen by mode; it also forms the first line of every progress message.
        /// </summary>
        private string ExportCaption
        {
            get
            {
                if (OnlineExport)
                {
                    return "sending data to Braledor";
                }

                return "saving files locally";
            }
        }

        private void ReportExportProgress(int done, int total, string fileName)
        {
            // Produces, for example, "sending data to Braledor", a new line, then "plan.pdf - 2 of
            // 5", along with the raw counts.
            ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs(
                $"{ExportCaption}{Environment.NewLine}{fileName} - {done} of {total}",
                done, total, false));
        }

        /// <summary>
        /// Sets the description stored next to each uploaded file: the model name, the part marker,
        /// a breakdown of the content and a count, for example:
        /// "Front Office (Doors: 29, Windows: 6) - 35 schedules".
        ///
        /// The description is capped at MaxDescriptionLength bytes; breakdown entries that do not fit
        /// are summed up as "+N more".
        /// </summary>
        private void SetFileDescriptions(IEnumerable<FileViewModel> files)
        {
            // With no document set, existing descriptions are left as they are.
            if (Document == null)
            {
                return;
            }

            var modelName = Document.Title;
            foreach (var file in files)
            {
                file.Description = BuildDescription(modelName, file);
            }
        }

        /// <summary>
        /// Worked example: "Front Office", one part, 35 schedules, breakdown Doors 29 and Windows
        /// 6. The summary " - 35 schedules" reserves 15 bytes and the name keeps its 12 bytes,
        /// leaving 472 for the breakdown, which fits whole. With PartsCount 3 and PartNumber 2, " -
        /// part 2 of 3" follows the name.
        /// </summary>
        internal static string BuildDescription(string modelName, FileViewModel file)
        {
            var contentSummary = GetContentSummary(file);
            var partSuffix = file.PartsCount > 1 ? $" - part {file.PartNumber} of {file.PartsCount}" : String.Empty;

            // The summary and the part marker need to stay intact, otherwise the files of one model
            // could not be told apart; they are reserved first and the model name gets the rest.
            var reservedLength = GetByteLength(contentSummary) + GetByteLength(partSuffix);
            // The name gets at most 200 bytes, or less when the summary and the part marker leave
            // less; a limit of zero or below yields an empty name.
            var truncatedModelName = Truncate(modelName ?? String.Empty, Math.Min(MaxModelNameLength, MaxDescriptionLength - reservedLength));

            // The breakdown only gets what the name leaves, so a long name shrinks it or removes
            // it.
            var availableLength = MaxDescriptionLength - reservedLength - GetByteLength(truncatedModelName);
            var breakdown = BuildBreakdown(file, availableLength);

            // An empty model name would leave the description starting with " - ".
            var description = (truncatedModelName + partSuffix + breakdown + contentSummary).TrimStart(' ', '-');
            return description;
        }

        private static string GetContentSummary(FileViewModel file)
        {
            // A null ContentNames counts as zero and gives no summary.
            var count = file.ContentNames?.Count ?? 0;
            if (count == 0)
            {
                return String.Empty;
            }

            switch (file.ContentKind)
            {
                case FileContentKind.Sheets:
                    return count == 1 ? " - 1 sheet" : $" - {count} sheets";
                case FileContentKind.Schedules:
                    return count == 1 ? " - 1 schedule" : $" - {count} schedules";
                // Other content kinds get no summary even when they have names.
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Adds entries greedily in the enumeration order of ContentBreakdown, as long as the text
        /// still fits, including the "+N more" tail for entries not yet added. It stops at the
        /// first entry that does not fit, so later, shorter entries are not tried. Example: with 20
        /// bytes, even " (Doors: 29, +1 more)" needs 21, so no breakdown is produced.
        /// </summary>
        private static string BuildBreakdown(FileViewModel file, int maxBytes)
        {
            if (file.ContentBreakdown == null || file.ContentBreakdown.Count == 0 || maxBytes <= 0)
            {
                return String.Empty;
            }

            var entries = new List<string>();
            foreach (var item in file.ContentBreakdown)
            {
                // The candidate is a copy, so a rejected entry leaves the accepted list unchanged.
                var timedEntries = new List<string>(entries) { $"{item.Key}: {item.Value}" };
                if (GetByteLength(FormatBreakdown(timedEntries, file.ContentBreakdown.Count - timedEntries.Count)) > maxBytes)
                {
                    break;
                }
                entries = timedEntries;
            }

            // When even one entry does not fit, the result is empty rather than " (+N more)".
            if (entries.Count == 0)
            {
                return String.Empty;
            }

            return FormatBreakdown(entries, file.ContentBreakdown.Count - entries.Count);
        }

        private static string FormatBreakdown(IList<string> entries, int droppedCount)
        {
            var text = String.Join(", ", entries.ToArray());
            if (droppedCount > 0)
            {
                text += $", +{droppedCount} more";
            }

            return $" ({text})";
        }

        private static int GetByteLength(string value)
        {
            // Counts UTF-8 bytes, so each non-ASCII character takes 2 to 4 bytes of a limit.
            return String.IsNullOrEmpty(value) ? 0 : Encoding.UTF8.GetByteCount(value);
        }

        private static string Truncate(string value, int maxBytes)
        {
            if (maxBytes <= 0)
            {
                return String.Empty;
            }

            if (GetByteLength(value) <= maxBytes)
            {
                return value;
            }

            const string TruncationEllipsis = "...";
            // Reserves three bytes for "..." when the limit exceeds 3. Example: "Front Office" at
            // 8 bytes aims for 5 and gives "Front...". Limits of 1 to 3 cut without an ellipsis.
            var targetBytes = maxBytes > TruncationEllipsis.Length ? maxBytes - TruncationEllipsis.Length : maxBytes;

            // Walks whole characters rather than bytes, so a surrogate pair is never split in half.
            var index = 0;
            var usedBytes = 0;
            while (index < value.Length)
            {
                var chunkLength = Char.IsHighSurrogate(value[index]) && index + 1 < value.Length ? 2 : 1;
                var chunkBytes = usedBytes + Encoding.UTF8.GetByteCount(value.Substring(index, chunkLength));
                // The first character that would pass the target ends the walk, so a multibyte
                // character can leave the result a few bytes under it.
                if (chunkBytes > targetBytes)
                {
                    break;
                }

                usedBytes = chunkBytes;
                index += chunkLength;
            }

            var truncated = value.Substring(0, index);
            return maxBytes > TruncationEllipsis.Length ? truncated + TruncationEllipsis : truncated;
        }

        /// <summary>
        /// Offline delivery. Unlike the online path, cancel checks here return without logging a
        /// checkpoint.
        /// </summary>
        private void ExportOffline(CancellationToken cancellationToken)
        {
            var processed = 0;
            var total = Files.Count() + Summary.PDFFilesGenerated.Count;
            foreach (var file in Files)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Full paths are compared so a file that already sits in OfflineFolder, however
                // its path is written, is not copied onto itself; otherwise Copy overwrites an
                // existing file.
                if (Path.GetFullPath(file.Path) != Path.GetFullPath(Path.Combine(OfflineFolder, file.FileName)))
                {
                    File.Copy(file.Path, Path.Combine(OfflineFolder, file.FileName), true);
                }
                // Every schedule file that gets here is marked successful. A failing Copy throws
                // out of Export, and its finally still runs.
                file.IsExportSuccessful = true;
                LoggerService.LogInfo("Successfully copied file [" + file.FileName + "].");
                ReportExportProgress(++processed, total, file.FileName);
            }

            foreach (var file in Summary.PDFFilesGenerated)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                if (file.IsExportSuccessful)
                {
                    // Path is updated to the new location so later users of this model find the
                    // file in the folder.
                    File.Move(file.Path, Path.Combine(OfflineFolder, file.FileName));
                    file.Path = Path.Combine(OfflineFolder, file.FileName);
                    LoggerService.LogInfo("Successfully moved file [" + file.FileName + "].");
                }
                else
                {
                    Summary.FailuresCount++;
                    LoggerService.LogInfo("Failed to export file [" + file.FileName + "].");
                }

                ReportExportProgress(++processed, total, file.FileName);
            }
        }

        private void PostProjectNote(string note)
        {
            // A failed note counts as one failure and does not set isSendingData; a posted note is
            // recorded in Summary.
            if (!_braledorService.CreateProjectNote(Project.Id, note))
            {
                Summary.FailuresCount++;
                return;
            }

            isSendingData = true;
            Summary.ProjectNote = note;
        }
    }
}
