/*
 * Backs a WPF step that lists the rooms visible in the active Revit view with the doors around
 * each room, so the user can pick a room, check doors and exclude rooms. The constructor calls
 * LoadRoomsInfo, which collects doors and rooms from the host document and from each visible
 * loaded link, groups doors by room through GroupDoorsByRoomIds, and adds a synthetic room for
 * roomless doors plus a common room holding every door. FilterRoomDoors narrows that master list
 * by the text filter, the linked-model switch and roomless mode, then assigns it to RoomDoors. The
 * RoomDoors and SelectedRoom setters rewire change handlers, push checked and enabled doors into
 * DoorDataViewModel and drive Revit selection and zoom, while the remaining members relay settings
 * edits to RDRSettings and the duplicate-value preprocessor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.PlanTools.Commands;
using SyvoVex.Views.Models.PlanTools.RDR;
using SyvoVex.Views.Models.GuideTourSettings;
using SyvoVex.Views.PlanTools;
using ElementFilter = SyvoVex.Services.ElementFilter;

namespace SyvoVex.Views.Models.PlanTools
{
    /// <summary>
    /// Step view model that also serves as its own settings dialog model through SettingsViewModel.
    /// </summary>
    public class RoomDoorSelectionViewModel : IRDNStepViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Need to set this to something - unlikely that we'll ever have an element id of -1
        public const int unassignedDoorsRoomId = -1;
        /// <summary>
        /// Name given to the synthetic room of roomless doors; AllRoomDorsOnView drops rooms with
        /// this name.
        /// </summary>
        private const string UnassignedDoorsRoomName = "doors";
        /// <summary>
        /// Number of the synthetic room of roomless doors; FilterRoomDoors finds that room by this
        /// number.
        /// </summary>
        public const string UnassignedDoorsRoomNumber = "Unassigned";
        private Autodesk.Revit.UI.UIApplication _app;
        private DoorDataViewModel _doorDataViewModel;
        private bool _roomlessMode;

        /// <summary>
        /// Master list built once by LoadRoomsInfo, including both synthetic rooms; filtering never
        /// shrinks it, it only picks subsets of it.
        /// </summary>
        private List<RoomDoorViewModel> _allUsedRoomDoors;
        /// <summary>
        /// Rooms the user excluded; created in the constructor after LoadRoomsInfo, so the first
        /// FilterRoomDoors runs before it exists.
        /// </summary>
        private List<RoomDoorViewModel> _excludedRoomDoors;
        /// <summary>
        /// Doors from host and links that have no room, sorted by Current; FilterRoomDoors
        /// reassigns them, or their host-only part, to the unassigned room.
        /// </summary>
        private List<DoorMarkNumberViewModel> _allUnassignedDoors;
        /// <summary>
        /// LightClone copies of every collected door, host and linked, which feed the common room.
        /// </summary>
        private List<DoorMarkNumberViewModel> _allSingleDoors;
        /// <summary>
        /// Subset of the master list currently shown, kept sorted by Number by the RoomDoors
        /// setter.
        /// </summary>
        private List<RoomDoorViewModel> _filteredRoomDoors;
        private RoomDoorViewModel _selectedRoom;

        /// <summary>
        /// Assigned by the owner; SettingsApplyCommand calls it directly with
        /// Settings.ShowRoomsToExcludeStep.
        /// </summary>
        public ChangeExcludeStepVisibility ChangeExcludeStep;
        private RulesConfigModel _rulesConfig;

        public RDRSettings Settings { get; set; }

        public DoorDataViewModel DoorDataViewModel
        {
            get { return _doorDataViewModel; }
            set
            {
                _doorDataViewModel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DoorDataViewModel)));
            }
        }

        /// <summary>
        /// The room built last in LoadRoomsInfo with IsSingleDoorsCommonRoom set; null when no door
        /// was collected at all.
        /// </summary>
        public RoomDoorViewModel SingleDoorsCommonRoom => _allUsedRoomDoors.FirstOrDefault(room => room.IsSingleDoorsCommonRoom);

        /// <summary>
        /// Turning the mode on clears the room selection, resets each common-room door's Override
        /// to its Current value and highlights the common room; turning it off only removes that
        /// highlight. The setter itself does not refilter.
        /// </summary>
        public bool RoomlessMode
        {
            get { return _roomlessMode; }
            set
            {
                if (value)
                {
                    if (SelectedRoom != null)
                        SelectedRoom.IsSelected = false;
                    SingleDoorsCommonRoom?.Doors.ForEach(d => d.Override = d.Current);
                    if (SingleDoorsCommonRoom != null)
                        SingleDoorsCommonRoom.IsHighlighted = true;
                    RoomlessModeVisibility = Visibility.Visible;
                    RoomDataVisibility = Visibility.Hidden;
                }
                else
                {
                    if (SingleDoorsCommonRoom != null)
                        SingleDoorsCommonRoom.IsHighlighted = false;
                    RoomlessModeVisibility = Visibility.Hidden;
                    RoomDataVisibility = Visibility.Visible;
                }

                // Stored only after both branches, so RoomlessMode still returns the old value
                // inside them.
                _roomlessMode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RoomlessMode)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RoomlessModeVisibility)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RoomDataVisibility)));
                // FilterByRooms and FilterByDoors are computed from RoomlessMode, so their change
                // events are raised here.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilterByRooms)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilterByDoors)));
            }
        }

        /// <summary>
        /// Plain properties without their own notification; the RoomlessMode setter raises their
        /// change events.
        /// </summary>
        public Visibility RoomlessModeVisibility { get; set; }
        public Visibility RoomDataVisibility { get; set; }

        public bool FilterByRooms => !RoomlessMode;
        public bool FilterByDoors => RoomlessMode;

        public List<RoomDoorViewModel> ExcludedRoomDoors => _excludedRoomDoors;

        /// <summary>
        /// Filtered rooms minus the excluded ones, keeping the sorted order of the filtered list.
        /// </summary>
        public List<RoomDoorViewModel> IncludedRoomDoors => _filteredRoomDoors.Except(_excludedRoomDoors).ToList();

        /// <summary>
        /// Assigning a list re-sorts it, recomputes the checked doors, resolves the selected room
        /// and moves the room and door change handlers from the old list to the new one.
        /// </summary>
        public List<RoomDoorViewModel> RoomDoors
        {
            get
            {
                return _filteredRoomDoors;
            }

            set
            {
                // Remove property changed event handlers from old entries, then add again if they're added back in a new list
                if (_filteredRoomDoors != null)
                {
                    var oldDoors = _filteredRoomDoors.SelectMany(roomDoor => roomDoor.Doors);
                    foreach (var door in oldDoors)
                    {
                        // A new delegate for the same instance method compares equal to the one
                        // added earlier, so this detaches the handler attached below.
                        door.PropertyChanged -= new PropertyChangedEventHandler(DoorPropertyChanged);
                    }

                    foreach (var room in _filteredRoomDoors)
                    {
                        room.PropertyChanged -= new PropertyChangedEventHandler(RoomPropertyChanged);
                    }
                }

                _filteredRoomDoors = value;

                if (_filteredRoomDoors != null)
                {
                    // The stored list is a sorted copy, so the caller's list object is not the one
                    // kept.
                    _filteredRoomDoors = _filteredRoomDoors.OrderByAlphaNumeric(rd => rd.Number).ToList();
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RoomDoors)));

                // Lazy query over the sorted list; it is evaluated again by the foreach that
                // attaches door handlers.
                var newDoors = _filteredRoomDoors.SelectMany(roomDoor => roomDoor.Doors);
                DoorDataViewModel.CheckedDoors =
                    newDoors.Where(door => door.IsChecked && door.IsEnabled).ToList();

                try
                {
                    // Single throws InvalidOperationException both when no room and when two or
                    // more rooms have IsSelected, and both cases leave SelectedRoom null; for
                    // example two selected rooms give null.
                    SelectedRoom = _filteredRoomDoors?.Single(roomDoor => roomDoor.IsSelected);
                }
                catch (InvalidOperationException)
                {
                    SelectedRoom = null;
                }

                // Room handlers are attached only after SelectedRoom has been resolved for the new
                // list.
                foreach (var room in _filteredRoomDoors)
                {
                    room.PropertyChanged += new PropertyChangedEventHandler(RoomPropertyChanged);
                }

                foreach (var door in newDoors)
                {
                    door.PropertyChanged += new PropertyChangedEventHandler(DoorPropertyChanged);
                }
            }
        }

        /// <summary>
        /// Maps excluded rooms and all used rooms to false, leaving out the unassigned room by its
        /// name and any room with a null RvtRoomId or empty name. Union compares whole key/value
        /// pairs, and since every value is false a room both excluded and used appears once before
        /// the final ToDictionary.
        /// </summary>
        public Dictionary<RoomDoorViewModel, bool> AllRoomDorsOnView => _excludedRoomDoors.ToDictionary(er => er, er => false).Union(_allUsedRoomDoors.Except(_allUsedRoomDoors.Where(aur => aur.Name == UnassignedDoorsRoomName || aur.RvtRoomId == null || aur.Name == "")).ToDictionary(ur => ur, ur => false))
            .ToDictionary(r => r.Key, r => r.Value);

        /// <param name="ids">Room ids and exclude or not</param>
        public void ExcludeRoomsById(Dictionary<int, bool> ids)
        {
            // Keys are matched against RvtRoomIdIntegerValue; an entry with false takes that room
            // out of the excluded list and one with true adds it from the master list. For example
            // {12: false, 15: true} re-includes room 12 and excludes room 15.
            if (ids == null || ids.Count() == 0)
                return;
            if (_excludedRoomDoors != null && _excludedRoomDoors.Count() > 0)
            {
                var includedRoomIds = ids.Where(kv => kv.Value == false).Select(r => r.Key);
                var rooms = _excludedRoomDoors.Where(er => includedRoomIds.Contains(er.RvtRoomIdIntegerValue)).ToList();
                _excludedRoomDoors = _excludedRoomDoors.Except(rooms).ToList();
            }

            var excludedRoomsIds = ids.Where(kv => kv.Value == true).Select(r => r.Key);
            var excludedRooms = _allUsedRoomDoors.Where(ard => excludedRoomsIds.Contains(ard.RvtRoomIdIntegerValue)).ToList();
            // Except keeps a room that is already excluded from being added twice.
            _excludedRoomDoors.AddRange(excludedRooms.Except(_excludedRoomDoors));
            // Refilters so the shown list reflects the new exclusions.
            this.FilterRoomDoors();
        }

        public void IncludeAllRooms()
        {
            _excludedRoomDoors.Clear();
            this.FilterRoomDoors();
        }

        /// <summary>
        /// Only IsChecked changes rebuild CheckedDoors, always from every door in the filtered
        /// rooms.
        /// </summary>
        private void DoorPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(DoorMarkNumberViewModel.IsChecked))
            {
                var doors = _filteredRoomDoors.SelectMany(roomDoor => roomDoor.Doors);
                DoorDataViewModel.CheckedDoors =
                     doors.Where(doorVar => doorVar.IsChecked && doorVar.IsEnabled).ToList();
            }
        }

        /// <summary>
        /// Runs for any room property change: the previous highlight is cleared, a highlighted
        /// sender becomes SelectedRoom, and any change other than IsSelected is reported to
        /// RvtChanges with the whole filtered list.
        /// </summary>
        private void RoomPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var senderModel = sender as RoomDoorViewModel;
            ClearHighlight(senderModel);
            if (senderModel.IsHighlighted)
            {
                SelectedRoom = senderModel;
            }

            if (args.PropertyName != nameof(RoomDoorViewModel.IsSelected))
            {
                RvtChanges.UpdateRoomChanges(_filteredRoomDoors);
            }
        }

        /// <summary>
        /// Does nothing when the room is the current selection or shares its non-null RvtRoomId;
        /// otherwise the old room and its first highlighted door lose their highlight.
        /// </summary>
        private void ClearHighlight(RoomDoorViewModel room)
        {
            // To improve performance, unselect any other newly selected room
            if (room != _selectedRoom && !(room?.RvtRoomId != null && _selectedRoom?.RvtRoomId == room?.RvtRoomId))
            { 
                // Clear previous highlight
                if (_selectedRoom?.IsHighlighted ?? false)
                {
                    // The handler is detached while IsHighlighted is reset so the change does not
                    // re-enter RoomPropertyChanged and reselect or report room changes.
                    _selectedRoom.PropertyChanged -= RoomPropertyChanged;
                    _selectedRoom.IsHighlighted = false;
                    _selectedRoom.PropertyChanged += RoomPropertyChanged;
                }

                // Only the first highlighted door of the previous room is cleared.
                var door = _selectedRoom?.Doors.FirstOrDefault(d => d.IsHighlighted);
                if (door != null)
                {
                    door.PropertyChanged -= DoorPropertyChanged;
                    door.IsHighlighted = false;
                    door.PropertyChanged += DoorPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors SelectedRoom into the Revit selection, clearing it when there is no room or no
        /// Revit id, and zooms to the room when HighlightOnSelection is set. Host rooms use
        /// ShowElements; linked rooms are framed manually. Exceptions from the zoom step are caught
        /// and ignored, so the selection stays set.
        /// </summary>
        private void SelectRooms()
        {
            if (SelectedRoom == null || SelectedRoom.RvtRoomId == null)
            {
                _app.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
                return;
            }

            _app.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { SelectedRoom.RvtRoomId });
            try
            {
                if (SelectedRoom.HighlightOnSelection)
                {
                    if(SelectedRoom.IsInHostModel)
                        _app.ActiveUIDocument.ShowElements(SelectedRoom.RvtRoomId);
                    else
                    {
                       // The link's total transform maps the room's link coordinates into host
                       // coordinates.
                       var transformation = SelectedRoom.LinkInstance.GetTotalTransform();
                    
                        // The open UIView showing the active graphical view, which is the one
                        // zoomed.
                        UIView uiView = _app.ActiveUIDocument?.GetOpenUIViews()?.FirstOrDefault(item => item.ViewId == _app.ActiveUIDocument.ActiveGraphicalView.Id);

                        // The bounding box is read in link coordinates and mapped through the
                        // transform before zooming.
                        var bounding = SelectedRoom.RvtRoom.get_BoundingBox(_app.ActiveUIDocument.ActiveView);
                        var min = transformation.OfPoint(bounding.Min);
                        var max = transformation.OfPoint(bounding.Max);

                        // The box grows by half its width and height on each side, doubling its
                        // size around the same center; a room from (0,0) to (10,4) gives half
                        // sizes 5 and 2 and a zoom rectangle from (-5,-2) to (15,6).
                        var halfWidth = (max.X - min.X) / 2;
                        var halfHeight = (max.Y - min.Y) / 2;
                        min = new XYZ(min.X - halfWidth, min.Y - halfHeight, min.Z);
                        max = new XYZ(max.X + halfWidth, max.Y + halfHeight, max.Z);
                        uiView.ZoomAndCenterRectangle(min, max);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// No equality check: every assignment, even of the same room, redoes the Revit selection
        /// and zoom and rebuilds CheckedDoors.
        /// </summary>
        public RoomDoorViewModel SelectedRoom
        {
            get 
            {
                return _selectedRoom;
            }

            set
            {
                _selectedRoom = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedRoom)));
                // ShowRoomInLinkedModelToolTip is derived from SelectedRoom, so its change event
                // is raised together with it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowRoomInLinkedModelToolTip)));

                SelectRooms();

                DoorDataViewModel.CheckedDoors =
                    _filteredRoomDoors.SelectMany(roomDoor => roomDoor.Doors).Where(door => door.IsChecked && door.IsEnabled).ToList();
            }
        }

        /// <summary>
        /// True only for a selected room with a Revit id other than unassignedDoorsRoomId whose own
        /// ShowRoomInLinkedModelToolTip flag is set.
        /// </summary>
        public bool ShowRoomInLinkedModelToolTip => SelectedRoom != null &&
                                                     SelectedRoom.RvtRoomId != null &&
                                                     SelectedRoom.RvtRoomId.GetIntValue() != unassignedDoorsRoomId &&
                                                     SelectedRoom.ShowRoomInLinkedModelToolTip;

        /// <summary>
        /// A new Command is built on each read; it applies name and number only when a room is
        /// selected and both values are non-empty.
        /// </summary>
        public Command UpdateRoomDataCommand => new Command(
                obj =>
                {
                    if (SelectedRoom != null &&
                        !string.IsNullOrEmpty(SelectedRoom.Name) &&
                        !string.IsNullOrEmpty(SelectedRoom.Number))
                    {
                        SelectedRoom.ApplyNameAndNumber();
                    }
                });

        /// <summary>
        /// Navigation is always allowed, while saving and loading are always off for this step.
        /// </summary>
        public bool CanNext => true;
        public bool CanPrevious => true;
        public bool CanSave => false;
        public bool CanLoad => false;

        public RvtChanges RvtChanges { get; set; }

        /// <summary>
        /// Stored in the application-wide guide tour settings rather than in RDRSettings.
        /// </summary>
        public bool ShowGuideOnCurrentView
        {
            get { return GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnRDRView; }
            set
            {
                GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnRDRView = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowGuideOnCurrentView)));
            }
        }

        /// <summary>
        /// Order matters: ShowLinkedModelsInfo and the door data model are set before LoadRoomsInfo
        /// because FilterRoomDoors reads the first and the RoomDoors setter writes CheckedDoors on
        /// the second. The preprocessor is then configured from the same three settings that
        /// SettingsApplyCommand copies.
        /// </summary>
        public RoomDoorSelectionViewModel(UIApplication app, RDRSettings settings)
        {
            _app = app;
            this.Settings = settings;

            ShowLinkedModelsInfo = this.Settings.DisplayLinkedModelsData;
            _doorDataViewModel = new DoorDataViewModel(this);
            LoadRoomsInfo();
            PanCommand = new PanCommand(app);
            _excludedRoomDoors = new List<RoomDoorViewModel>();
            DuplicateValuePreprocessor.PostfixBase = Settings.DuplicateValuesString;
            DuplicateValuePreprocessor.IsEnabled = Settings.AutoAppendDuplicateString;
            DuplicateValuePreprocessor.PostfixIncrementingType = Settings.DuplicateIncrementingType;
        }

        /// <summary>
        /// Looks up the room's integer id, collapses entries for the same door instance id to the
        /// first one, and by default returns LightClone copies; a room without any entry yields an
        /// empty list.
        /// </summary>
        private List<DoorMarkNumberViewModel> GetDoorsInRoom(
            Dictionary<int, List<DoorMarkNumberViewModel>> doorByRooms, Autodesk.Revit.DB.Architecture.Room room, bool clone = true)
        {
            List<DoorMarkNumberViewModel> doorsList = new List<DoorMarkNumberViewModel>();
            ElementId roomId = (room as Autodesk.Revit.DB.Element)?.Id;
            if (roomId != null && doorByRooms.ContainsKey(roomId.GetIntValue()))
            {
                doorsList = doorByRooms[roomId.GetIntValue()].GroupBy(doorRoom => doorRoom.RvtDoorInstance.Id)
                    .Select(group => clone ? @group.First().LightClone(): @group.First()).ToList();
            }

            return doorsList;
        }

        /// <summary>
        /// Shrinks the zoom rectangle of the open view showing the active view around its center: a
        /// half-diagonal of 0.45 makes it 0.9 times as large, so a view 100 units wide becomes 90
        /// wide.
        /// </summary>
        public ICommand ZoomInCommand => new Command(
            arg =>
            {
                UIDocument uiDoc = _app.ActiveUIDocument;
                Autodesk.Revit.DB.View activeView = uiDoc.Document.ActiveView;

                UIView myUiView = null;
                foreach (UIView v in uiDoc.GetOpenUIViews())
                {
                    if (v.ViewId.Equals(activeView.Id))
                    {
                        myUiView = v;
                        break;
                    }
                }

                // GetZoomCorners returns the two opposite corners of the visible area, used here
                // as min and max.
                IList<XYZ> corners = myUiView.GetZoomCorners();
                XYZ viewMin = corners[0];
                XYZ viewMax = corners[1];

                XYZ viewDiag = (viewMax - viewMin);
                XYZ viewCenter = viewMin + 0.5 * viewDiag;

                XYZ halfDiag = 0.45 * viewDiag; // zoom in
                viewMin = viewCenter - halfDiag;
                viewMax = viewCenter + halfDiag;
                myUiView.ZoomAndCenterRectangle(viewMin, viewMax);
            });

        /// <summary>
        /// Same as ZoomInCommand with a half-diagonal of 0.55, giving a rectangle 1.1 times as
        /// large: 100 units wide becomes 110.
        /// </summary>
        public ICommand ZoomOutCommand => new Command(
            arg =>
            {
                UIDocument uiDoc = _app.ActiveUIDocument;
                Autodesk.Revit.DB.View activeView = uiDoc.Document.ActiveView;

                UIView myUiView = null;
                foreach (UIView v in uiDoc.GetOpenUIViews())
                {
                    if (v.ViewId.Equals(activeView.Id))
                    {
                        myUiView = v;
                        break;
                    }
                }

                IList<XYZ> corners = myUiView.GetZoomCorners();
                XYZ viewMin = corners[0];
                XYZ viewMax = corners[1];
                XYZ viewDiag = (viewMax - viewMin);
                XYZ viewCenter = viewMin + 0.5 * viewDiag;
                XYZ halfDiag = 0.55 * viewDiag; //zoom out

                viewMin = viewCenter - halfDiag;
                viewMax = viewCenter + halfDiag;
                myUiView.ZoomAndCenterRectangle(viewMin, viewMax);
            });

        public ICommand ZoomToFitCommand => new Command(ZoomToFit);

        /// <summary>
        /// Opens the list options dialog modally with this view model as data; its close command
        /// takes the first highlighted room that is not the common room as SelectedRoom and closes
        /// the window passed as its argument.
        /// </summary>
        public ICommand ListOptionsCommand => new Command(o =>
        {
            Command editRoomNameCommand = new Command(argObj =>
            {
                RoomDoorViewModel room = RoomDoors.FirstOrDefault(r => r.IsHighlighted && !r.IsSingleDoorsCommonRoom);
                if (room != null)
                {
                    SelectedRoom = room;
                }

                (argObj as System.Windows.Window)?.Close();
            });

            ListOptionsViewModel model = new ListOptionsViewModel(this)
                {CloseCommand = editRoomNameCommand};
            new ListOptionsWindow() {DataContext = model, Owner = o as System.Windows.Window}.ShowDialog();
        });

        private string _filterExpression;
        /// <summary>
        /// The setter refilters before raising its change event, so listeners see the updated
        /// RoomDoors first.
        /// </summary>
        public string Filter
        {
            get
            {
                return _filterExpression;
            }

            set
            {
                _filterExpression = value;
                FilterRoomDoors();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Filter)));
            }
        }

        private bool _showLinkedModelsInfo;

        /// <summary>
        /// The setter does not refilter; ShowLinkedModelsInfoCommand and SettingsApplyCommand call
        /// FilterRoomDoors after changing it.
        /// </summary>
        public bool ShowLinkedModelsInfo
        {
            get
            {
                return _showLinkedModelsInfo;
            }

            set
            {
                _showLinkedModelsInfo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowLinkedModelsInfo)));
            }
        }

        /// <summary>
        /// Text matching is case-insensitive. Outside roomless mode, rooms are matched on
        /// NumberName; in roomless mode the room list is left whole and only common-room doors are
        /// matched on Current. The synthetic rooms get their doors before RoomDoors is assigned, so
        /// the Doors.Any checks below see the narrowed door lists.
        /// </summary>
        private void FilterRoomDoors()
        {
            var unassignedRoom = _allUsedRoomDoors.FirstOrDefault(room => room.Number == UnassignedDoorsRoomNumber);
            IZenvatroTextFilter filter = new ZenvatroTextFilterNotCaseSensitive(_filterExpression);
            if (ShowLinkedModelsInfo)
            {
                if (unassignedRoom != null && !RoomlessMode)
                {
                    // The unassigned room is refilled only outside roomless mode; in roomless mode
                    // it keeps its previous doors.
                    unassignedRoom.Doors = _allUnassignedDoors;
                }
                if (SingleDoorsCommonRoom != null)
                {
                    SingleDoorsCommonRoom.Doors = RoomlessMode && !string.IsNullOrEmpty(_filterExpression) ? 
                        _allSingleDoors.Where(d => filter.Passes(d.Current)).ToList() : _allSingleDoors;
                }

                RoomDoors = RoomlessMode || string.IsNullOrEmpty(_filterExpression) ? _allUsedRoomDoors :
                    _allUsedRoomDoors.Where(room => filter.Passes(room.NumberName)).ToList();
            }
            else
            {
                // With linked data hidden, only host-model doors are kept in the synthetic rooms.
                if (unassignedRoom != null && !RoomlessMode)
                {
                    unassignedRoom.Doors = _allUnassignedDoors.Where(d => d.IsInHostModel).ToList();
                }

                if (SingleDoorsCommonRoom != null)
                {
                    SingleDoorsCommonRoom.Doors = RoomlessMode && !string.IsNullOrEmpty(_filterExpression)
                     ? _allSingleDoors.Where(d => d.IsInHostModel && filter.Passes(d.Current)).ToList() :
                     _allSingleDoors.Where(d => d.IsInHostModel).ToList();
                }

                // Here && binds tighter than ||, so a room stays if it is in the host model, or if
                // it is the unassigned or common room and still has doors. A linked room is
                // dropped, and an unassigned room whose doors all come from links ends up empty
                // and is dropped too.
                RoomDoors = RoomlessMode || string.IsNullOrEmpty(_filterExpression) ? _allUsedRoomDoors.Where(
                    room => room.IsInHostModel ||
                            (room.Number == UnassignedDoorsRoomNumber ||
                             room.IsSingleDoorsCommonRoom) && room.Doors.Any()).ToList() :
                    _allUsedRoomDoors.Where(room => filter.Passes(room.NumberName) && (room.IsInHostModel ||
                            (room.Number == UnassignedDoorsRoomNumber ||
                             room.IsSingleDoorsCommonRoom) && room.Doors.Any())).ToList();
            }
        }

        /// <summary>
        /// Toggles linked data and refilters at once, without changing
        /// Settings.DisplayLinkedModelsData.
        /// </summary>
        public Command ShowLinkedModelsInfoCommand => 
            new Command(argObj =>
             {
                 ShowLinkedModelsInfo = !ShowLinkedModelsInfo;
                 FilterRoomDoors();
             });
        
        /// <summary>
        /// Builds the master room list once: host doors and rooms visible in the active view, then
        /// doors and rooms from each visible loaded link, then the two synthetic rooms, before the
        /// first FilterRoomDoors.
        /// </summary>
        private void LoadRoomsInfo()
        {
            LoggerService.LogInfo("RDR: Loading rooms info.");

            var currentGenLevel = _app.ActiveUIDocument.ActiveView.GenLevel;

            // The view's phase is matched to a document phase by its display name; currentPhase
            // stays null when no phase name matches.
            var currentPhaseName = _app.ActiveUIDocument.ActiveView
                .get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsValueString();

            Phase currentPhase  = null;

            foreach (Phase phase in _app.ActiveUIDocument.Document.Phases)
            {
                if (phase.Name == currentPhaseName)
                {
                    currentPhase = phase;
                    break;
                }
            }
            
            LoggerService.LogInfo("RDR: Get all room and doors from host model.");

            // The collector is scoped to the active view, so only host doors visible there are
            // read.
            var doorInstances = new FilteredElementCollector(_app.ActiveUIDocument.Document,
                    _app.ActiveUIDocument.ActiveView.Id).OfCategory(BuiltInCategory.OST_Doors).OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .ToList();

            // Only links with a loaded document that are not hidden in the active view are used.
            var linkInstances = new FilteredElementCollector(_app.ActiveUIDocument.Document,
                    _app.ActiveUIDocument.ActiveView.Id).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().Where(
                    instance =>
                        instance.GetLinkDocument() != null && !instance.IsHidden(_app.ActiveUIDocument.ActiveView))
                .ToList();

            _allSingleDoors = new List<DoorMarkNumberViewModel>();
            // Each door carries its mark value and the ids of its room, to-room and from-room in
            // the view's phase.
            var doors = doorInstances.Select(door => new DoorMarkNumberViewModel(
                    ParameterService.GetElementParameterValue(
                        _app.ActiveUIDocument.Document, door, new ElementId(BuiltInParameter.ALL_MODEL_MARK), null, true), _app,
                    null)
                {
                    RoomId = door.Room(currentPhase)?.Id,
                    RoomToId = door.ToRoom(currentPhase)?.Id,
                    RoomFromId = door.FromRoom(currentPhase)?.Id,
                    IsInHostModel = true,
                    RvtDoorInstance = door,
                    Rule = string.Empty
                }).ToList();

            // The common room gets its own LightClone copies rather than the objects that are
            // grouped into rooms.
            _allSingleDoors.AddRange(doors.Select(d => d.LightClone()));

            var roomInstances = new FilteredElementCollector(_app.ActiveUIDocument.Document,
                _app.ActiveUIDocument.ActiveView.Id).OfCategory(BuiltInCategory.OST_Rooms).Cast<Autodesk.Revit.DB.Architecture.Room>()
                .ToList();

            Dictionary<int, List<DoorMarkNumberViewModel>> doorByRooms = GroupDoorsByRoomIds(doors); 

            var singleDoors = new List<DoorMarkNumberViewModel>();
            // Doors that have none of the three room ids are stored under unassignedDoorsRoomId.
            if (doorByRooms.ContainsKey(RoomDoorSelectionViewModel.unassignedDoorsRoomId))
            {
                singleDoors.AddRange(doorByRooms[RoomDoorSelectionViewModel.unassignedDoorsRoomId]);
            }

            var rooms = roomInstances.Select(room => new RoomDoorViewModel(room)
            {
                IsInHostModel = true,
                IsExpanded = false,
                Doors = GetDoorsInRoom(doorByRooms, room).OrderByAlphaNumeric(d => d.Current).ToList()
            }).ToList();

            LoggerService.LogInfo("RDR: Get all room and doors from linked models.");

            foreach (var instance in linkInstances)
            {
                Document doc = instance.GetLinkDocument();
                // Linked collectors read the whole link document and rely on the phase filter
                // against the active view instead of view scoping.
                doorInstances = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Doors).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                    .Where(e => ElementFilter.DoesLinkedElementPassPhaseFilter(instance, _app.ActiveUIDocument.ActiveView, e)).ToList();

                var phase = ElementFilter.GetLinkInstancePhaseForView(instance, _app.ActiveUIDocument.ActiveView);

                doors = doorInstances.Select(door => new DoorMarkNumberViewModel(
                    ParameterService.GetElementParameterValue(
                        _app.ActiveUIDocument.Document, door, new ElementId(BuiltInParameter.ALL_MODEL_MARK), null, true), _app,
                        null)
                    {
                        RoomId = door.Room(phase)?.Id,
                        RoomToId = door.ToRoom(phase)?.Id,
                        RoomFromId = door.FromRoom(phase)?.Id,
                        IsInHostModel = false,
                        LinkInstance = instance,
                        RvtDoorInstance = door,
                        Rule = string.Empty
                    }).ToList();

                _allSingleDoors.AddRange(doors.Select(d => d.LightClone()));

                roomInstances = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Rooms).Cast<Autodesk.Revit.DB.Architecture.Room>()
                    .Where(e => ElementFilter.DoesLinkedElementPassPhaseFilter(instance, _app.ActiveUIDocument.ActiveView, e)).ToList();

                // Grouping is redone for each link, so the keys are that link's room ids and are
                // looked up only against that link's rooms.
                doorByRooms = GroupDoorsByRoomIds(doors);
                if (doorByRooms.ContainsKey(RoomDoorSelectionViewModel.unassignedDoorsRoomId))
                {
                    singleDoors.AddRange(doorByRooms[RoomDoorSelectionViewModel.unassignedDoorsRoomId]);
                }

                rooms.AddRange(roomInstances.Select(room => new RoomDoorViewModel(room)
                {
                    LinkInstance = instance,
                    IsInHostModel = false,
                    IsExpanded = false,
                    Doors = GetDoorsInRoom(doorByRooms, room).OrderByAlphaNumeric(d => d.Current).ToList()
                }).ToList());
                
            }

            // The unassigned room is added only when some door had no room, and is marked as not
            // in the host model.
            if(singleDoors.Any())
                rooms.Add(new RoomDoorViewModel(null)
                {
                    IsInHostModel = false,
                    Doors = singleDoors.OrderByAlphaNumeric(d => d.Current).ToList(),
                    Name = UnassignedDoorsRoomName,
                    Number = UnassignedDoorsRoomNumber,
                    IsExpanded = false
                });

            // The common room is added whenever any door was collected and is marked as in the
            // host model, so host-only filtering keeps it while it has doors.
            if (_allSingleDoors.Any())
                rooms.Add(new RoomDoorViewModel(null)
                {
                    IsInHostModel = true,
                    Doors = _allSingleDoors.OrderByAlphaNumeric(d => d.Current).ToList(),
                    IsSingleDoorsCommonRoom = true
                });
            
            _allUsedRoomDoors = rooms;
            _allUnassignedDoors = singleDoors.OrderByAlphaNumeric(d => d.Current).ToList();

            // The first filtering fills RoomDoors, CheckedDoors and SelectedRoom from the new
            // master list.
            FilterRoomDoors();
        }

        /// <summary>
        /// Lazy queries over the master list, evaluated again on every enumeration; null until
        /// LoadRoomsInfo has run.
        /// </summary>
        public IEnumerable<RoomDoorViewModel> RedundantRooms => _allUsedRoomDoors?.Where(roomDoor => roomDoor.RvtRoom.IsRedundant());
        public IEnumerable<RoomDoorViewModel> NotEnclosedRooms => _allUsedRoomDoors?.Where(roomDoor => roomDoor.RvtRoom.IsNotEnclosed());


        /// <summary>
        /// Lists each door under every distinct room id it references; the Contains checks stop a
        /// door being listed twice when its to-room or from-room equals an id already used. For
        /// example RoomId 7, ToRoom 7 and FromRoom 9 give 7: [door] and 9: [door], and a door with
        /// no ids goes under unassignedDoorsRoomId.
        /// </summary>
        public static Dictionary<int, List<DoorMarkNumberViewModel>> GroupDoorsByRoomIds(IEnumerable<DoorMarkNumberViewModel> doors)
        {
            var doorByRooms = new Dictionary<int, List<DoorMarkNumberViewModel>>();

            foreach (DoorMarkNumberViewModel door in doors)
            {
                if (door.RoomId != null)
                {
                    int roomId = door.RoomId.GetIntValue();
                    if (!doorByRooms.ContainsKey(roomId))
                        doorByRooms.Add(roomId, new List<DoorMarkNumberViewModel>());
                    doorByRooms[roomId].Add(door);
                }
                if (door.RoomToId != null)
                {
                    int roomId = door.RoomToId.GetIntValue();
                    if (!doorByRooms.ContainsKey(roomId))
                        doorByRooms.Add(roomId, new List<DoorMarkNumberViewModel>());
                    if (!doorByRooms[roomId].Contains(door))
                        doorByRooms[roomId].Add(door);
                }

                if (door.RoomFromId != null)
                {
                    int roomId = door.RoomFromId.GetIntValue();
                    if (!doorByRooms.ContainsKey(roomId))
                        doorByRooms.Add(roomId, new List<DoorMarkNumberViewModel>());
                    if (!doorByRooms[roomId].Contains(door))
                        doorByRooms[roomId].Add(door);
                }

                if (door.RoomId == null &&
                    door.RoomToId == null &&
                    door.RoomFromId == null)
                {
                    int roomId = unassignedDoorsRoomId;
                    if (!doorByRooms.ContainsKey(roomId))
                        doorByRooms.Add(roomId, new List<DoorMarkNumberViewModel>());
                    doorByRooms[roomId].Add(door);
                }
            }

            return doorByRooms;
        }

        /// <summary>
        /// Created once in the constructor, unlike the other commands, which build a new Command on
        /// every read.
        /// </summary>
        public ICommand PanCommand { get; }

        /// <summary>
        /// Reads and writes pass straight through to the door data model.
        /// </summary>
        public RulesConfigModel RulesConfig
        {
            get => _doorDataViewModel.RulesConfig;
            set
            {
                _doorDataViewModel.RulesConfig = value;
            }
        }
        /// <summary>
        /// The command parameter is cast directly to Window, so it must be the owning window.
        /// </summary>
        public ICommand ViewMoreCommand => new Command(o =>
        {
            ShowViewMore((System.Windows.Window)o, new ViewMoreViewModel("Select the Room Numbers for which you want to define the door numbering.  Selecting the Room Number will assume the current view is the appropriate view, and the room area will be centered in the active view."));
        }, o => { return true; });

        public ICommand ViewHelpCommand => new Command(o =>
        {
            ShowViewMore((System.Windows.Window)o, new ViewMoreViewModel("Once you selected the Room Number, you can review each opening along the rooms perimeter."));
        }, o => { return true; });

        /// <summary>
        /// Shows the help text modally, owned by the given window.
        /// </summary>
        internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
        {
            new ViewMoreWindow() { Owner = mainWindow, DataContext = viewModel }.ShowDialog();
        }

        /// <summary>
        /// The dialog binds to this view model, whose settings properties write into Settings as
        /// soon as they change; Apply then pushes those values into the preprocessor and saves
        /// them.
        /// </summary>
        public ICommand ShowSettingsCommand => new Command(o =>
        {
            new SettingsWindow() { DataContext = this, Owner = o as Window, Title="Settings" }.ShowDialog();
        });

        public ICommand CloseCommand => new Command(o =>
        {
            (o as Window)?.Close();
        });

        public INotifyPropertyChanged SettingsViewModel => this;
        public string SettingsApplyButtonText => "APPLY";

        /// <summary>
        /// Copies the settings into the preprocessor, refilters only when the linked-data flag
        /// changed, updates the exclude step and saves the settings to the document. Only
        /// InvalidOperationException from saving is caught and logged; the window is closed
        /// afterwards.
        /// </summary>
        public ICommand SettingsApplyCommand => new Command(o =>
        {
            DuplicateValuePreprocessor.PostfixBase = Settings.DuplicateValuesString;
            DuplicateValuePreprocessor.IsEnabled = Settings.AutoAppendDuplicateString;
            DuplicateValuePreprocessor.PostfixIncrementingType = Settings.DuplicateIncrementingType;
            if (ShowLinkedModelsInfo != Settings.DisplayLinkedModelsData)
            {
                ShowLinkedModelsInfo = Settings.DisplayLinkedModelsData;
                FilterRoomDoors();
            }

            ChangeExcludeStep(Settings.ShowRoomsToExcludeStep);

            // To update data on current step
            DoorDataViewModel.CheckedDoors = DoorDataViewModel.CheckedDoors;

            try
            {
                RDRSettingsPersistanceSchema.Save(_app.ActiveUIDocument.Document, Settings, new BorrowedPreprocessor(o as Window));
            }
            catch (InvalidOperationException ex)
            {
                LoggerService.LogException(ex);
            }

            (o as Window)?.Close();
        });

        /// <summary>
        /// Changes only Settings; ShowLinkedModelsInfo follows it when the settings are applied.
        /// </summary>
        public bool DisplayLinkedModelsData { 
            get => Settings.DisplayLinkedModelsData;
            set
            {
                Settings.DisplayLinkedModelsData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayLinkedModelsData)));
            }
        }

        public bool ShowIncrementerForSingleDoor
        {
            get => Settings.ShowIncrementerForSingleDoor;
            set
            {
                Settings.ShowIncrementerForSingleDoor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowIncrementerForSingleDoor)));
            }
        }

        public bool ShowRoomsToExcludeStep
        {
            get => Settings.ShowRoomsToExcludeStep; 
            set
            {
                Settings.ShowRoomsToExcludeStep = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowRoomsToExcludeStep)));
            }
        }

        /// <summary>
        /// Maps to Settings.IgnoreAutoApply and also records the value for the current user when a
        /// user name can be read; any failure reading the name is ignored and the per-user entry is
        /// skipped.
        /// </summary>
        public bool ShowAutoApply
        {
            get => Settings.IgnoreAutoApply;
            set
            {
                Settings.IgnoreAutoApply = value;
                var userName = string.Empty;
                try
                {
                    userName = _app.Application.Username;
                }
                catch { }

                if (!string.IsNullOrEmpty(userName))
                {
                    Settings.IgnoreAutoApplyForUser[userName] = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowAutoApply)));
            }
        }

        public string DuplicateValuesString
        {
            get => Settings.DuplicateValuesString;
            set
            {
                // Stored trimmed, so " x " is kept as "x".
                Settings.DuplicateValuesString = value.Trim();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DuplicateValuesString)));
            }
        }

        public bool IsShowRoomsToExcludeStepEnabled
        {
            get => Settings.IsShowRoomsToExcludeStepEnabled;
            set
            {
                Settings.IsShowRoomsToExcludeStepEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsShowRoomsToExcludeStepEnabled)));
            }
        }

        //Для вариантов
        public bool IsAlphabeticIncrementingType
        {
            // The setter ignores the value: setting either true or false selects Alphabetic, and
            // both change events are raised so the paired option updates.
            get => Settings.DuplicateIncrementingType == IncrementingType.Alphabetic;
            set
            {
                Settings.DuplicateIncrementingType = IncrementingType.Alphabetic;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsAlphabeticIncrementingType)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNumericIncrementingType)));
            }
        }

        //Для вариантов
        public bool IsNumericIncrementingType
        {
            // Like IsAlphabeticIncrementingType, any assignment selects Numeric regardless of the
            // value.
            get => Settings.DuplicateIncrementingType == IncrementingType.Numeric;
            set
            {
                Settings.DuplicateIncrementingType = IncrementingType.Numeric;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsAlphabeticIncrementingType)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNumericIncrementingType)));
            }
        }

        public bool AutoAppendDuplicateString
        {
            get => Settings.AutoAppendDuplicateString;
            set
            {
                Settings.AutoAppendDuplicateString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoAppendDuplicateString)));
            }
        }

        public Visibility ExcludeRoomsSettingVisibility
        {
            get => Settings.ExcludeRoomsSettingVisibility;
            set
            {
                Settings.ExcludeRoomsSettingVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExcludeRoomsSettingVisibility)));
            }
        }

        /// <summary>
        /// The window argument is not used; the open view showing the active graphical view is
        /// zoomed to fit.
        /// </summary>
        private void ZoomToFit(object windowObj)
        {
            UIView uiView = _app.ActiveUIDocument?.GetOpenUIViews()?.FirstOrDefault(item => item.ViewId == _app.ActiveUIDocument.ActiveGraphicalView.Id);
            uiView.ZoomToFit();
        }

        /// <summary>
        /// Signature of the callback SettingsApplyCommand uses to show or hide the exclude step.
        /// </summary>
        public delegate void ChangeExcludeStepVisibility(bool visibility);
    }
}
