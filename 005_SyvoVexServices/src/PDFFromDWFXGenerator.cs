/*
 * Converts a DWFX package into one or more PDF files in which each sheet is a 150 DPI JPEG image
 * overlaid with invisible, extractable text. The package is first opened for writing and changed
 * in place: the glyphs on each fixed page are pointed at an embedded fallback font, and
 * object-definition XML is matched against the dictionaries in ViewSheetsPDF to record doors,
 * rooms, viewports and tags. A second pass over W2X parts maps rendition refNames to those
 * records. The file is then reopened as an XPS document, and each page is fixed up, rasterised and
 * annotated. Output rolls over to a new file once the estimated size reaches the limit, with
 * progress, logging and cancellation flowing through the events and public properties.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using System.Xml.Linq;

namespace SyvoVex.Services
{
    /// <remarks>
    /// This class creates a PDF with viewports and doors annotations.
    /// </remarks>
    [Serializable]
    class PDFFromDWFXGenerator : System.MarshalByRefObject
    {
        /// <summary>
        /// Part URI of the fallback font inside the package. It is written into every Glyphs
        /// FontUri by FixXPSPage, so EnsureFallbackFontPart must create this part before any page
        /// references it.
        /// </summary>
        private const string FallbackFontPartUri = "/Resources/Fonts/WorkSans-Regular.ttf";
        /// <summary>
        /// Manifest resource name of the font bytes that EnsureFallbackFontPart copies into the
        /// package when the part is absent.
        /// </summary>
        private const string FallbackFontResourceName = "SyvoVex.Services.Fonts.WorkSans-Regular.ttf";
        /// <summary>
        /// Raised with progress text, and during page generation also with a value out of 1000; the
        /// sender is either viewSheetsPDF or this generator.
        /// </summary>
        public event ProcessingHandler PDFStatusChanged;
        /// <summary>
        /// This event will be raised when it is necessary to log some information
        /// </summary>
        public event ProcessingHandler InfoNeedToBeLogged;
        /// <summary>
        /// Zero-based XPS page indexes that could not be loaded or rendered; those pages are left
        /// out of the PDF output.
        /// </summary>
        public List<int> FailedSheetIndexes { get; } = new List<int>();
        /// <summary>
        /// For each output file, the XPS page index of its first page, kept in step with the
        /// returned path list; the first entry is always 0.
        /// </summary>
        public List<int> FilePageStartIndexes { get; } = new List<int>();
        /// <summary>
        /// Set when any page fails to load or render; nothing in this class resets it.
        /// </summary>
        public bool ErrorWhileImageCreationOccured { get; set; }
        /// <summary>
        /// Polled between package parts and between pages; when it is seen as true, the current
        /// result file is deleted and work stops.
        /// </summary>
        public bool IsCancellationRequested { get; set; }
        /// <summary>
        /// Instances keyed by the "object" attribute of an Instances child element, filled in the
        /// first package pass and never cleared.
        /// </summary>
        private IDictionary<string, DWFXInstance> _nameDWFXInstancePairs = new Dictionary<string, DWFXInstance>();
        /// <summary>
        /// The same instances keyed by RenditionSync refName, which is matched against
        /// FrameworkElement.Name in the rendered page; it depends on _nameDWFXInstancePairs being
        /// complete first.
        /// </summary>
        private IDictionary<string, DWFXInstance> _refNameDWFXInstancePairs = new Dictionary<string, DWFXInstance>();
        /// <summary>
        /// Captures a trailing bracketed run of digits, e.g. "Tag [4021]" matches "[4021]". An
        /// empty "[]" also matches, but the parse then fails and the name is skipped.
        /// </summary>
        private readonly Regex _objectElementIdPattern = new Regex(@"\[([\d]*)\]$");
        /// <summary>
        /// The two densities give a PDF/XPS ratio of 72/96 = 0.75, so a 960-unit-wide XPS page
        /// becomes a 720-point (10 inch) PDF page.
        /// </summary>
        private readonly int _PDFPointsPerInch = 72;
        private readonly int _XPSPointsPerInch = 96;
        /// <summary>
        /// 240 * 1024 * 1024 bytes; once the running estimate reaches this, output rolls over to a
        /// new file.
        /// </summary>
        private readonly long _pdfFileMaxAllowedSizeInBytes = 251658240; // 240 MB
        /// <summary>
        /// Fixed overhead added to each page's JPEG size in the running estimate, to cover
        /// annotations and PDF structure.
        /// </summary>
        private readonly long _pdfFilePageSizeDeltaInBytes = 100000;
        /// <summary>
        /// Shared source of font-size jitter for GetRandomFont.
        /// </summary>
        private readonly Random _sizeRandom = new Random();
        /// <remarks>
        /// This method should be public because it will be wraped in ServiceDomainParameter and invoked in revit service AppDomain
        /// </remarks>
        public List<string> GenerateFromDWF(ViewSheetsPDF viewSheetsPDF, string dwfxFileName)
        {
            InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs("Generating From DWFX in another AppDomain started."));

            // The first output path and its start index 0 are recorded up front, so the list is
            // non-empty even if no DWFX name is given or no page is produced.
            List<string> resultFilePaths = new List<string>();
            string currentResultFilePath = Path.Combine(RegistryService.UserDataFolderPath, GetNameForPDFFile());
            resultFilePaths.Add(currentResultFilePath);
            FilePageStartIndexes.Add(0);

            if (!string.IsNullOrEmpty(dwfxFileName))
            {
                PDFStatusChanged?.Invoke(viewSheetsPDF, new ProcessingEventArgs("getting information from DWFX"));

                // Returns an empty list when cancellation hits during the package pass; the
                // package changes must be saved before the XPS reader opens the same file.
                if (!ProcessDWFXPackage(viewSheetsPDF, dwfxFileName, currentResultFilePath))
                    return new List<string>();

                // GeneratePDFsFromXPS adds split files to the same list in place and returns it,
                // or returns null on cancellation, in which case the list passed in is kept as it
                // stands.
                List<string> pdfResults = GeneratePDFsFromXPS(viewSheetsPDF, dwfxFileName, currentResultFilePath, resultFilePaths);
                if (pdfResults != null)
                    resultFilePaths = pdfResults;
            }

            InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs("Generating From DWFX in another AppDomain completed."));
            return resultFilePaths;
        }

        private bool ProcessDWFXPackage(ViewSheetsPDF viewSheetsPDF, string dwfxFileName, string currentResultFilePath)
        {
            // Opened read-write because the package is changed on disk; disposing it at the end of
            // the using block flushes those changes before GeneratePDFsFromXPS reads the file.
            using (Package pack = Package.Open(dwfxFileName, FileMode.Open, FileAccess.ReadWrite))
            {
                // Must run before the page parts are rewritten, because the fixed pages will
                // reference this font part.
                EnsureFallbackFontPart(pack);

                // Both passes walk all parts. This one must finish first, since the rendition pass
                // looks up instance names that it collects.
                if (!ProcessPackagePartsForInstances(pack, viewSheetsPDF, currentResultFilePath))
                    return false;

                if (!ProcessPackagePartsForRenditionSync(pack, currentResultFilePath))
                    return false;
            }

            return true;
        }

        private bool ProcessPackagePartsForInstances(Package pack, ViewSheetsPDF viewSheetsPDF, string currentResultFilePath)
        {
            foreach (PackagePart part in pack.GetParts())
            {
                if (IsCancellationRequested)
                {
                    CleanupAndDeleteFile(currentResultFilePath);
                    return false;
                }

                // Any .xml part other than a descriptor is tried as an object definition; parts
                // whose root is not PageObjectDefinition are ignored after loading.
                if (part.Uri.OriginalString.EndsWith(".xml") && !part.Uri.OriginalString.EndsWith("descriptor.xml"))
                {
                    ProcessPageObjectDefinitionXML(part, viewSheetsPDF);
                }
                else if (part.Uri.OriginalString.EndsWith(".fpage"))
                {
                    // Fixed pages are rewritten now, while the package is writable, so the XPS
                    // reader later sees the fallback font.
                    FixXPSPage(part);
                }
            }

            return true;
        }

        private void ProcessPageObjectDefinitionXML(PackagePart part, ViewSheetsPDF viewSheetsPDF)
        {
            using (Stream file = part.GetStream(FileMode.Open, FileAccess.ReadWrite))
            {
                // A part that fails to parse yields null and is skipped, after a log message.
                XElement xElement = LoadXElementSafely(part, file);
                if (xElement != null && xElement.Name.LocalName == "PageObjectDefinition")
                {
                    // Only the first Instances child is used.
                    if (xElement.Nodes().FirstOrDefault(n => (n as XElement).Name.LocalName == "Instances") is XElement instances)
                    {
                        ProcessInstances(instances, viewSheetsPDF);
                    }
                }
            }
        }

        private void ProcessInstances(XElement instances, ViewSheetsPDF viewSheetsPDF)
        {
            foreach (XElement instance in instances.Nodes().OfType<XElement>())
            {
                // The object name is the key shared with RenditionSync Object_Node names; it may
                // be null, which the two helpers handle differently.
                string name = instance.Attribute("object")?.Value;
                ProcessAITagsIfEnabled(instance, name, viewSheetsPDF);
                ProcessInstanceProperties(instance, name, viewSheetsPDF);
            }
        }

        private void ProcessAITagsIfEnabled(XElement instance, string name, ViewSheetsPDF viewSheetsPDF)
        {
            // Tag lookup keys on the numeric element id in the object name, not on a GUID, and
            // runs only when AI tags are enabled.
            if (!viewSheetsPDF.AITagsEnabled || string.IsNullOrEmpty(name))
                return;

            // For "Door Tag [12345]" the match is "[12345]", the brackets are trimmed, and "12345"
            // is looked up first in doorTagGuids, then in roomTagGuids.
            Match match = _objectElementIdPattern.Match(name);
            if (match.Success && !string.IsNullOrEmpty(match.Value) && int.TryParse(match.Value.Trim(new char[] { '[', ']' }), out int result))
            {
                if (viewSheetsPDF.doorTagGuids.ContainsKey(result.ToString()))
                {
                    _nameDWFXInstancePairs.Add(name, new DWFXDoorTag { UniqueId = viewSheetsPDF.doorTagGuids[result.ToString()] });
                }
                else if (viewSheetsPDF.roomTagGuids.ContainsKey(result.ToString()))
                {
                    _nameDWFXInstancePairs.Add(name, new DWFXRoomTag { UniqueId = viewSheetsPDF.roomTagGuids[result.ToString()] });
                }
            }
        }

        private void ProcessInstanceProperties(XElement instance, string name, ViewSheetsPDF viewSheetsPDF)
        {
            // Instances without a Properties child have no GUID and are ignored.
            if (instance.Nodes().FirstOrDefault(n => (n as XElement).Name.LocalName == "Properties") is not XElement properties)
                return;

            // Reads the value attribute of the property element whose name attribute is "Guid".
            string guid = ((properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "Guid") as XElement)
                ?.Attribute("value"))?.Value;

            // Skips names already registered, which includes ones the tag step just added, so a
            // tagged instance keeps its tag record and is not added twice.
            if (string.IsNullOrEmpty(guid) || _nameDWFXInstancePairs.ContainsKey(name))
                return;

            AddInstanceByType(name, guid, properties, viewSheetsPDF);
        }

        private void AddInstanceByType(string name, string guid, XElement properties, ViewSheetsPDF viewSheetsPDF)
        {
            // The GUID is checked against doors, then rooms, then viewports; the first dictionary
            // that contains it decides the type, and other GUIDs are ignored.
            if (viewSheetsPDF.doorGuids.ContainsKey(guid))
            {
                _nameDWFXInstancePairs.Add(name, new DWFXDoor
                {
                    ExportId = guid,
                    UniqueId = viewSheetsPDF.doorGuids[guid],
                    Mark = (properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "Mark") as XElement)?.Attribute("value")?.Value
                });
            }
            else if (viewSheetsPDF.roomGuids.ContainsKey(guid))
            {
                _nameDWFXInstancePairs.Add(name, new DWFXRoom
                {
                    UniqueId = viewSheetsPDF.roomGuids[guid],
                    Number = (properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "Number") as XElement)?.Attribute("value")?.Value,
                    Name = (properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "Name") as XElement)?.Attribute("value")?.Value
                });
            }
            else if (viewSheetsPDF.viewportGuids.ContainsKey(guid))
            {
                _nameDWFXInstancePairs.Add(name, new DWFXViewport
                {
                    UniqueId = viewSheetsPDF.viewportGuids[guid],
                    SheetName = (properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "Sheet Name") as XElement)?.Attribute("value")?.Value,
                    SheetNumber = (properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "Sheet Number") as XElement)?.Attribute("value")?.Value,
                    ViewName = (properties.Nodes().FirstOrDefault(n => (n as XElement)?.Attribute("name").Value == "View Name") as XElement)?.Attribute("value")?.Value
                });
            }
        }

        /// <summary>
        /// Second pass over the same parts, now reading W2X roots to link rendition names to the
        /// instances found in the first pass.
        /// </summary>
        private bool ProcessPackagePartsForRenditionSync(Package pack, string currentResultFilePath)
        {
            foreach (PackagePart part in pack.GetParts())
            {
                if (IsCancellationRequested)
                {
                    CleanupAndDeleteFile(currentResultFilePath);
                    return false;
                }

                if (part.Uri.OriginalString.EndsWith(".xml") && !part.Uri.OriginalString.EndsWith("descriptor.xml"))
                {
                    ProcessW2XXML(part);
                }
            }

            return true;
        }

        private void ProcessW2XXML(PackagePart part)
        {
            using (Stream file = part.GetStream(FileMode.Open, FileAccess.ReadWrite))
            {
                XElement xElement = LoadXElementSafely(part, file);
                if (xElement != null && xElement.Name.LocalName == "W2X")
                {
                    ProcessRenditionSyncNodes(xElement);
                }
            }
        }

        private void ProcessRenditionSyncNodes(XElement xElement)
        {
            IEnumerable<XElement> nodes = xElement.Nodes().OfType<XElement>()
                .Where(n => n.Name.LocalName == "RenditionSync");

            // Iterates a snapshot, while the lazy query is also passed on so number lookups can
            // search the sibling RenditionSync nodes.
            foreach (XElement renditionSync in nodes.ToList())
            {
                string refName = renditionSync.Attribute("refName").Value;
                // Resolves the Object_Node Name; refNames whose name is unknown or empty are left
                // out of the map.
                string renditionSyncName = GetRenditionSyncName(renditionSync, nodes);

                if (!string.IsNullOrEmpty(renditionSyncName) && !string.IsNullOrEmpty(refName) && _nameDWFXInstancePairs.ContainsKey(renditionSyncName))
                {
                    _refNameDWFXInstancePairs.Add(refName, _nameDWFXInstancePairs[renditionSyncName]);
                }
            }
        }

        private string GetRenditionSyncName(XElement renditionSync, IEnumerable<XElement> nodes)
        {
            // The name comes from the first Object_Node child; if it is missing, a sibling with
            // the same Number attribute supplies it.
            string renditionSyncName = (renditionSync.Nodes().FirstOrDefault(n => (n as XElement).Name.LocalName == "Object_Node") as XElement)?.Attribute("Name")?.Value;

            if (string.IsNullOrEmpty(renditionSyncName))
            {
                // Example: an Object_Node with Number "17" and no Name takes the Name of the first
                // RenditionSync whose Object_Node has Number "17".
                string number = (renditionSync.Nodes().FirstOrDefault(n => (n as XElement).Name.LocalName == "Object_Node") as XElement)?.Attribute("Number")?.Value;
                if (!string.IsNullOrEmpty(number))
                {
                    renditionSyncName = FindNameByNumber(nodes, number);
                }
            }

            return renditionSyncName;
        }

        /// <summary>
        /// Returns the Name of the first node whose Object_Node Number matches, even if that Name
        /// is empty, or null when no node matches.
        /// </summary>
        private string FindNameByNumber(IEnumerable<XElement> nodes, string number)
        {
            foreach (XElement node in nodes)
            {
                if ((node.Nodes().FirstOrDefault(n => (n as XElement).Name.LocalName == "Object_Node") as XElement)?.Attribute("Number")?.Value == number)
                {
                    return (node.Nodes().FirstOrDefault(n => (n as XElement).Name.LocalName == "Object_Node") as XElement)?.Attribute("Name")?.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Parse failures are logged and turned into a null return, so callers only need a null
        /// check.
        /// </summary>
        private XElement LoadXElementSafely(PackagePart part, Stream file)
        {
            XElement xElement = null;
            try
            {
                xElement = XElement.Load(file);
            }
            catch (Exception ex)
            {
                InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs($"Cannot load {part.Uri} as XElement from DWFX: {ex.Message}"));
            }
            return xElement;
        }

        private void CleanupAndDeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        private List<string> GeneratePDFsFromXPS(ViewSheetsPDF viewSheetsPDF, string dwfxFileName, string currentResultFilePath, List<string> resultFilePaths)
        {
            // Opens the file that ProcessDWFXPackage has just rewritten; its pages therefore
            // reference the fallback font.
            XpsDocument xpsDoc = new XpsDocument(dwfxFileName, FileAccess.Read);
            FixedDocumentSequence document = xpsDoc.GetFixedDocumentSequence();

            PDFStatusChanged?.Invoke(viewSheetsPDF, new ProcessingEventArgs("PDF creating"));

            // All pages are loaded before any PDF work; pages that fail to load stay null and are
            // skipped below without shifting indexes.
            int pageCount = document.DocumentPaginator.PageCount;
            DocumentPage[] documentPages = LoadAllPages(document, pageCount);

            PdfDocument pdfDocument = new PdfDocument();
            // CreateNew creates the output file now, so an empty file exists from this point until
            // it is written or deleted.
            FileStream resultFileStream = new FileStream(currentResultFilePath, FileMode.CreateNew);

            long pdfFileSizeEstimation = 0;

            try
            {
                // Each XPS page adds one PDF page; a page whose source is null or whose rendering
                // fails is removed again, and its index is already in FailedSheetIndexes.
                for (int pageIndex = 0; pageIndex < documentPages.Count(); pageIndex++)
                {
                    if (IsCancellationRequested)
                    {
                        CleanupPDFGeneration(resultFileStream, xpsDoc, currentResultFilePath);
                        return null;
                    }

                    PDFStatusChanged?.Invoke(this, new ProcessingEventArgs("PDF generation is started"));
                    // Page generation covers 500 to 1000 on the scale. For 4 pages, index 1
                    // reports 500 + 2 * 500 / 4 = 750.
                    PDFStatusChanged?.Invoke(viewSheetsPDF, new ProcessingEventArgs(
                        $"generating PDF{Environment.NewLine}page {pageIndex + 1} of {documentPages.Count()}",
                        500 + ((pageIndex + 1) * 500 / documentPages.Count()), 1000, false));

                    PdfPage page = pdfDocument.Pages.Add(new PdfPage());
                    DocumentPage source = documentPages[pageIndex];

                    long imageSize = 0;
                    // Only pages that render successfully add to the size estimate.
                    if (source == null || !ProcessPage(viewSheetsPDF, source, page, pageIndex, out imageSize))
                    {
                        pdfDocument.Pages.Remove(page);
                    }
                    else
                    {
                        pdfFileSizeEstimation += imageSize;
                    }

                    // Checked after every page, so the page that pushes the estimate over the
                    // limit is the one moved into the next file.
                    if (CheckIfPDFSplittingRequired(resultFileStream, pdfFileSizeEstimation, pdfDocument))
                    {
                        HandlePDFSplitting(ref pdfDocument, ref resultFileStream, ref currentResultFilePath, resultFilePaths, ref pdfFileSizeEstimation, pageIndex);
                    }
                    // Saving happens only at the last index; if no page survived, the stream is
                    // closed without writing a PDF.
                    if (pageIndex == documentPages.Count() - 1)
                    {
                        if (pdfDocument.PageCount != 0)
                        {
                            pdfDocument.Save(resultFileStream, false);
                        }
                        resultFileStream.Close();
                        pdfDocument.Close();
                    }
                }
            }
            catch
            {
                resultFileStream.Dispose();
                CloseXPS(xpsDoc);
                throw;
            }

            // Closes the XPS document on the normal path; the cancel and exception paths close it
            // themselves.
            CloseXPS(xpsDoc);
            SendProcessingService.LastDWF = document;

            return resultFilePaths;
        }

        /// <summary>
        /// Returns an array of pageCount entries with null for each page whose GetPage threw; the
        /// failure is recorded in the same way as a rendering failure.
        /// </summary>
        private DocumentPage[] LoadAllPages(FixedDocumentSequence document, int pageCount)
        {
            DocumentPage[] documentPages = new DocumentPage[pageCount];

            for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
            {
                try
                {
                    documentPages[pageIndex] = document.DocumentPaginator.GetPage(pageIndex);
                }
                catch (Exception ex)
                {
                    ErrorWhileImageCreationOccured = true;
                    FailedSheetIndexes.Add(pageIndex);
                    InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs($"Cannot load page {pageIndex}: {ex.Message}"));
                    documentPages[pageIndex] = null;
                }
            }

            return documentPages;
        }

        private void CleanupPDFGeneration(FileStream resultFileStream, XpsDocument xpsDoc, string currentResultFilePath)
        {
            resultFileStream.Dispose();
            CloseXPS(xpsDoc);
            CleanupAndDeleteFile(currentResultFilePath);
        }

        /// <summary>
        /// Fixes the page visual, renders it to a JPEG, places the JPEG as the full PDF page
        /// background, and then overlays the invisible annotations; the out size is the JPEG length
        /// plus the per-page delta.
        /// </summary>
        private bool ProcessPage(ViewSheetsPDF viewSheetsPDF, DocumentPage source, PdfPage page, int pageIndex, out long imageSize)
        {
            imageSize = 0;
            try
            {
                // Brush and z-order fixes must happen before the layout update and the bitmap
                // render, or the image would show the unfixed visuals.
                FixDWFXVisual(source.Visual);
                FixedPage fixedPage = source.Visual as FixedPage;
                fixedPage?.UpdateLayout();
                // Runs after the first layout pass so glyph bounds are measured, then a second
                // layout pass places the moved glyphs before rendering.
                ReparentOriginalRoomGlyphsAfterFix(fixedPage);
                fixedPage?.UpdateLayout();

                PdfSheetPage pdfSheetPage = new PdfSheetPage(source.Visual, page);
                // Renders at 150 DPI: pixel size is XPS size * 150 / 96, so a 960 x 720 page
                // becomes 1500 x 1125 pixels.
                RenderTargetBitmap bmp = new RenderTargetBitmap(
                    (int)(source.Size.Width * 150 / 96), (int)(source.Size.Height * 150 / 96),
                    150, 150, PixelFormats.Default);
                bmp.Render(source.Visual);

                JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                jpgEncoder.QualityLevel = 100;
                jpgEncoder.Frames.Add(BitmapFrame.Create(bmp));

                PdfSharp.Drawing.XImage img = null;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    jpgEncoder.Save(memoryStream);
                    long sizeOfImage = memoryStream.Length;
                    // The estimate used for splitting: the encoded JPEG length plus the fixed
                    // 100000-byte allowance.
                    imageSize = sizeOfImage + _pdfFilePageSizeDeltaInBytes;
                    InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs($"Saving the image of size {sizeOfImage}. Page index is: {pageIndex}"));
                    img = PdfSharp.Drawing.XImage.FromStream(memoryStream);

                    // Page width and height are set before the graphics are created from the page,
                    // so the image and later text use the final page size.
                    double pointsPerXPSPoint = (double)_PDFPointsPerInch / _XPSPointsPerInch;
                    page.Width = new XUnit(source.Size.Width * pointsPerXPSPoint);
                    page.Height = new XUnit(source.Size.Height * pointsPerXPSPoint);
                    // The graphics and the text formatter are stored on pdfSheetPage, and
                    // ProcessVisual draws through them after this block.
                    pdfSheetPage.Graphics = XGraphics.FromPdfPage(page);
                    pdfSheetPage.Graphics.DrawImage(img, 0, 0, source.Size.Width * pointsPerXPSPoint, source.Size.Height * pointsPerXPSPoint);

                    pdfSheetPage.Formatter = new XTextFormatter(pdfSheetPage.Graphics);
                }

                // The annotation pass walks the same visual tree that was just rasterised, so text
                // positions line up with the image.
                ProcessVisual(source.Visual, pdfSheetPage);

                return true;
            }
            catch (Exception ex)
            {
                ErrorWhileImageCreationOccured = true;
                FailedSheetIndexes.Add(pageIndex);
                InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs("Cannot create image: " + ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Splitting requires at least two pages, so a single oversized page never produces an
        /// empty file.
        /// </summary>
        private bool CheckIfPDFSplittingRequired(FileStream resultFileStream, long pdfFileSizeEstimation, PdfDocument pdfDocument)
        {
            return pdfFileSizeEstimation >= _pdfFileMaxAllowedSizeInBytes && pdfDocument.PageCount > 1;
        }

        /// <summary>
        /// Writes the current document, then rewrites its file without the last page and starts a
        /// new document and file that begin with that page. Example: crossing the limit at
        /// pageIndex 37 leaves earlier pages in the old file and records 37 as the new file's start
        /// index.
        /// </summary>
        private void HandlePDFSplitting(ref PdfDocument pdfDocument, ref FileStream resultFileStream, ref string currentResultFilePath,
            List<string> resultFilePaths, ref long pdfFileSizeEstimation, int pageIndex)
        {
            InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs("Creating next PDF."));

            if (pdfDocument.PageCount != 0)
            {
                pdfDocument.Save(resultFileStream, false);
            }

            PdfDocument newPdfDocument = new PdfDocument();
            // Saving with closeStream false leaves the stream open, so the just-written PDF can be
            // read back in import mode, which PdfSharp needs for copying pages into other
            // documents.
            PdfDocument tmpResult = PdfReader.Open(resultFileStream, PdfDocumentOpenMode.Import);
            PdfPage lastPage = tmpResult.Pages[tmpResult.PageCount - 1];

            PdfDocument replacingPdf = new PdfDocument();
            // Copies every page except the last into the document that replaces the old file.
            for (int i = 0; i < tmpResult.Pages.Count - 1; i++)
            {
                replacingPdf.Pages.Add(tmpResult.Pages[i]);
            }

            // The page that crossed the limit opens the next document.
            newPdfDocument.AddPage(lastPage);

            resultFileStream.Close();
            // FileMode.Create truncates the old file before the shorter document is written;
            // saving with true closes this stream.
            resultFileStream = new FileStream(currentResultFilePath, FileMode.Create);
            replacingPdf.Save(resultFileStream, true);
            replacingPdf.Close();
            pdfDocument.Close();

            pdfDocument = newPdfDocument;
            // The next file gets a new time-based name; the list and FilePageStartIndexes both
            // grow by one, so they stay paired.
            currentResultFilePath = Path.Combine(RegistryService.UserDataFolderPath, GetNameForPDFFile());
            resultFilePaths.Add(currentResultFilePath);
            resultFileStream = new FileStream(currentResultFilePath, FileMode.CreateNew);
            pdfFileSizeEstimation = 0;
            FilePageStartIndexes.Add(pageIndex);
        }

        private void CloseXPS(XpsDocument xpsDoc)
        {
            try
            {
                xpsDoc.Close();
            }
            catch (Exception ex)
            {
                InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs("Failed to close XPS document: " + ex.Message));
            }
        }

        /// <summary>
        /// Builds the name from the major version, then month-day-year and hour-minute-second in
        /// UTC, so the name resolves to the second.
        /// </summary>
        private static string GetNameForPDFFile()
        {
            DateTime dt = DateTime.UtcNow;
            return $"Revit{ServiceManager.GetRevitMajorVersionForFileName()}_pdf_{dt.Month}-{dt.Day}-{dt.Year}_{dt.Hour}-{dt.Minute}-{dt.Second}.pdf";
        }

        /// <summary>
        /// Measures a page by copying its content array items into a new one-page document, saving
        /// it to memory, and returning the byte length.
        /// </summary>
        private static long GetPdfPageSizeInBytes(PdfPage page)
        {
            long sizeInBytes = 0;

            PdfDocument tmpDoc = new PdfDocument();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                PdfPage outPage = tmpDoc.Pages.Add();
                foreach (PdfItem item in ((PdfArray)page.Contents).Elements)
                {
                    ((PdfArray)outPage.Contents).Elements.Add(item);
                }
                tmpDoc.Save(memoryStream, false);
                sizeInBytes = memoryStream.Length;
            }

            return sizeInBytes;
        }

        /// <summary>
        /// Doors are gathered during the walk and drawn afterwards, so several visual pieces of one
        /// door produce one set of strings per merged area.
        /// </summary>
        private void ProcessVisual(Visual visual, PdfSheetPage pdfSheetPage)
        {
            Dictionary<DWFXDoor, HashSet<object>> dwfxDoorRectangles = new Dictionary<DWFXDoor, HashSet<object>>(new DWFXDoorEqualityComparer());
            FixedPage fixedPage = pdfSheetPage.ParentVisual as FixedPage;

            // Recursive walk that draws room, viewport and tag strings directly and echoes every
            // Glyphs text as invisible text.
            ProcessVisualChildren(visual, pdfSheetPage, fixedPage, dwfxDoorRectangles);
            DrawDoorAnnotations(dwfxDoorRectangles, pdfSheetPage, fixedPage);
        }

        private void ProcessVisualChildren(Visual visual, PdfSheetPage pdfSheetPage, FixedPage fixedPage, Dictionary<DWFXDoor, HashSet<object>> dwfxDoorRectangles)
        {
            int visualChildVisualsCount = VisualTreeHelper.GetChildrenCount(visual);
            for (int index = 0; index < visualChildVisualsCount; index++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(visual, index);

                if (childVisual is FrameworkElement frameworkElement)
                {
                    ProcessFrameworkElement(frameworkElement, pdfSheetPage, fixedPage, dwfxDoorRectangles);
                }

                ProcessVisualChildren(childVisual, pdfSheetPage, fixedPage, dwfxDoorRectangles);
            }
        }

        /// <summary>
        /// An element may be both a mapped instance and a Glyphs element; in that case both steps
        /// run.
        /// </summary>
        private void ProcessFrameworkElement(FrameworkElement frameworkElement, PdfSheetPage pdfSheetPage, FixedPage fixedPage, Dictionary<DWFXDoor, HashSet<object>> dwfxDoorRectangles)
        {
            if (_refNameDWFXInstancePairs.ContainsKey(frameworkElement.Name))
            {
                DWFXInstance dwfxInstance = _refNameDWFXInstancePairs[frameworkElement.Name];
                ProcessDWFXInstance(dwfxInstance, frameworkElement, pdfSheetPage, fixedPage, dwfxDoorRectangles);
            }

            if (frameworkElement is Glyphs glyphs)
            {
                DrawGlyphText(glyphs, pdfSheetPage, fixedPage);
            }
        }

        /// <summary>
        /// Doors are only collected here; the other instance types get their strings drawn
        /// immediately at the element's centre.
        /// </summary>
        private void ProcessDWFXInstance(DWFXInstance instance, FrameworkElement frameworkElement, PdfSheetPage pdfSheetPage, FixedPage fixedPage, Dictionary<DWFXDoor, HashSet<object>> dwfxDoorRectangles)
        {
            if (instance is DWFXDoor door)
            {
                ProcessDoorInstance(door, frameworkElement, fixedPage, dwfxDoorRectangles);
                return;
            }

            List<string> annotationStrings = GetInstanceAnnotationStrings(instance, frameworkElement, pdfSheetPage, fixedPage);
            DrawAnnotationStrings(annotationStrings, frameworkElement, pdfSheetPage, fixedPage);
        }

        /// <summary>
        /// Bounds are taken in FixedPage coordinates so rectangles from different parents can be
        /// compared and merged.
        /// </summary>
        private void ProcessDoorInstance(DWFXDoor door, FrameworkElement frameworkElement, FixedPage fixedPage, Dictionary<DWFXDoor, HashSet<object>> dwfxDoorRectangles)
        {
            Rect containerRect = frameworkElement.TransformToVisual(fixedPage).TransformBounds(VisualTreeHelper.GetContentBounds(frameworkElement));

            if (dwfxDoorRectangles.ContainsKey(door))
            {
                UpdateDoorRectangles(dwfxDoorRectangles[door], containerRect);
            }
            else
            {
                dwfxDoorRectangles.Add(door, new HashSet<object> { containerRect });
            }
        }

        /// <summary>
        /// Merges a new door piece into the first existing rectangle near it, or keeps it as a
        /// separate area.
        /// </summary>
        private void UpdateDoorRectangles(HashSet<object> currentRectsSet, Rect newRect)
        {
            // Grows the new rectangle by twice its size on each side. A 10 x 4 rect at (100, 50)
            // becomes 50 x 20 at (80, 42) for the nearness test only.
            Rect scaledNewRect = new Rect(
                newRect.X - 2 * newRect.Width,
                newRect.Y - 2 * newRect.Height,
                5 * newRect.Width,
                5 * newRect.Height);

            // The set holds boxed Rect values, hence the casts. Only the first nearby rectangle is
            // merged with the unscaled new rectangle.
            object returnedRect = currentRectsSet.FirstOrDefault(currentRect => scaledNewRect.IntersectsWith((Rect)currentRect));

            if (returnedRect != null)
            {
                currentRectsSet.Remove(returnedRect);
                currentRectsSet.Add(Rect.Union((Rect)returnedRect, newRect));
            }
            else
            {
                currentRectsSet.Add(newRect);
            }
        }

        /// <summary>
        /// Rooms and viewports produce three strings each and tags produce one; any other instance
        /// type produces none.
        /// </summary>
        private List<string> GetInstanceAnnotationStrings(DWFXInstance instance, FrameworkElement frameworkElement, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            if (instance is DWFXRoom room)
            {
                return new List<string>
                {
                    $"ZENVATRORoomNumber:{room.Number}",
                    $"ZENVATRORoomName:{room.Name}",
                    $"ZENVATRORoomGUID:{instance.UniqueId}"
                };
            }

            if (instance is DWFXViewport viewport)
            {
                return new List<string>
                {
                    $"ZENVATROSheetNumber:{viewport.SheetNumber}",
                    $"ZENVATROSheetName:{viewport.SheetName}",
                    $"ZENVATROViewName:{viewport.ViewName}"
                };
            }

            if (instance is DWFXDoorTag)
            {
                // Tag strings also carry the element's full bounds in PDF points, taken from
                // GetRealXRect.
                return new List<string> { $"ZENVATRODoorTag:{instance.UniqueId}({GetRealXRect(frameworkElement, pdfSheetPage, fixedPage)})" };
            }

            if (instance is DWFXRoomTag)
            {
                return new List<string> { $"ZENVATRORoomTag:{instance.UniqueId}({GetRealXRect(frameworkElement, pdfSheetPage, fixedPage)})" };
            }

            return new List<string>();
        }

        /// <summary>
        /// Each string is drawn in transparent ink at the element's centre, so it is invisible on
        /// the page but present as PDF text.
        /// </summary>
        private void DrawAnnotationStrings(List<string> strings, FrameworkElement frameworkElement, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            foreach (string str in strings)
            {
                pdfSheetPage.Formatter.DrawString(str, GetRandomFont(), XBrushes.Transparent, GetTextXRect(frameworkElement, pdfSheetPage, fixedPage), XStringFormats.TopLeft);
            }
        }

        private void DrawGlyphText(Glyphs text, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            pdfSheetPage.Formatter.DrawString(text.UnicodeString, GetRandomFont(), XBrushes.Transparent, GetTextXRect(text, pdfSheetPage, fixedPage), XStringFormats.TopLeft);
        }

        /// <summary>
        /// Each merged rectangle of a door receives the door's mark and GUID strings at its centre.
        /// </summary>
        private void DrawDoorAnnotations(Dictionary<DWFXDoor, HashSet<object>> dwfxDoorRectangles, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            foreach (KeyValuePair<DWFXDoor, HashSet<object>> pair in dwfxDoorRectangles)
            {
                foreach (Rect rect in pair.Value)
                {
                    List<string> strings = new List<string>();
                    strings.Add($"ZENVATRODoorMark:{pair.Key.Mark}");
                    strings.Add($"ZENVATRODoorGUID:{pair.Key.UniqueId}");

                    foreach (string str in strings)
                    {
                        pdfSheetPage.Formatter.DrawString(str, GetRandomFont(), XBrushes.Transparent, GetTextXRect(rect, pdfSheetPage, fixedPage), XStringFormats.TopLeft);
                    }
                }

            }
        }

        /// <summary>
        /// Random font to break the hash of pdf page
        /// </summary>
        private XFont GetRandomFont()
        {
            // NextDouble returns values in [0, 1), so sizes fall in [0.5, 1.5) points.
            return new XFont("Times New Roman", 0.5 + _sizeRandom.NextDouble());
        }

        /// <summary>
        /// Same recursive walk as ProcessVisualChildren, but it changes elements in place before
        /// rendering.
        /// </summary>
        private void FixDWFXVisual(Visual visual)
        {
            int visualChildVisualsCount = VisualTreeHelper.GetChildrenCount(visual);
            for (int index = 0; index < visualChildVisualsCount; index++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(visual, index);

                if (childVisual is FrameworkElement frameworkElement)
                {
                    FixFrameworkElement(frameworkElement);
                }

                FixDWFXVisual(childVisual);
            }
        }

        private void FixFrameworkElement(FrameworkElement frameworkElement)
        {
            //Fill of new Path defines with a new brush instance based on source image
            //It avoids: 
            //'Rendering of partial content for a brush in an isolated group' and 
            //'System.Windows.Media.Imaging.WritePixels requires locking the WriteableBitmap.'
            if (frameworkElement is System.Windows.Shapes.Path path)
            {
                FixPathElement(path, frameworkElement.Name);
            }
        }

        /// <summary>
        /// Room paths are sent to z-index -1 so they draw beneath their siblings in a panel; this
        /// relies on the refName map from the second package pass.
        /// </summary>
        private void FixPathElement(System.Windows.Shapes.Path path, string elementName)
        {
            if (_refNameDWFXInstancePairs.ContainsKey(elementName) && _refNameDWFXInstancePairs[elementName] is DWFXRoom)
            {
                // Z-index only changes draw order among children of the same Panel.
                Panel.SetZIndex(path, -1);
            }

            //if the path child element has a shader (pattern paint)
            if (path.Fill is ImageBrush imageBrush)
            {
                path.Fill = new ImageBrush(imageBrush.ImageSource) { Stretch = Stretch.Fill };
            }
        }

        /// <summary>
        /// Positions text at the centre of the element's own content bounds, mapped to PDF page
        /// units.
        /// </summary>
        private XRect GetTextXRect(FrameworkElement frameworkElement, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            //GetContentBounds gets a bounding rectangle for a visual, not including its descendants
            Rect fixedPageRect = frameworkElement.TransformToVisual(fixedPage).TransformBounds(VisualTreeHelper.GetContentBounds(frameworkElement));
            return GetTextXRect(fixedPageRect, pdfSheetPage, fixedPage);
        }

        /// <summary>
        /// Scales the centre from FixedPage units to PDF points. With ActualWidth 960 and a page
        /// width of 720 points, a centre x of 480 maps to 360.
        /// </summary>
        private XRect GetTextXRect(Rect bounds, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            // Uses a zero-size rectangle at the centre, so the top-left anchored text starts at
            // that point.
            Point pos = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            double x = pos.X / fixedPage.ActualWidth * (double)pdfSheetPage.Page.Width;
            double y = pos.Y / fixedPage.ActualHeight * (double)pdfSheetPage.Page.Height;
            return new XRect(double.IsNaN(x) ? 0 : x, double.IsNaN(y) ? 0 : y, 0, 0);
        }

        /// <summary>
        /// Same scaling as GetTextXRect, but keeps the full rectangle; NaN parts become 0.
        /// </summary>
        private XRect GetRealXRect(FrameworkElement frameworkElement, PdfSheetPage pdfSheetPage, FixedPage fixedPage)
        {
            //GetContentBounds gets a bounding rectangle for a visual, not including its descendants
            Rect bounds = frameworkElement.TransformToVisual(fixedPage).TransformBounds(VisualTreeHelper.GetContentBounds(frameworkElement));

            double x = bounds.Left / fixedPage.ActualWidth * (double)pdfSheetPage.Page.Width;
            double y = bounds.Top / fixedPage.ActualHeight * (double)pdfSheetPage.Page.Height;
            double width = bounds.Width / fixedPage.ActualWidth * (double)pdfSheetPage.Page.Width;
            double height = bounds.Height / fixedPage.ActualHeight * (double)pdfSheetPage.Page.Height;

            return new XRect(double.IsNaN(x) ? 0 : x, double.IsNaN(y) ? 0 : y, double.IsNaN(width) ? 0 : width, double.IsNaN(height) ? 0 : height);
        }

        /// <summary>
        /// Points every Glyphs element in a page part at the fallback font and drops its Indices,
        /// so text is laid out from the Unicode string with that font; any failure is logged and
        /// leaves the part as it was.
        /// </summary>
        private void FixXPSPage(PackagePart part)
        {
            try
            {
                string xml;
                using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Read))
                using (var reader = new StreamReader(stream))
                    xml = reader.ReadToEnd();

                // Whitespace is preserved so only the changed attributes differ in the rewritten
                // markup.
                XElement root = XElement.Parse(xml, LoadOptions.PreserveWhitespace);

                List<XElement> glyphElements = root.Descendants()
                                               .Where(element => element.Name.LocalName == "Glyphs")
                                               .ToList();
                if (glyphElements.Count == 0)
                    return;

                foreach (XElement glyph in glyphElements)
                {
                    glyph.SetAttributeValue("FontUri", FallbackFontPartUri);

                    // Setting an attribute to null removes it.
                    glyph.SetAttributeValue("Indices", null);
                }

                string modifiedXml = root.ToString(SaveOptions.DisableFormatting);

                // Turns any serialized Indices attribute that begins with a semicolon into one
                // that starts directly with its value.
                modifiedXml = modifiedXml.Replace("Indices=\";", "Indices=\"");

                InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs($"Replaced {glyphElements.Count} Glyph FontUri values with fallback font and cleared glyph indices in {part.Uri}."));

                // The part is rewritten through a second stream, after the reading stream has been
                // closed.
                using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Write))
                {
                    stream.Position = 0;
                    // Truncates first so that shorter new text leaves no bytes of the old markup
                    // at the end.
                    stream.SetLength(0);

                    using (var writer = new StreamWriter(stream))
                        writer.Write(modifiedXml);
                }
            }
            catch (Exception ex)
            {
                InfoNeedToBeLogged?.Invoke(this, new ProcessingEventArgs($"Cannot fix XPS page {part.Uri}: {ex.Message}"));
            }
        }

        /// <summary>
        /// Adds the font part once per package; an existing part at that URI is reused as is.
        /// </summary>
        private static void EnsureFallbackFontPart(Package package)
        {
            Uri fontUri = new Uri(FallbackFontPartUri, UriKind.Relative);
            if (package.PartExists(fontUri))
            {
                return;
            }

            using (Stream resourceStream = typeof(PDFFromDWFXGenerator).Assembly.GetManifestResourceStream(FallbackFontResourceName))
            {
                if (resourceStream == null)
                {
                    // A missing resource is not caught here, so it ends the whole package pass.
                    throw new InvalidOperationException(
                        $"Embedded font resource '{FallbackFontResourceName}' was not found.");
                }

                // Stored with the OpenType font content type and maximum compression.
                PackagePart fontPart = package.CreatePart(
                    fontUri,
                    "application/vnd.ms-opentype",
                    CompressionOption.Maximum);

                using (Stream fontStream = fontPart.GetStream(FileMode.Create, FileAccess.Write))
                {
                    resourceStream.CopyTo(fontStream);
                }
            }
        }

        /// <summary>
        /// Returning null gives this remoted object an unlimited lease, so the proxy used from the
        /// other AppDomain does not expire during long runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Trimmed, non-blank room names from the first pass, compared case-insensitively; used to
        /// find room-name text on rendered pages.
        /// </summary>
        private HashSet<string> GetKnownRoomNames()
        {
            return _nameDWFXInstancePairs.Values
                .OfType<DWFXRoom>()
                .Select(room => room.Name?.Trim())
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Snapshot of a room-name glyph: its trimmed text, its bounds in FixedPage coordinates,
        /// and the element itself.
        /// </summary>
        private class OriginalRoomGlyphInfo
        {
            public string Text { get; set; }
            public Rect Bounds { get; set; }
            public Glyphs Glyph { get; set; }
        }

        /// <summary>
        /// Treats doors with the same UniqueId as one key, so pieces of a door from different
        /// elements share one entry in the rectangle dictionary.
        /// </summary>
        private class DWFXDoorEqualityComparer : IEqualityComparer<DWFXDoor>
        {
            public bool Equals(DWFXDoor d1, DWFXDoor d2)
            {
                return d1.UniqueId == d2.UniqueId;
            }

            public int GetHashCode(DWFXDoor door)
            {
                return door.UniqueId.GetHashCode();
            }
        }

        /// <summary>
        /// Collects matches into a list rather than moving them during the walk, because
        /// reparenting changes the child counts the walk depends on.
        /// </summary>
        private void CollectOriginalRoomGlyphs(
    Visual visual,
    FixedPage fixedPage,
    HashSet<string> knownRoomNames,
    List<OriginalRoomGlyphInfo> result)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(visual);

            for (int i = 0; i < childCount; i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(visual, i);

                // Matching uses the set's case-insensitive comparer on the trimmed Unicode text.
                if (childVisual is Glyphs glyphs)
                {
                    string text = glyphs.UnicodeString?.Trim();

                    if (!string.IsNullOrWhiteSpace(text) && knownRoomNames.Contains(text))
                    {
                        try
                        {
                            Rect localBounds = VisualTreeHelper.GetContentBounds(glyphs);
                            Rect fixedPageBounds = glyphs.TransformToVisual(fixedPage).TransformBounds(localBounds);

                            // Glyphs with empty or zero-size bounds are skipped; errors from the
                            // transform are ignored and the walk continues.
                            if (!fixedPageBounds.IsEmpty && fixedPageBounds.Width > 0 && fixedPageBounds.Height > 0)
                            {
                                result.Add(new OriginalRoomGlyphInfo
                                {
                                    Text = text,
                                    Bounds = fixedPageBounds,
                                    Glyph = glyphs
                                });
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                CollectOriginalRoomGlyphs(childVisual, fixedPage, knownRoomNames, result);
            }
        }

        /// <summary>
        /// Moves each visible room-name glyph to the top of the FixedPage so later fixes, such as
        /// sending room paths to -1, cannot hide it under other content.
        /// </summary>
        private void ReparentOriginalRoomGlyphsAfterFix(FixedPage fixedPage)
        {
            if (fixedPage == null)
                return;

            HashSet<string> knownRoomNames = GetKnownRoomNames();

            if (knownRoomNames == null || knownRoomNames.Count == 0)
                return;

            List<OriginalRoomGlyphInfo> roomGlyphs = new List<OriginalRoomGlyphInfo>();
            // The page is both the root of the walk and the coordinate space for the bounds.
            CollectOriginalRoomGlyphs(fixedPage, fixedPage, knownRoomNames, roomGlyphs);

            if (roomGlyphs.Count == 0)
                return;

            foreach (OriginalRoomGlyphInfo info in roomGlyphs)
            {
                try
                {
                    Glyphs glyph = info.Glyph;
                    if (glyph == null)
                        continue;

                    // The em size is the glyph box height, but at least 8. A box 6 high gives size
                    // 8.
                    glyph.FontRenderingEmSize = Math.Max(info.Bounds.Height, 8);

                    // The origin is on the baseline at the bottom-left of the recorded box: bounds
                    // (200, 300, 80, 6) give origin (200, 306), in FixedPage coordinates, which
                    // match once the glyph is a direct child of the page.
                    glyph.OriginX = info.Bounds.X;
                    glyph.OriginY = info.Bounds.Y + info.Bounds.Height;

                    glyph.Opacity = 1;
                    glyph.Visibility = Visibility.Visible;
                    glyph.Clip = null;

                    // Only glyphs whose parent is a Panel are moved; others keep their new size
                    // and origin but stay where they are.
                    if (VisualTreeHelper.GetParent(glyph) is Panel parentPanel)
                    {
                        parentPanel.Children.Remove(glyph);

                        // A z-index of 100000 places the glyph above the page's other children.
                        Panel.SetZIndex(glyph, 100000);

                        fixedPage.Children.Add(glyph);

                        glyph.InvalidateVisual();
                        glyph.InvalidateMeasure();
                        glyph.InvalidateArrange();
                    }
                }
                catch (Exception ex)
                {
                    InfoNeedToBeLogged?.Invoke(this,
                        new ProcessingEventArgs("[ReparentOriginalRoomGlyphsAfterFix] Failed for '" + info.Text + "': " + ex.Message));
                }
            }
        }
    }
}
