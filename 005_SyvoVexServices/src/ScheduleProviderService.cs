/*
 * Splits the schedules it is given into those placed on sheets and those not placed, lists door
 * schedules, creates schedules and hides schedule fields. Application must be assigned before any
 * other call, because its setter caches the element provider for the active document at that
 * moment, and every other method reads elements through that cached provider. Both split methods
 * build a lookup of schedule sheet instances keyed by schedule Id, then return results sorted by
 * schedule name.
 */
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Models;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace SyvoVex.Services
{
	public class ScheduleProviderService : IScheduleProviderService
	{
		private IFilteredElementProvider _filteredElementProvider;
		private IApplication _application;

		public IApplication Application
		{ 
			get => _application;
			set
			{ 
				_application = value;
				// This throws if the application has no active document. The provider is not
				// refreshed later, so after another document becomes active, calls still read the
				// first one.
				_filteredElementProvider = _application.ActiveDocument.Document.GetFilteredElementProvider();
			}
		}

		public List<ScheduleSheetPair> GetSchedulesOnSheets(IEnumerable<IViewSchedule> schedules)
		{
			Dictionary<int, IScheduleSheetInstance> schedulesOnSheets = GetSchedulesOnSheetsDictionary();

			List<ScheduleSheetPair> scheduleSheetPairs = new List<ScheduleSheetPair>();

			foreach (IViewSchedule s in schedules)
			{
				if (schedulesOnSheets.TryGetValue(s.Id, out IScheduleSheetInstance instance))
				{
					// The schedule is fetched again by the instance's ScheduleId, and the sheet
					// number comes from the instance's owner view.
					var sched = (IViewSchedule)_filteredElementProvider.GetElement(instance.ScheduleId);
					var sheet = (IViewSheet)_filteredElementProvider.GetElement(instance.OwnerViewId);
					var pair = new ScheduleSheetPair
					{
						Schedule = sched,
						SheetNumber = sheet.SheetNumber
					};
					scheduleSheetPairs.Add(pair);
				}
			}
			// Ordinal comparison is case-sensitive, so "B Doors" sorts before "a Doors".
			scheduleSheetPairs.Sort((a, b) => string.Compare(a.Schedule.Name, b.Schedule.Name, System.StringComparison.Ordinal));

			return scheduleSheetPairs;
		}

		public List<ScheduleSheetPair> GetSchedulesNotOnSheets(IEnumerable<IViewSchedule> schedules)
		{
			Dictionary<int, IScheduleSheetInstance> schedulesOnSheets = GetSchedulesOnSheetsDictionary();

			List<ScheduleSheetPair> scheduleSheetPairs = new List<ScheduleSheetPair>();

			foreach (IViewSchedule s in schedules)
			{
				if (!schedulesOnSheets.ContainsKey(s.Id))
				{
					var pair = new ScheduleSheetPair
					{
						Schedule = s
					};
					scheduleSheetPairs.Add(pair);
				}
			}

			scheduleSheetPairs.Sort((a, b) => string.Compare(a.Schedule.Name, b.Schedule.Name, System.StringComparison.Ordinal));

			return scheduleSheetPairs;
		}



		public IEnumerable<IViewSchedule> GetDoorSchedules()
		{
			// The door category Id is fetched again for each schedule tested. Key schedules and
			// view templates are left out.
			return _filteredElementProvider.GetViewSchedules((s) => s.Definition.CategoryId == _filteredElementProvider.GetDoorsCategoryId() && !s.Definition.IsKeySchedule && !s.IsTemplate);
		}

		/// <summary>
		/// Creates a schedule of the category in the current document and returns it as the plug-in sees it
		/// </summary>
		public IViewSchedule CreateSchedule(BuiltInCategory category)
		{
			var document = RevitService.CurrentDocument;
			// The schedule is created through the Revit API on RevitService.CurrentDocument inside
			// its own transaction, because a document can only be changed while a transaction is
			// open.
			using var transaction = new Transaction(document, "Create schedule");
			transaction.Start();
			var schedule = ViewSchedule.CreateSchedule(document, new ElementId(category));
			transaction.Commit();
			// The new element's 64-bit Id is narrowed to int to look it up through the cached
			// provider.
			return (IViewSchedule)_filteredElementProvider.GetElement((int)schedule.Id.Value);
		}

		public IScheduleField GetScheduleField(int scheduleId, IScheduleFieldId fieldId)
		{
			return ((IViewSchedule)_filteredElementProvider.GetElement(scheduleId)).Definition.GetField(fieldId);
		}

		public void HideScheduleField(IScheduleField field)
		{
			using ITransaction transaction = _application.ActiveDocument.Document.GetTransaction("Hide schedule field");
			transaction.Start();
			field.IsHidden = true;
			transaction.Commit();
		}

		private Dictionary<int, IScheduleSheetInstance> GetSchedulesOnSheetsDictionary()
		{
			var scheduleSheetInstances = _filteredElementProvider.GetScheduleSheetInstances();
			Dictionary<int, IScheduleSheetInstance> schedulesOnSheets = new Dictionary<int, IScheduleSheetInstance>();
			foreach (IScheduleSheetInstance ssInstance in scheduleSheetInstances)
			{
				// When a schedule is placed on several sheets, only the first instance found is
				// kept, so each schedule is reported with one sheet.
				if (!schedulesOnSheets.ContainsKey(ssInstance.ScheduleId))
				{ 
					schedulesOnSheets.Add(ssInstance.ScheduleId, ssInstance);
				}
			}
			return schedulesOnSheets;
		}
	}
}
