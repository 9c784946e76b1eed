using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Views.Models.Import;

namespace SyvoVex.Views.Models.Export
{
    /// <summary>
    /// The schedules step: the door schedules of the model, the checked ones kept in the config's Schedules.
    /// </summary>
    public class SelectSchedulesViewModel : IStepViewModel
    {
        private readonly CommonConfig _config;
        private readonly Document _document;

        public SelectSchedulesViewModel(CommonConfig config, Document document)
        {
            _config = config;
            _document = document;
        }

        public ObservableCollection<ScheduleTreeViewNode> ScheduleTreeViewNodes { get; } = new ObservableCollection<ScheduleTreeViewNode>();

        public bool CanNext => _config.Schedules.Any();
        public bool CanPrevious => true;

        public void LoadScheduleTreeViewNodes()
        {
            var doorCategoryId = new ElementId(BuiltInCategory.OST_Doors);
            var items = new FilteredElementCollector(_document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .Where(s => !s.IsTemplate && !s.Definition.IsKeySchedule && s.Definition.CategoryId == doorCategoryId)
                .Select(s => new SelectScheduleViewModel(s) { IsChecked = _config.Schedules.Any(c => c.Id == s.Id) })
                .ToList();
            foreach (var item in items)
            {
                item.PropertyChanged += (o, e) =>
                {
                    var existing = _config.Schedules.FirstOrDefault(c => c.Id == item.Schedule.Id);
                    if (item.IsChecked && existing == null) _config.Schedules.Add(item.Schedule);
                    if (!item.IsChecked && existing != null) _config.Schedules.Remove(existing);
                };
            }
            ScheduleTreeViewNodes.Clear();
            ScheduleTreeViewNodes.Add(new ScheduleTreeViewNode { Name = "Door Schedules", DoorSchedules = items, IsExpanded = true });
        }
    }
}
