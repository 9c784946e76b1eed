/*
 * The schedules step of Send (and of Retrieve): the door and curtain-panel schedules of the current
 * model and of its loaded linked models, one tree node per model. Checking a schedule puts it into
 * the configuration's Schedules; a schedule already there is shown checked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Services;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.Export
{
    public class SelectSchedulesViewModel : IStepViewModel, INotifyPropertyChanged
    {
        private readonly Document _document;
        /// <summary>
        /// Starts empty, so a binding that reads the tree before the first load sees no nodes
        /// instead of null.
        /// </summary>
        private List<ScheduleModelNode> _scheduleTreeViewNodes = new List<ScheduleModelNode>();

        public SelectSchedulesViewModel(CommonConfig config, Document document)
        {
            Config = config;
            _document = document;
            // Loading in the constructor fills the tree at once; it is loaded again whenever the
            // wizard enters this step.
            LoadScheduleTreeViewNodes();
        }

        public CommonConfig Config { get; }

        /// <summary>One node per model: the current model first, then each loaded linked model.</summary>
        public List<ScheduleModelNode> ScheduleTreeViewNodes
        {
            get => _scheduleTreeViewNodes;
            private set
            {
                _scheduleTreeViewNodes = value;
                OnPropertyChanged(nameof(ScheduleTreeViewNodes));
            }
        }

        /// <summary>
        /// Next is enabled once at least one schedule is checked; UpdateSelections raises the
        /// change.
        /// </summary>
        public bool CanNext => Config.Schedules.Count > 0;

        public bool CanPrevious => true;

        public ICommand ClearAllCommand => new Command(_ =>
        {
            // Each uncheck raises IsChecked, which runs UpdateSelections, so Config.Schedules
            // empties one item at a time and CanNext is refreshed.
            foreach (var schedule in ScheduleTreeViewNodes.SelectMany(node => node.Schedules))
            {
                schedule.IsChecked = false;
            }
        });

        /// <summary>Reads the schedules from the models again and checks the ones the configuration holds.</summary>
        public void LoadScheduleTreeViewNodes()
        {
            // Selection is matched by UniqueId, so a reload keeps the checks of schedules already
            // in the configuration.
            var selected = new HashSet<string>(Config.Schedules.Select(schedule => schedule.UniqueId));
            var documents = new List<Document> { _document };
            // Several link instances of the same file share one linked document, so Distinct gives
            // one node per document. A link whose document is not loaded returns null and is
            // dropped.
            documents.AddRange(new FilteredElementCollector(_document)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>()
                .Select(instance => instance.GetLinkDocument())
                .Where(linked => linked != null)
                .Distinct());

            var nodes = new List<ScheduleModelNode>();
            foreach (var document in documents)
            {
                // Within each model, schedules are listed by name.
                var schedules = new FilteredElementCollector(document)
                    .OfClass(typeof(ViewSchedule))
                    .Cast<ViewSchedule>()
                    .Where(IsOpeningSchedule)
                    .OrderBy(schedule => schedule.Name)
                    .Select(schedule => new ScheduleItemViewModel(schedule) { IsChecked = selected.Contains(schedule.UniqueId) })
                    .ToList();
                // A linked model without opening schedules gets no node, but the current model
                // always gets one, even when it is empty.
                if (schedules.Count == 0 && document != _document)
                {
                    continue;
                }

                foreach (var schedule in schedules)
                {
                    // The handler is attached after the initial check state was set, so restoring
                    // checks during a load does not rewrite the configuration.
                    schedule.PropertyChanged += (_, args) =>
                    {
                        if (args.PropertyName == nameof(ScheduleItemViewModel.IsChecked))
                        {
                            UpdateSelections();
                        }
                    };
                }

                nodes.Add(new ScheduleModelNode
                {
                    Name = document == _document ? "Current model" : $"Linked model {ParameterService.GetDocumentTitle(document)}",
                    IsLinked = document != _document,
                    Schedules = schedules,
                    IsExpanded = true
                });
            }

            // Assigning through the setter raises the change, so the view swaps in the whole new
            // tree.
            ScheduleTreeViewNodes = nodes;
        }

        /// <summary>Writes the checked schedules into the configuration, in tree order.</summary>
        public void UpdateSelections()
        {
            // The list is rebuilt from scratch in tree order. For example, a checked linked-model
            // schedule follows a checked current-model schedule, whatever order they were checked
            // in.
            Config.Schedules.Clear();
            foreach (var schedule in ScheduleTreeViewNodes.SelectMany(node => node.Schedules).Where(item => item.IsChecked))
            {
                Config.Schedules.Add(schedule.Schedule);
            }

            OnPropertyChanged(nameof(CanNext));
        }

        private static bool IsOpeningSchedule(ViewSchedule schedule)
        {
            // Templates and key schedules are never offered.
            if (schedule.IsTemplate || schedule.Definition.IsKeySchedule)
            {
                return false;
            }

            var categoryId = schedule.Definition.CategoryId;
            // Only door and curtain-panel schedules count as opening schedules.
            return categoryId == new ElementId(BuiltInCategory.OST_Doors)
                || categoryId == new ElementId(BuiltInCategory.OST_CurtainWallPanels);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The schedules of one model in the schedules tree.</summary>
    public class ScheduleModelNode : INotifyPropertyChanged
    {
        private bool _isExpanded;

        public string Name { get; set; }

        public bool IsLinked { get; set; }

        public List<ScheduleItemViewModel> Schedules { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>A schedule in the schedules tree.</summary>
    public class ScheduleItemViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;

        public ScheduleItemViewModel(ViewSchedule schedule)
        {
            Schedule = schedule;
        }

        public ViewSchedule Schedule { get; }

        public string Name => Schedule.Name;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // The event is raised even when the value does not change, so assigning false to
                // an unchecked item still triggers UpdateSelections.
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
