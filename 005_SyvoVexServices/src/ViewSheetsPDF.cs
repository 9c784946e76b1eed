/*
 * Turns a set of Revit sheets into PDF files in two stages: the sheets are exported to one DWFX
 * file inside a transaction that is always rolled back, then a PDFFromDWFXGenerator converts that
 * file into PDFs. A single shared instance is reset and filled through GetInstance, which also
 * builds lookup tables from export ids and element ids to UniqueIds for viewports, rooms, doors,
 * tags and title blocks in the host model and its loaded links. Progress is reported through
 * ProcessStatusChanged on a 0–1000 scale, and cancellation is checked between steps. A static
 * Windows session-switch handler can pause a running conversion and make the generation loop wait
 * for unlock, then retry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Microsoft.Win32;
using SyvoVex.Models;
using SyvoVex.Services.Common;
using SyvoVex.Services.Send;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

#pragma warning disable SYSLIB0050

namespace SyvoVex.Services
{
	/// <summary>
	/// Reached across app domains by reference; the lifetime override at the end of the class keeps
	/// the remote object alive.
	/// </summary>
	[Serializable]
	public class ViewSheetsPDF : MarshalByRefObject
	{
		/// <summary>
		/// Sent as a status message when conversion is held back until the Windows session is
		/// unlocked or reconnected.
		/// </summary>
		public const string PDFGenerationPausedMessage = "PDF generation is paused";

		/// <summary>
		/// Message indicating the PDF generation process has started.
		/// </summary>
		public const string PDFGenerationStartedMessage = "PDF generation is started";

		/// <summary>
		/// Interval to poll session state in milliseconds.
		/// </summary>
		private const int SessionStatePollIntervalMs = 500;
		/// <summary>
		/// Holds the sheets to export, in caller order; failed-sheet indexes reported by the
		/// generator refer to positions in this list.
		/// </summary>
		private List<ViewSheetModel> _sheets;
		private Document _document;
		/// <summary>
		/// Holds the active generator only while a conversion runs, so the static session-switch
		/// handler can reach it; null at other times.
		/// </summary>
		private PDFFromDWFXGenerator _generator;

		/// <summary>
		/// Set when DWFX export, file waiting or PDF conversion fails, and overwritten with the
		/// generator's own error flag after each conversion attempt.
		/// </summary>
		public bool ErrorWhileSheetCreationOccured { get; set; }
		/// <summary>
		/// Copied from the generator after each conversion attempt.
		/// </summary>
		public List<int> FilePageStartIndexes { get; private set; } = new List<int>();
		/// <summary>
		/// Maps a viewport's export id, as a string, to its UniqueId; rebuilt by Init and emptied
		/// by Clear.
		/// </summary>
		public Dictionary<string, string> viewportGuids = new Dictionary<string, string>();
		/// <summary>
		/// Door and room tag tables are keyed by the tag's integer element id and hold the tagged
		/// element's UniqueId, or an empty string when it cannot be resolved.
		/// </summary>
		public Dictionary<string, string> doorTagGuids = new Dictionary<string, string>();
		public Dictionary<string, string> roomTagGuids = new Dictionary<string, string>();
		public Dictionary<string, string> titleBlockGuids = new Dictionary<string, string>();
		public Dictionary<string, string> roomGuids = new Dictionary<string, string>();
		public Dictionary<string, string> doorGuids = new Dictionary<string, string>();
		public readonly bool AITagsEnabled;

		private static bool? IsObsolete = null;

		/// <summary>
		/// Chooses how tagged elements are read: on API assemblies below version 22 the
		/// TaggedElementId property is used, otherwise GetTaggedElementIds; both are reached by
		/// reflection. The result is cached in a static field after the first call.
		/// </summary>
		public static bool UseObsoleteGetTaggedElementLogic()
		{
			if (IsObsolete == null)
			{
				IsObsolete = typeof(Parameter).Assembly.GetName().Version < Version.Parse("22.0.0.0");
			}
			return IsObsolete.Value;
		}

		/// <summary>
		/// Progress runs from 0 to 1000; the first half (500) covers DWFX export and the conversion
		/// reports the rest.
		/// </summary>
		internal const int PdfPhaseScale = 1000;
		internal const int DwfxExportShare = PdfPhaseScale / 2;

		/// <summary>
		/// Single shared instance, also used by the static session-switch handler to find the
		/// running generator.
		/// </summary>
		private static ViewSheetsPDF _instance;

		public event ProcessingHandler ProcessStatusChanged;

		/// <summary>
		/// Every call clears the shared instance and loads the new document and sheets, so a caller
		/// still holding an earlier reference sees the new state as well.
		/// </summary>
		public static ViewSheetsPDF GetInstance(Document document, IEnumerable<ViewSheetModel> sheets)
		{
			if (_instance == null)
				_instance = new ViewSheetsPDF();
			_instance.Clear();
			_instance.Init(document, sheets);
			return _instance;
		}

		private ViewSheetsPDF()
		{
		}

		/// <summary>
		/// Builds the lookup tables in order: host rooms and doors, viewports, then each linked
		/// model's rooms and doors, then tags and title blocks.
		/// </summary>
		private void Init(Document document, IEnumerable<ViewSheetModel> sheets)
		{
			_sheets = sheets.ToList();
			_document = document;

			roomGuids = GetRoomGuids(_document).ToDictionary(d => d.Key, d => d.Value);
			doorGuids = GetDoorGuids(_document).ToDictionary(d => d.Key, d => d.Value);
			// Viewport keys come from ExportUtils.GetExportId, matching the ids written into the
			// exported DWFX data.
			viewportGuids = new FilteredElementCollector(document)
				.OfClass(typeof(Viewport)).Select(viewport => new KeyValuePair<string, string>(ExportUtils.GetExportId(document, viewport.Id).ToString(), viewport.UniqueId))
				.ToDictionary(d => d.Key, d => d.Value);

			// Loaded links are grouped by link type, so a model placed several times is read once
			// through its first instance.
			foreach (var linkedDoc in new FilteredElementCollector(_document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
				.Where(instance => instance.GetLinkDocument() != null).ToList().GroupBy(i => i.GetTypeId()))
			{
				// After concatenating, grouping by key and taking First keeps the existing entry
				// on a key clash, so host entries win over linked ones and earlier links over
				// later ones.
				roomGuids = roomGuids.Concat(GetRoomGuids(linkedDoc.FirstOrDefault().GetLinkDocument())).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
				doorGuids = doorGuids.Concat(GetDoorGuids(linkedDoc.FirstOrDefault().GetLinkDocument())).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
			}

			if (AITagsEnabled)
			{
				doorTagGuids = GetDoorTags(document);
				roomTagGuids = GetRoomTags(document);
			}

			titleBlockGuids = GetTitleBlocks(document);
		}

		public void Clear()
		{
			ErrorWhileSheetCreationOccured = false;
			_sheets = null;
			_document = null;
			FilePageStartIndexes = new List<int>();
			viewportGuids = new Dictionary<string, string>();
			doorTagGuids = new Dictionary<string, string>();
			roomTagGuids = new Dictionary<string, string>();
			titleBlockGuids = new Dictionary<string, string>();
			roomGuids = new Dictionary<string, string>();
			doorGuids = new Dictionary<string, string>();
		}

		private static IEnumerable<KeyValuePair<string, string>> GetRoomGuids(Document document)
		{
			// Keeps only elements whose runtime type is exactly Room; other spatial elements such
			// as areas or spaces are skipped.
			return new FilteredElementCollector(document).OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().Where(room => room.GetType() == typeof(Autodesk.Revit.DB.Architecture.Room))
				.Select(r => new KeyValuePair<string, string>(ExportUtils.GetExportId(document, r.Id).ToString(), r.UniqueId));
		}

		private static IEnumerable<KeyValuePair<string, string>> GetDoorGuids(Document document)
		{
			// Each door is keyed by its own export id, but a door nested inside another door
			// family maps to the UniqueId of that outer door.
			return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Doors).WhereElementIsNotElementType().Select(door =>
			{
				var parent = (door as FamilyInstance)?.SuperComponent;
				var hostElement = parent != null && RevitApiHelper.GetIntValue(parent.Category.Id) == ((int)BuiltInCategory.OST_Doors) ? parent : door;
				return new KeyValuePair<string, string>(ExportUtils.GetExportId(document, door.Id).ToString(), hostElement.UniqueId);
			});
		}

		private static Dictionary<string, string> GetDoorTags(Document document)
		{
			// Both branches keep only tags that point to a host or linked element, then resolve
			// the host element directly or go through the link instance to the linked document.
			if (UseObsoleteGetTaggedElementLogic())
			{
				return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_DoorTags).Where(element => element is IndependentTag).Cast<IndependentTag>()
					.Where(t => ((t.GetType().GetProperty("TaggedElementId").GetValue(t)) as LinkElementId).HostElementId != ElementId.InvalidElementId || ((t.GetType().GetProperty("TaggedElementId").GetValue(t)) as LinkElementId).LinkedElementId != ElementId.InvalidElementId)
					.Select(t =>
					{
						var id = (t.GetType().GetProperty("TaggedElementId").GetValue(t)) as LinkElementId;
						var uniqueId = string.Empty;
						if (id.HostElementId != ElementId.InvalidElementId)
							uniqueId = document.GetElement(id.HostElementId)?.UniqueId ?? string.Empty;
						else
							uniqueId = (document.GetElement(id.LinkInstanceId) as RevitLinkInstance)?.GetLinkDocument()?.GetElement(id.LinkedElementId)?.UniqueId ?? string.Empty;

						return new KeyValuePair<string, string>(RevitApiHelper.GetIntValue(t.Id).ToString(), uniqueId);
					}).ToDictionary(d => d.Key, d => d.Value);
			}
			else
			{
				// In this branch only the first id returned by GetTaggedElementIds is used, so for
				// a tag on several elements the others are ignored.
				return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_DoorTags).Where(element => element is IndependentTag).Cast<IndependentTag>()
					.Where(t => (((t.GetType().GetMethod("GetTaggedElementIds").Invoke(t, null) as ICollection<LinkElementId>).FirstOrDefault()?.HostElementId ?? ElementId.InvalidElementId) != ElementId.InvalidElementId) ||
								(((t.GetType().GetMethod("GetTaggedElementIds").Invoke(t, null) as ICollection<LinkElementId>).FirstOrDefault()?.LinkedElementId ?? ElementId.InvalidElementId) != ElementId.InvalidElementId))
								.Select(t =>
								{
									var id = (t.GetType().GetMethod("GetTaggedElementIds").Invoke(t, null) as ICollection<LinkElementId>).FirstOrDefault();
									var uniqueId = string.Empty;
									if (id.HostElementId != ElementId.InvalidElementId)
										uniqueId = document.GetElement(id.HostElementId)?.UniqueId ?? string.Empty;
									else
										uniqueId = (document.GetElement(id.LinkInstanceId) as RevitLinkInstance)?.GetLinkDocument()?.GetElement(id.LinkedElementId)?.UniqueId ?? string.Empty;

									return new KeyValuePair<string, string>(RevitApiHelper.GetIntValue(t.Id).ToString(), uniqueId);
								}).ToDictionary(d => d.Key, d => d.Value);
			}
		}

		private static Dictionary<string, string> GetRoomTags(Document document)
		{
			// Room tags expose their target through TaggedRoomId, so no reflection is needed here.
			return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RoomTags)
				.Where(element => element is RoomTag).Cast<RoomTag>().Where(t => t.TaggedRoomId.HostElementId != ElementId.InvalidElementId || t.TaggedRoomId.LinkedElementId != ElementId.InvalidElementId)
				.Select(t =>
				{
					var uniqueId = string.Empty;
					if (t.TaggedRoomId.HostElementId != ElementId.InvalidElementId)
						uniqueId = document.GetElement(t.TaggedRoomId.HostElementId)?.UniqueId ?? string.Empty;
					else
						uniqueId = (document.GetElement(t.TaggedRoomId.LinkInstanceId) as RevitLinkInstance)?.GetLinkDocument()?.GetElement(t.TaggedRoomId.LinkedElementId)?.UniqueId ?? string.Empty;

					return new KeyValuePair<string, string>(RevitApiHelper.GetIntValue(t.Id).ToString(), uniqueId);
				}).ToDictionary(d => d.Key, d => d.Value);
		}

		private static Dictionary<string, string> GetTitleBlocks(Document document)
		{
			// Only family instances are kept, which leaves out title block types.
			return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_TitleBlocks).OfClass(typeof(FamilyInstance)).Select(t => new KeyValuePair<string, string>(RevitApiHelper.GetIntValue(t.Id).ToString(), t.UniqueId)).ToDictionary(d => d.Key, d => d.Value);
		}

		/// <summary>
		/// Returns the full path of the DWFX file, or an empty string when Document.Export reports
		/// failure. Throws OperationCanceledException if cancellation was seen, but only after the
		/// transaction has been rolled back.
		/// </summary>
		private string ExportViewsToDWF(Document document, CancellationToken cancellationToken)
		{
			var dwfxFileName = string.Empty;
			// Merged views yield one DWFX package; object data and areas are exported so the PDF
			// stage can relate page content to model elements.
			var options = new DWFXExportOptions()
			{
				MergedViews = true,
				ExportObjectData = true,
				ExportingAreas = true
			};
			var views = BuildViewSetFromSheets();
			bool cancelled = false;
			// The transaction is always rolled back in finally, so any change made to the model
			// while preparing or exporting is discarded.
			using (var trans = new Transaction(document, "DWF Export"))
			{
				trans.Start();
				try
				{
					cancelled = !ProcessSheetsForExport(document, views, cancellationToken);
					if (!cancelled && !cancellationToken.IsCancellationRequested)
					{
						var fileName = GetNameForDWFXFile();

						// Export receives the name without extension and adds .dwfx itself; the
						// full path is rebuilt afterwards for the caller.
						if (document.Export(RegistryService.UserDataFolderPath, Path.GetFileNameWithoutExtension(fileName), views, options))
						{
							dwfxFileName = Path.Combine(RegistryService.UserDataFolderPath, fileName);
						}
					}
					else
					{
						SendCancellationLog.Observed("dwfx: before Document.Export");
						cancelled = true;
					}
				}
				finally
				{
					trans.RollBack();
				}
			}

			if (cancelled)
			{
				throw new OperationCanceledException(cancellationToken);
			}

			return dwfxFileName;
		}

		/// <summary>
		/// Sheets whose document is a linked model are skipped, since only host sheets can be
		/// exported from this document.
		/// </summary>
		private ViewSet BuildViewSetFromSheets()
		{
			var views = new ViewSet();
			foreach (var view in _sheets)
			{
				if (!view.Sheet.Document.IsLinked)
				{
					views.Insert(view.Sheet);
				}
			}
			return views;
		}

		/// <summary>
		/// Returns false as soon as cancellation is seen, before the next sheet is handled. For
		/// each host sheet with title blocks it counts the sheet elements lying outside their
		/// combined outline and logs that count.
		/// </summary>
		private bool ProcessSheetsForExport(Document document, ViewSet views, CancellationToken cancellationToken)
		{
			foreach (var view in _sheets)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					SendCancellationLog.Observed($"dwfx: preparing sheet [{view.Name}]");
					return false;
				}

				if (!view.Sheet.Document.IsLinked)
				{
					var titleBlockBoundingBox = GetTitleBlockBoundingBoxes(document, view);

					if (titleBlockBoundingBox.Any())
					{
						var combinedTitleBlockBoundingBox = CalculateCombinedOutline(titleBlockBoundingBox);

						var approximateTitleBlockDiagonal = combinedTitleBlockBoundingBox.GetDiagonalLength();
						// Tolerance is 2% of the outline diagonal; for example, a diagonal of 4
						// feet gives 0.08 feet.
						var tolerance = approximateTitleBlockDiagonal * 0.02;
						var outsideViewportBounds = FindElementsOutsideOutline(document, view, combinedTitleBlockBoundingBox, tolerance);

						LoggerService.LogInfo($"Elements to hide number: {outsideViewportBounds.Count()}");
					}

					views.Insert(view.Sheet);
				}
			}
			return true;
		}

		private List<BoundingBoxXYZ> GetTitleBlockBoundingBoxes(Document document, ViewSheetModel view)
		{
			return new FilteredElementCollector(document, view.Sheet.Id)
				.OfCategory(BuiltInCategory.OST_TitleBlocks).Select(titleBlock => titleBlock.get_BoundingBox(view.Sheet)).ToList();
		}

		/// <summary>
		/// Starts from extreme values so the first box sets the bounds. For boxes spanning
		/// (0,0)–(2,1) and (1,−1)–(3,0) the result is (0,−1)–(3,1) in X and Y.
		/// </summary>
		private Outline CalculateCombinedOutline(List<BoundingBoxXYZ> titleBlockBoxes)
		{
			XYZ min = new XYZ(int.MaxValue, int.MaxValue, int.MaxValue);
			XYZ max = new XYZ(int.MinValue, int.MinValue, int.MinValue);

			foreach (var box in titleBlockBoxes)
			{
				min = new XYZ(Math.Min(min.X, box.Min.X), Math.Min(min.Y, box.Min.Y), Math.Min(min.Z, box.Min.Z));
				max = new XYZ(Math.Max(max.X, box.Max.X), Math.Max(max.Y, box.Max.Y), Math.Max(max.Z, box.Max.Z));
			}

			return new Outline(min, max);
		}

		/// <summary>
		/// Collects every element owned by the sheet whose bounding box in that sheet is not inside
		/// the outline.
		/// </summary>
		private List<ElementId> FindElementsOutsideOutline(Document document, ViewSheetModel view, Outline viewOutline, double tolerance)
		{
			return new FilteredElementCollector(document, view.Sheet.Id)
				.Where(e => IsElementOutsideOutline(e, view.Sheet, viewOutline, tolerance))
				.Select(e => e.Id)
				.ToList();
		}

		/// <summary>
		/// Elements without a bounding box in the sheet count as inside.
		/// </summary>
		private bool IsElementOutsideOutline(Element element, ViewSheet sheet, Outline viewOutline, double tolerance)
		{
			var elementBoundingBox = element.get_BoundingBox(sheet);
			if (elementBoundingBox != null)
			{
				// The element's Z range is replaced with the outline's so that only the X and Y
				// extents decide containment.
				elementBoundingBox.Max = new XYZ(
					elementBoundingBox.Max.X,
					elementBoundingBox.Max.Y,
					viewOutline.MaximumPoint.Z
				);

				elementBoundingBox.Min = new XYZ(
					elementBoundingBox.Min.X,
					elementBoundingBox.Min.Y,
					viewOutline.MinimumPoint.Z
				);
			}

			if (elementBoundingBox != null && !viewOutline.ContainsOtherOutline(new Outline(elementBoundingBox.Min, elementBoundingBox.Max), tolerance))
			{
				LoggerService.LogInfo($"Element {element.Category.Name} is outside the outline.");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns an empty list when DWFX export fails or is cancelled, otherwise whatever the
		/// conversion loop produced.
		/// </summary>
		public List<string> CreatePDFs(CancellationToken cancellationToken)
		{
			LoggerService.LogInfo("CreatePDFs: Starting PDF creation process.");
			ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs("generating PDF" + System.Environment.NewLine + "exporting sheets from Revit", 0, PdfPhaseScale, true));

			var views = new List<View>(new FilteredElementCollector(_document)
				.OfClass(typeof(View)).WhereElementIsNotElementType().Cast<View>());
			LoggerService.LogInfo($"CreatePDFs: Found {views.Count()} views in the document.");

			var viewsKeepingTemporaryViewState = new List<Tuple<View, bool>>();
			foreach (var view in views)
			{
				viewsKeepingTemporaryViewState.Add(new Tuple<View, bool>(view, view.IsTemporaryHideIsolateActive()));
			}

			// Export and file waiting both have to succeed before any PDF work starts; failures
			// are already recorded on the sheets.
			string dwfxFileName = ExportDWFXWithErrorHandling(cancellationToken);
			if (string.IsNullOrEmpty(dwfxFileName))
			{
				return new List<string>();
			}

			ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs("generating PDF" + System.Environment.NewLine + "preparing pages", DwfxExportShare, PdfPhaseScale, false));

			var resultPDFFiles = GeneratePDFsFromDWFX(dwfxFileName, cancellationToken);
			LoggerService.LogInfo($"CreatePDFs: PDF creation process completed. Result file count: {resultPDFFiles?.Count ?? 0}");
			return resultPDFFiles;
		}

		/// <summary>
		/// Cancellation only returns an empty string, while other exceptions and a missing or
		/// locked file also set the error flag and mark every sheet as failed.
		/// </summary>
		private string ExportDWFXWithErrorHandling(CancellationToken cancellationToken)
		{
			LoggerService.LogInfo("CreatePDFs: Exporting views to DWFX.");
			string dwfxFileName = string.Empty;
			try
			{
				dwfxFileName = ExportViewsToDWF(_document, cancellationToken);
				LoggerService.LogInfo($"CreatePDFs: DWFX export completed. DWFX file: '{dwfxFileName}'");
			}
			catch (OperationCanceledException)
			{
				LoggerService.LogInfo("CreatePDFs: DWFX export canceled.");
				return string.Empty;
			}
			catch (Exception ex)
			{
				LoggerService.LogInfo($"CreatePDFs: Exception during DWFX export: {ex}");
				ErrorWhileSheetCreationOccured = true;
				_sheets.ForEach(sheet => sheet.IsExportSuccessful = false);
				return string.Empty;
			}

			// The exported file may still be being written, so it is polled until it can be opened
			// for reading.
			if (string.IsNullOrEmpty(dwfxFileName) || !WaitForFileExistsAndAccessible(dwfxFileName, cancellationToken))
			{
				LoggerService.LogInfo($"CreatePDFs: DWFX file '{dwfxFileName}' does not exist or is inaccessible after waiting.");
				ErrorWhileSheetCreationOccured = true;
				_sheets.ForEach(sheet => sheet.IsExportSuccessful = false);
				return string.Empty;
			}
			return dwfxFileName;
		}

		/// <summary>
		/// Runs one conversion per pass and repeats only when a session lock or remote disconnect
		/// cancelled the pass and the caller has not cancelled. Each pass first waits for the
		/// session to come back.
		/// </summary>
		private List<string> GeneratePDFsFromDWFX(string dwfxFileName, CancellationToken cancellationToken)
		{
			var resultPDFFiles = new List<string>();
			do
			{
				LoggerService.LogInfo("CreatePDFs: PDF creation iteration start.");

				// Cleared before each pass; the session-switch handler sets it again if the
				// session is locked during this pass.
				_sessionSwitchOccured = false;
				HandleSessionStateIfNeeded(cancellationToken);

				if (cancellationToken.IsCancellationRequested)
				{
					SendCancellationLog.Observed("pdf: before generating PDFs from DWFX");
					LoggerService.LogInfo("CreatePDFs: Cancellation requested, skipping PDF generation.");
					break;
				}
				// Cancellation is passed to the generator through its flag right away if already
				// requested, and later through the token registration, which is disposed in
				// finally.
				PDFFromDWFXGenerator generator = CreatePDFGenerator();
				if (cancellationToken.IsCancellationRequested)
				{
					generator.IsCancellationRequested = true;
				}
				var tokenRegistration = cancellationToken.Register(() =>
				{
					generator.IsCancellationRequested = true;
				});
				try
				{
					resultPDFFiles = ExecutePDFGeneration(generator, dwfxFileName);
				}
				catch (Exception ex)
				{
					LoggerService.LogInfo($"CreatePDFs: Exception during PDF generation: {ex}");
					ErrorWhileSheetCreationOccured = true;
					_sheets.ForEach(sheet => sheet.IsExportSuccessful = false);
				}
				finally
				{
					tokenRegistration.Dispose();
					CleanupPDFGenerator();
				}
			} while (_sessionSwitchOccured && !cancellationToken.IsCancellationRequested);
			return resultPDFFiles;
		}

		/// <summary>
		/// Blocks the caller while the session is locked, checking every 500 ms; a cancelled token
		/// ends the wait at once and returns without sending the started message.
		/// </summary>
		private void HandleSessionStateIfNeeded(CancellationToken cancellationToken)
		{
			if (!_waitForProperSessionState)
				return;

			LoggerService.LogInfo("CreatePDFs: Waiting for proper session state.");
			ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs(PDFGenerationPausedMessage));
			while (_waitForProperSessionState)
			{
				if (cancellationToken.WaitHandle.WaitOne(SessionStatePollIntervalMs))
				{
					LoggerService.LogInfo("CreatePDFs: Cancellation requested while waiting for proper session state.");
					return;
				}
			}
			ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs(PDFGenerationStartedMessage));
		}

		private PDFFromDWFXGenerator CreatePDFGenerator()
		{
			LoggerService.LogInfo("CreatePDFs: Creating PDF generator instance.");
			_generator = new PDFFromDWFXGenerator();
			_generator.InfoNeedToBeLogged += OnInfoNeedToBeLogged;
			_generator.PDFStatusChanged += OnPDFStatusChanged;
			return _generator;
		}

		/// <summary>
		/// If a session switch happened before this call, conversion is skipped, but error state,
		/// page indexes and failed sheets are still taken from the generator.
		/// </summary>
		private List<string> ExecutePDFGeneration(PDFFromDWFXGenerator generator, string dwfxFileName)
		{
			List<string> resultPDFFiles = new List<string>();
			if (!_sessionSwitchOccured)
			{
				LoggerService.LogInfo($"CreatePDFs: Calling GenerateFromDWF with DWFX file '{dwfxFileName}'.");
				resultPDFFiles = generator.GenerateFromDWF(this, dwfxFileName);
				LoggerService.LogInfo($"CreatePDFs: GenerateFromDWF returned {resultPDFFiles?.Count ?? 0} file(s).");
			}

			ErrorWhileSheetCreationOccured = generator.ErrorWhileImageCreationOccured;
			FilePageStartIndexes = generator.FilePageStartIndexes;
			MarkFailedSheets(generator.FailedSheetIndexes);

			return resultPDFFiles;
		}

		/// <summary>
		/// Indexes outside the sheet list are logged and ignored rather than thrown.
		/// </summary>
		private void MarkFailedSheets(List<int> failedSheetIndexes)
		{
			foreach (var idx in failedSheetIndexes)
			{
				if (idx >= 0 && idx < _sheets.Count)
				{
					_sheets[idx].IsExportSuccessful = false;
					LoggerService.LogInfo($"CreatePDFs: Sheet at index {idx} marked as export failed.");
				}
				else
				{
					LoggerService.LogInfo($"CreatePDFs: FailedSheetIndexes contains invalid index {idx}.");
				}
			}
		}

		/// <summary>
		/// Clearing the field stops the session-switch handler from pausing generation when no
		/// conversion is running.
		/// </summary>
		private void CleanupPDFGenerator()
		{
			_generator = null;
		}

		/// <summary>
		/// Runs on the system event thread. A lock or remote disconnect pauses only a conversion
		/// already running, by cancelling it and asking the loop to wait; an unlock or remote
		/// connect lets the waiting loop continue. Other reasons are only logged.
		/// </summary>
		public static void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
		{
			try
			{
				if (!OperatingSystem.IsWindows())
					return;

				LoggerService.LogInfo($"Session switch occured: {e.Reason}");

				if (_instance == null)
					return;

				var isLoggedOutOrLocked = e.Reason == SessionSwitchReason.RemoteDisconnect ||
											 e.Reason == SessionSwitchReason.SessionLock;
				var isLoggedInOrUnlocked = e.Reason == SessionSwitchReason.RemoteConnect ||
											 e.Reason == SessionSwitchReason.SessionUnlock;

				if (isLoggedOutOrLocked)
				{
					// If generation is active, request cancellation and wait for proper session
					if (_instance._generator != null)
					{
						_instance._sessionSwitchOccured = true;
						_instance._waitForProperSessionState = true;
						_instance._generator.IsCancellationRequested = true;
						LoggerService.LogInfo("PDF generation paused due to session switch.");
					}
				}
				else if (isLoggedInOrUnlocked)
				{
					// Session restored, allow resume without cancelling
					_instance._waitForProperSessionState = false;
					LoggerService.LogInfo("PDF generation can be resumed after session switch.");
				}
			}
			catch (Exception ex)
			{
				LoggerService.LogInfo($"Session switch handling failed: {ex}");
			}
		}

		/// <summary>
		/// Waits for the file to exist and be accessible.
		/// </summary>
		private static bool WaitForFileExistsAndAccessible(string filePath, CancellationToken cancellationToken, int timeoutMs = 10000, int pollIntervalMs = 500)
		{
			int elapsed = 0;
			while (elapsed < timeoutMs)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					LoggerService.LogInfo($"WaitForFileExistsAndAccessible: Cancellation requested while waiting for '{filePath}'.");
					return false;
				}
				if (File.Exists(filePath))
				{
					try
					{
						// Opening with FileShare.Read fails while another process still holds the
						// file for writing, which is what shows the export is finished.
						using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							LoggerService.LogInfo($"WaitForFileExistsAndAccessible: File '{filePath}' is accessible after waiting {elapsed} ms.");
							return true;
						}
					}
					catch (IOException ex)
					{
						LoggerService.LogInfo($"WaitForFileExistsAndAccessible: IOException for '{filePath}' after {elapsed} ms: {ex.Message}");
					}
					catch (UnauthorizedAccessException ex)
					{
						LoggerService.LogInfo($"WaitForFileExistsAndAccessible: UnauthorizedAccessException for '{filePath}' after {elapsed} ms: {ex.Message}");
					}
					catch (Exception ex)
					{
						LoggerService.LogInfo($"WaitForFileExistsAndAccessible: Unexpected error for '{filePath}' after {elapsed} ms: {ex}");
						break;
					}
				}
				else
				{
					LoggerService.LogInfo($"WaitForFileExistsAndAccessible: File '{filePath}' does not exist yet after {elapsed} ms.");
				}
				if (cancellationToken.WaitHandle.WaitOne(pollIntervalMs))
				{
					LoggerService.LogInfo($"WaitForFileExistsAndAccessible: Cancellation requested while waiting for '{filePath}'.");
					return false;
				}
				elapsed += pollIntervalMs;
			}
			LoggerService.LogInfo($"WaitForFileExistsAndAccessible: File '{filePath}' is not accessible after waiting {elapsed} ms.");
			return false;
		}

		private void OnInfoNeedToBeLogged(object sender, ProcessingEventArgs args)
		{
			LoggerService.LogInfo(args.Message);
		}

		/// <summary>
		/// Progress events from the generator are passed on unchanged, keeping the generator as the
		/// sender.
		/// </summary>
		private void OnPDFStatusChanged(object sender, ProcessingEventArgs args)
		{
			ProcessStatusChanged?.Invoke(sender, args);
		}


		#region Helper methods

		/// <summary>
		/// The name holds the Revit major version and the current UTC time to the second, without
		/// zero padding.
		/// </summary>
		private static string GetNameForDWFXFile()
		{
			var dateTime = DateTime.UtcNow;
			var fileName = $"Revit{ServiceManager.GetRevitMajorVersionForFileName()}_dwfx_{dateTime.Month}-{dateTime.Day}-{dateTime.Year}_{dateTime.Hour}-{dateTime.Minute}-{dateTime.Second}.dwfx";
			return fileName;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the session switch occurred.
		/// </summary>
		private volatile bool _sessionSwitchOccured = false;

		/// <summary>
		/// Gets or sets a value indicating whether the PDF generation required session restoration.
		/// </summary>
		private volatile bool _waitForProperSessionState = false;

		#endregion

		/// <summary>
		/// Returning null gives the remoting object no lease timeout, so it stays reachable for as
		/// long as its app domain exists.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#pragma warning restore SYSLIB0050
	}
}
