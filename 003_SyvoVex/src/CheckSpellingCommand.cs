/*
 * Revit command that spell checks the text values of elements. The user picks one category, or all
 * of them, in a first dialog and then steps through misspelled words in a second dialog. Every
 * edit made during the second dialog runs inside one TransactionGroup, which is committed when the
 * user finishes and rolled back on cancel or on error. A PropertyChanged handler keeps the
 * window's rich text box showing the current item with its wrong word in red. At the end a metric
 * is logged with the count of changed items and the elapsed seconds.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using SyvoVex.Models;
using SyvoVex.Models.Tools.OtherTools;
using SyvoVex.Services;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Services.Common;
using SyvoVex.Views.Models.OtherTools;
using SyvoVex.Views.Models.OtherTools.SpellChecker;
using SyvoVex.Views.OtherTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Interop;
using Category = Autodesk.Revit.DB.Category;

namespace SyvoVex;

/// <summary>
/// Spell Check: the user picks a category (or all), then corrects the misspelled words of its elements' text
/// values; the corrections are kept together (Done) or discarded (Cancel).
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class CheckSpellingCommand : BaseCommand, IExternalCommand
{
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		try
		{
			CommandHelper.ShowPremiumAcknowledged();
			IntPtr mainWindowHandleForCommand = CommandHelper.GetMainWindowHandleForCommand(commandData);
			// This command makes no sign-in check and logs no start metric. An unsupported Revit
			// version ends it as Cancelled.
			if (!Startup.IsCurrentRevitVersionSupported())
			{
				return Result.Cancelled;
			}
			LoggerService.LogInfo("SpellCheck: execution started");
			CommandHelper.WarnIfOldVersionDetected();
			Document document = commandData.Application.ActiveUIDocument.Document;

			// Imported categories and Dimensions are left out of the picker and out of the All
			// Categories set.
			List<Category> categories = (from c in document.Settings.Categories.Cast<Category>()
										 where !c.IsImportedCategory() && c.Name != "Dimensions"
										 select c).ToList();
			SelectCategoryViewModel selectCategoryViewModel = new SelectCategoryViewModel();
			// The All Categories entry comes first, with id -1 and the flag set. The real
			// categories follow it, ordered by name with OrderByAlphaNumeric.
			selectCategoryViewModel.Categories = new[] { new CategoryViewModel { Id = -1, Name = "All Categories", IsAllCategoriesType = true } }
				.Concat(categories.Select(c => new CategoryViewModel { Id = RevitApiHelper.GetIntValue(c.Id), Name = c.Name }).OrderByAlphaNumeric(m => m.Name))
				.ToList();
			SelectCategoryWindow selectCategoryWindow = new SelectCategoryWindow { DataContext = selectCategoryViewModel };
			new WindowInteropHelper(selectCategoryWindow).Owner = mainWindowHandleForCommand;
			selectCategoryWindow.ShowDialog();
			CategoryViewModel category = selectCategoryViewModel.CurrentCategory;
			// A null CurrentCategory ends the command as Cancelled before any transaction starts.
			if (category == null)
			{
				return Result.Cancelled;
			}
			// All Categories expands to the ids of every listed category, so -1 itself is never
			// passed on.
			IEnumerable<int> categoryIds = category.IsAllCategoriesType
				? categories.Select(c => RevitApiHelper.GetIntValue(c.Id))
				: new[] { category.Id };

			int changedCount = 0;
			Stopwatch stopwatch = Stopwatch.StartNew();
			// The group spans every transaction the view model makes, so a rollback undoes them
			// all together.
			using (TransactionGroup transactionGroup = new TransactionGroup(document, "Spell Check"))
			{
				try
				{
					transactionGroup.Start();
					SpellCheckDictionary dictionary = new SpellCheckDictionary(Path.Combine(Constants.UserConfigsDirectory, "CustomDictionary.lex"));
					SpellCheckViewModel spellCheckViewModel = new SpellCheckViewModel(document, categoryIds, dictionary);
					SpellCheckWindow spellCheckWindow = new SpellCheckWindow();
					new WindowInteropHelper(spellCheckWindow).Owner = mainWindowHandleForCommand;
					spellCheckWindow.DataContext = spellCheckViewModel;
					// The handler is attached before Run, so a current item that Run sets is drawn
					// too.
					spellCheckViewModel.PropertyChanged += delegate(object _, System.ComponentModel.PropertyChangedEventArgs args)
					{
						if (args.PropertyName == "CurrentSpellCheckItem")
						{
							// A new document is built on each change, so a null item leaves the
							// box empty.
							FlowDocument flowDocument = new FlowDocument();
							var item = spellCheckViewModel.CurrentSpellCheckItem;
							if (item != null)
							{
								Paragraph paragraph = new Paragraph();
								// The text is split around the wrong word using StartIndex and
								// Length. For example, Text "teh door" with StartIndex 0 and
								// Length 3 gives "", then a red "teh", then " door".
								paragraph.Inlines.Add(new Run(item.Text.Substring(0, item.SpellErrorWord.StartIndex)));
								paragraph.Inlines.Add(new Run(item.SpellErrorWord.Word) { Foreground = System.Windows.Media.Brushes.Red });
								paragraph.Inlines.Add(new Run(item.Text.Substring(item.SpellErrorWord.StartIndex + item.SpellErrorWord.Length)));
								flowDocument.Blocks.Add(paragraph);
							}
							spellCheckWindow.RichText.Document = flowDocument;
						}
					};
					spellCheckViewModel.Run();
					spellCheckWindow.ShowDialog();
					// On Cancel the edits are rolled back and changedCount stays 0.
					if (spellCheckViewModel.IsCancelled)
					{
						transactionGroup.RollBack();
					}
					else
					{
						transactionGroup.Commit();
						// Counted after the commit, from the items marked Changed.
						changedCount = spellCheckViewModel.SpellCheckItems.Count(i => i.Changed);
					}
				}
				catch (Exception ex)
				{
					// Any error rolls back all edits and is rethrown to the outer catch, which
					// logs it again and returns Failed.
					LoggerService.LogException(ex);
					transactionGroup.RollBack();
					throw;
				}
			}
			stopwatch.Stop();
			// Logged after Done and after Cancel alike. The payload is JSON holding the sign-in
			// state, user name, versions, changed count and elapsed seconds.
			_braledorService.LogMetric(new BaseMetricLogItemViewModel
			{
				MetricDescription = "Spell Check Done",
				MetricValue = JsonConvert.SerializeObject(new
				{
					IsSignedIn = _braledorService.IsSignedIn(),
					UserName = Environment.UserName,
					RevitVersion = ServiceManager.RevitBuildVersion,
					ZenvatroPluginVersion = ServiceManager.ZenvatroPluginVersion,
					ChangedCount = changedCount,
					ProcessTimeInSeconds = stopwatch.Elapsed.TotalSeconds
				})
			});
			LoggerService.LogInfo("SpellCheck: spell check is complete.");
			return Result.Succeeded;
		}
		catch (Exception ex2)
		{
			Log(ex2);
			return Result.Failed;
		}
	}
}
