/*
 * Runs a Revit command that opens a modal find-and-replace window over element parameter values.
 * Every change the window makes happens inside one transaction group, so the whole session can be
 * rolled back or committed at the end. Execute builds the category list and subscribes to the view
 * model's find and replace events. Those events fill two sets of distinct found and replaced
 * matches and drive a red-highlighted preview of the selected match. After the window closes, the
 * view model's NeedUndo flag decides between rollback and commit, and a usage metric with the
 * counts and elapsed time is logged. GetParameters gathers parameter names from a room and from
 * furniture instances, falling back to linked documents when the host has no furniture.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using SyvoVex.Models;
using SyvoVex.Models.FindAndReplace;
using SyvoVex.Services;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.OtherTools;
using SyvoVex.Views.Models.OtherTools.FindAndReplace;
using SyvoVex.Views.OtherTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using Category = Autodesk.Revit.DB.Category;

namespace SyvoVex;

/// <summary>
/// Manual transaction mode is required so that the command can start its own TransactionGroup
/// below.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class FindAndReplaceCommand : BaseCommand, IExternalCommand
{
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		try
		{
			CommandHelper.ShowPremiumAcknowledged();
			IntPtr mainWindowHandleForCommand = CommandHelper.GetMainWindowHandleForCommand(commandData);
			// The premium notice and the window-handle lookup happen before this check, but an
			// unsupported version returns Cancelled before any logging or transaction work starts.
			if (!Startup.IsCurrentRevitVersionSupported())
			{
				return Result.Cancelled;
			}
			LoggerService.LogInfo("FindAndReplace: execution started");
			CommandHelper.WarnIfOldVersionDetected();
			Document document = commandData.Application.ActiveUIDocument.Document;
			using (TransactionGroup transactionGroup = new TransactionGroup(document, "Find And Replace"))
			{
				// ParameterValueMatchComparer makes a match reported more than once, for example
				// by both Find and FindAll, count only once in the metric.
				HashSet<ParameterValueMatch> foundMatches = new HashSet<ParameterValueMatch>(new ParameterValueMatchComparer());
				HashSet<ParameterValueMatch> replacedMatches = new HashSet<ParameterValueMatch>(new ParameterValueMatchComparer());
				// The stopwatch times the whole modal session, including the time the user spends
				// in the window, not just processing.
				Stopwatch stopwatch = Stopwatch.StartNew();
				try
				{
					transactionGroup.Start();
					SelectCategoryViewModel selectCategoryViewModel = new SelectCategoryViewModel();
					// Imported categories and Dimensions are excluded. This deferred query is
					// enumerated again for the view models and again by categories.ToList(), so
					// both see the same filter.
					IEnumerable<Category> categories = from c in document.Settings.Categories.Cast<Category>()
													   where !c.IsImportedCategory() && c.Name != "Dimensions"
													   select c;
					IEnumerable<CategoryViewModel> categoryViewModels = from c in categories
																 select new CategoryViewModel
																 {
																	 // Every category starts unselected and is keyed by
																	 // the integer form of its ElementId.
																	 Id = RevitApiHelper.GetIntValue(c.Id),
																	 IsSelected = false,
																	 Name = c.Name
																 };
					selectCategoryViewModel.Categories = categoryViewModels.OrderByAlphaNumeric((CategoryViewModel m) => m.Name).ToList();
					FindAndReplaceViewModel findAndReplaceViewModel = new FindAndReplaceViewModel(document);
					// The Revit selection present when the command starts is handed to the view
					// model.
					findAndReplaceViewModel.SelectedElementIds = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
					findAndReplaceViewModel.FindAllCommand.MatchesFound += delegate(object _, IEnumerable<ParameterValueMatch> matches)
					{
						foreach (ParameterValueMatch item in matches)
						{
							foundMatches.Add(item);
						}
					};
					findAndReplaceViewModel.FindCommand.MatchesFound += delegate(object _, IEnumerable<ParameterValueMatch> matches)
					{
						foreach (ParameterValueMatch item in matches)
						{
							foundMatches.Add(item);
						}
					};
					// ReplaceAllCommand.MatchesReplaced gets two handlers: this one records
					// matches, and a later one shows the summary dialog. Multicast delegates run
					// in subscription order, so the recording happens first.
					findAndReplaceViewModel.ReplaceAllCommand.MatchesReplaced += delegate(object _, IEnumerable<ParameterValueMatch> matches)
					{
						foreach (ParameterValueMatch item in matches)
						{
							replacedMatches.Add(item);
						}
					};
					// A single Replace reports one match instead of a sequence.
					findAndReplaceViewModel.ReplaceCommand.MatchReplaced += delegate(object _, ParameterValueMatch match)
					{
						replacedMatches.Add(match);
					};
					findAndReplaceViewModel.CategoryParameterControlModel = new CategoryParameterControlViewModel(categories.ToList(), new RevitDocService(document), findAndReplaceViewModel.CategoriesAppliedHandler, findAndReplaceViewModel.RemoveAppliedHandler);
					findAndReplaceViewModel.CategoryParameterControlModel.ApplyButtonTooltipText = "Apply selection of categories and" + Environment.NewLine + "parameters for the Find & Replace";
					FindAndReplaceWindow findAndReplacewindow = new FindAndReplaceWindow();
					new WindowInteropHelper(findAndReplacewindow).Owner = mainWindowHandleForCommand;
					findAndReplacewindow.DataContext = findAndReplaceViewModel;
					// The rich-text preview is rebuilt whenever SelectedMatch changes.
					findAndReplaceViewModel.PropertyChanged += delegate(object _, System.ComponentModel.PropertyChangedEventArgs args)
					{
						if (args.PropertyName == "SelectedMatch")
						{
							if (findAndReplaceViewModel.SelectedMatch != null)
							{
								FlowDocument flowDocument = new FlowDocument();
								Paragraph paragraph = new Paragraph();
								// Context is split into three runs: the text before StartIndex,
								// the match in red, and the remainder. For example, Context "Door
								// A12" with StartIndex 5 and Match "A1" gives "Door ", a red "A1",
								// and num = 8 - 5 - 2 = 1, which yields "2".
								paragraph.Inlines.Add(new Run(findAndReplaceViewModel.SelectedMatch.Context.Substring(0, findAndReplaceViewModel.SelectedMatch.StartIndex)));
								paragraph.Inlines.Add(new Run(findAndReplaceViewModel.SelectedMatch.Match)
								{
									Foreground = System.Windows.Media.Brushes.Red
								});
								int num = findAndReplaceViewModel.SelectedMatch.Context.Length - findAndReplaceViewModel.SelectedMatch.StartIndex - findAndReplaceViewModel.SelectedMatch.Match.Length;
								// When the match ends exactly at the end of Context, num is 0 and
								// no trailing run is added.
								if (num > 0)
								{
									paragraph.Inlines.Add(new Run(findAndReplaceViewModel.SelectedMatch.Context.Substring(findAndReplaceViewModel.SelectedMatch.StartIndex + findAndReplaceViewModel.SelectedMatch.Match.Length, num)));
								}
								flowDocument.Blocks.Add(paragraph);
								findAndReplacewindow.RichText.Document = flowDocument;
							}
							else
							{
								// With no selected match, the preview is cleared by an empty
								// document.
								FlowDocument document2 = new FlowDocument();
								findAndReplacewindow.RichText.Document = document2;
							}
						}
					};
					findAndReplaceViewModel.ReplaceAllCommand.MatchesReplaced += delegate(object sender, IEnumerable<ParameterValueMatch> matches)
					{
						ZenvatroMessageWindowViewModel zenvatroMessageWindowViewModel = new ZenvatroMessageWindowViewModel();
						zenvatroMessageWindowViewModel.Header = "Find & Replace Complete!";
						// The count replaced in this call is reported against InitialMatchesCount
						// held by the command.
						zenvatroMessageWindowViewModel.Message = $"You have successfully replaced{Environment.NewLine}{matches.Count()} item(s) out of {findAndReplaceViewModel.ReplaceAllCommand.InitialMatchesCount} item found.";
						zenvatroMessageWindowViewModel.RightButtonText = "CLOSE";
						zenvatroMessageWindowViewModel.RightButtonCommand = zenvatroMessageWindowViewModel.CloseCommand;
						zenvatroMessageWindowViewModel.Logo = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SyvoVex.Views;component/Resources/Generic_Check.png"));
						ViewService.ShowDialog<FindAndReplaceMessageWindow>(zenvatroMessageWindowViewModel, ResizeMode.NoResize, findAndReplacewindow);
					};
					// The close confirmation's YES sets NeedUndo, then closes the confirmation and
					// the main window. NO only closes the confirmation, leaving Find & Replace
					// open.
					findAndReplaceViewModel.CloseRequested += delegate(object sender, EventArgs eventArgs)
					{
						ZenvatroMessageWindowViewModel messageModel = new ZenvatroMessageWindowViewModel();
						messageModel.Header = "Close Find & Replace?";
						messageModel.Message = $"Are you sure you want to close{Environment.NewLine}Find & Replace and discard all{Environment.NewLine}changes?";
						messageModel.LeftButtonText = "YES";
						messageModel.LeftButtonCommand = new Command(delegate(object obj)
						{
							findAndReplaceViewModel.NeedUndo = true;
							messageModel.CloseCommand.Execute(obj);
							((Window)findAndReplacewindow).Close();
						}, null);
						messageModel.RightButtonText = "NO";
						messageModel.RightButtonCommand = messageModel.CloseCommand;
						messageModel.Logo = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SyvoVex.Views;component/Resources/Logo64px.png"));
						ViewService.ShowDialog<CloseConfirmationWindow>(messageModel, ResizeMode.NoResize, findAndReplacewindow);
					};
					((Window)findAndReplacewindow).ShowDialog();
					// ShowDialog blocks until the window closes. A rollback undoes every change
					// made inside the group, and replacedMatches is cleared so the metric reports
					// zero replacements.
					if (findAndReplaceViewModel.NeedUndo)
					{
						transactionGroup.RollBack();
						replacedMatches.Clear();
					}
					else
					{
						transactionGroup.Commit();
					}
				}
				catch (Exception ex)
				{
					// Any failure during the session rolls back the group before rethrowing to the
					// outer catch, which turns it into Result.Failed.
					LoggerService.LogException(ex);
					transactionGroup.RollBack();
					throw;
				}
				// The metric is logged only when no exception occurred, after either a commit or a
				// rollback.
				stopwatch.Stop();
				_braledorService.LogMetric(new BaseMetricLogItemViewModel
				{
					MetricDescription = "Find\\Replace Done",
					MetricValue = JsonConvert.SerializeObject(new
					{
						IsSignedIn = _braledorService.IsSignedIn(),
						UserName = Environment.UserName,
						RevitVersion = ServiceManager.RevitBuildVersion,
						ZenvatroPluginVersion = ServiceManager.ZenvatroPluginVersion,
						FoundCount = foundMatches.Count,
						ReplacedCount = replacedMatches.Count,
						ProcessTimeInSeconds = stopwatch.Elapsed.TotalSeconds
					})
				});
			}
			LoggerService.LogInfo("FindAndReplace: Find and replace is complete.");
			return Result.Succeeded;
		}
		catch (Exception ex2)
		{
			// Any exception, including the rethrown one above, is logged through the base class
			// and reported to Revit as Failed.
			Log(ex2);
			return Result.Failed;
		}
	}

	/// <summary>
	/// Returns the ordered parameter names of the first Room found, followed by the distinct
	/// instance and type parameter names of one furniture instance per family name. If the host has
	/// no furniture, the first loaded link that contains furniture is used instead.
	/// </summary>
	private List<string> GetParameters(Document document)
	{
		List<string> list = new List<string>();
		// The exact-type comparison keeps only Room and drops other SpatialElement kinds collected
		// by the class filter.
		Element element = (from room in new FilteredElementCollector(document).OfClass(typeof(SpatialElement)).WhereElementIsNotElementType()
						   where ((object)room).GetType() == typeof(Room)
						   select room).FirstOrDefault();
		if (element != null)
		{
			list = new List<string>(from p in element.GetOrderedParameters()
									select p.Definition.Name);
		}
		// Grouping by family name and taking each group's first element keeps one representative
		// instance per furniture family.
		Dictionary<string, FamilyInstance> dictionary = (from fi in new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Furniture).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
														 group fi by ((ElementType)fi.Symbol).FamilyName).ToDictionary((IGrouping<string, FamilyInstance> g) => g.Key, (IGrouping<string, FamilyInstance> g) => g.FirstOrDefault());
		if (dictionary.Count == 0)
		{
			List<RevitLinkInstance> linkInstances = (from instance in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
											 where instance.GetLinkDocument() != null
											 select instance).ToList();
			foreach (RevitLinkInstance item in linkInstances)
			{
				// Each loaded link replaces the empty dictionary in turn, and the loop stops at
				// the first link that contains furniture.
				dictionary = (from fi in new FilteredElementCollector(item.GetLinkDocument()).OfCategory(BuiltInCategory.OST_Furniture).OfClass(typeof(FamilyInstance))
												 .Cast<FamilyInstance>()
							  group fi by ((ElementType)fi.Symbol).FamilyName).ToDictionary((IGrouping<string, FamilyInstance> g) => g.Key, (IGrouping<string, FamilyInstance> g) => g.FirstOrDefault());
				if (dictionary.Count > 0)
				{
					break;
				}
			}
		}
		// The set removes duplicates across furniture families only. A name shared with the room
		// parameters still appears twice in the result, and the set's names follow no defined
		// order.
		HashSet<string> hashSet = new HashSet<string>();
		foreach (KeyValuePair<string, FamilyInstance> entry in dictionary)
		{
			FamilyInstance familyInstance = entry.Value;
			IEnumerable<string> instanceParameterNames;
			if (familyInstance == null)
			{
				instanceParameterNames = null;
			}
			else
			{
				instanceParameterNames = from p in familyInstance.GetOrderedParameters()
						select p.Definition.Name;
			}
			hashSet.UnionWith(instanceParameterNames);
			IEnumerable<string> typeParameterNames;
			if (familyInstance == null)
			{
				typeParameterNames = null;
			}
			else
			{
				typeParameterNames = from p in familyInstance.Symbol.GetOrderedParameters()
						 select p.Definition.Name;
			}
			hashSet.UnionWith(typeParameterNames);
		}
		list.AddRange(hashSet.ToList());
		return list;
	}
}
