/*
 * Wraps a Revit room, from the host model or a linked one, for a WPF tree item that lists the
 * room's doors. It holds trimmed name and number values, styling values that depend on link and
 * highlight state, and two area readings. Setting Doors subscribes this room to each door's
 * changes and points each door back at this room, so the doors can forward the room's selection
 * and highlight changes. ApplyNameAndNumber writes the name and number back only for host-model
 * rooms. A change to any door's IsChecked expands or collapses the room's tree item.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SyvoVex.Services.Common;
using System.Windows.Media;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using Visibility = System.Windows.Visibility;

namespace SyvoVex.Views.Models.PlanTools.RDR;

public class RoomDoorViewModel : INotifyPropertyChanged
{
    private bool _highlightItem = false;
    private bool _selected = false;

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Snapshots taken once in the constructor; neither the Name and Number setters nor
    /// ApplyNameAndNumber update them.
    /// </summary>
    public readonly string RoomNameUnchanged;
    public readonly string RoomNumberUnchanged;
    private string _name;
    private string _number;

    public bool IsSingleDoorsCommonRoom { get; set; }

    public Visibility RoomDoorListVisibility
    {
        get
        {
            // Hidden, unlike Collapsed, keeps the list's layout space reserved in WPF.
            return IsSingleDoorsCommonRoom ? Visibility.Hidden : Visibility.Visible;
        }
    }


    public bool IsHighlighted
    {
        get => _highlightItem;
        set
        {
            _highlightItem = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighlighted)));
            // FontWeightToDisplay is derived from IsHighlighted, so its notification must be
            // raised here too or the bound font weight would not refresh.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FontWeightToDisplay)));
        }
    }

    /// <summary>
    /// Gives -1 when no Room is attached, for example for a room built from null.
    /// </summary>
    public int RvtRoomIdIntegerValue => RvtRoom == null ? -1 : RevitApiHelper.GetIntValue(RvtRoom.Id);

    public ElementId RvtRoomId { get; set; }
    public Room RvtRoom { get; set; }

    /// <summary>
    /// Used only to display the tree view element as "selected";
    /// a primitive "Select Room Element" button next to this property is there only to make it work.
    /// </summary>
    public bool IsSelected
    {
        get => _selected;
        set
        {
            _selected = value;
            // Selecting also highlights; doors read Room.IsSelected and Room.IsHighlighted and
            // re-raise these events as their own IsSelected and IsEnabled.
            IsHighlighted = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
    }


    public bool IsInHostModel { get; set; }
    public FontStyle FontStyleToDisplay
    {
        get
        {
            if (IsInHostModel == false)
                return FontStyles.Italic;
            return FontStyles.Normal;
        }
    }
    public Brush FontBrushToDisplay
    {
        get
        {
            if (IsInHostModel == false)
                return (Brush)new BrushConverter().ConvertFrom("#67707E");
            return (Brush)new BrushConverter().ConvertFrom("#393E46");
        }
    }

    public FontWeight FontWeightToDisplay
    {
        get
        {
            if (IsHighlighted == false)
                return FontWeights.Normal;
            return FontWeights.SemiBold;
        }
    }
    public bool ShowRoomInLinkedModelToolTip { get { return IsInHostModel == false; } }
    /// <summary>
    /// With no room this yields "Linked Model: " followed by nothing.
    /// </summary>
    public string LinkedModelToolTip { get { return "Linked Model: " + RvtRoom?.Document?.Title; } }

    public bool HighlightOnSelection { get; set; } = true;

    public string Name
    {
        get => _name;
        set
        {
            // Trim is called on the value directly, so assigning null throws a
            // NullReferenceException.
            _name = value.Trim();
        }
    }
    public string Number
    {
        get => _number;
        set
        {
            _number = value.Trim();
        }
    }
    /// <summary>
    /// Returns double.MaxValue when there is no room, or when Name contains any string from
    /// GetRDRRoomNames, ignoring case. For example, the entry "corridor" matches the name "Main
    /// Corridor". Otherwise it returns the raw ROOM_AREA value in Revit internal units, square
    /// feet.
    /// </summary>
    public double AdjustedArea
    {
        get
        {
            if (RvtRoom == null)
            {
                return double.MaxValue;
            }

            foreach (var str in PlanToolService.GetRDRRoomNames())
            {
                if (Name.IndexOf(str, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return double.MaxValue;
                }
            }

            Parameter parameter = RvtRoom.get_Parameter(BuiltInParameter.ROOM_AREA);
            return parameter.AsDouble();
        }
    }
    public double Area
    {
        get
        {
            if (RvtRoom == null)
            {
                return double.MaxValue;
            }

            Parameter parameter = RvtRoom.get_Parameter(BuiltInParameter.ROOM_AREA);
            return parameter.AsDouble();
        }
    }

    public void ApplyNameAndNumber()
    {
        // Rooms from linked models are not written; only the notifications below run, so bindings
        // re-read the current values.
        if (IsInHostModel)
        {
            // set room name in separate transaction
            using (Transaction transaction = new Transaction(RvtRoom.Document, "Set Room Name Parameter"))
            {
                transaction.Start();
                RvtRoom.get_Parameter(BuiltInParameter.ROOM_NAME).Set(Name);
                transaction.Commit();
            }
            // set room number in separate transaction
            using (Transaction transaction = new Transaction(RvtRoom.Document, "Set Room Number  Parameter"))
            {
                var failOpt = transaction.GetFailureHandlingOptions();
                // The preprocessor is attached before Start, so failures raised when the number is
                // committed pass through it.
                failOpt.SetFailuresPreprocessor(_duplicateValuePreprocessor);
                transaction.SetFailureHandlingOptions(failOpt);
                transaction.Start();
                RvtRoom.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(Number);
                transaction.Commit();
            }
            // Runs after the number transaction has committed, for this room's id only.
            _duplicateValuePreprocessor.ApplyDuplicatePostfixes(new List<ElementId> { RvtRoom?.Id });
            // Reads the number back from the model so the field matches what Revit stored. It
            // writes the field directly, so the trimming setter is bypassed.
            _number = ParameterService.GetElementParameterValue(RvtRoom.Document, RvtRoom, new ElementId(BuiltInParameter.ROOM_NUMBER), null, true);
        }
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Number)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NumberName)));
    }

    private bool _isExpanded = false;
    private List<DoorMarkNumberViewModel> _doors;
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
        }
    }


    public RevitLinkInstance LinkInstance { get; set; }

    public string NumberName { get { return this.Number + " - " + this.Name; } }
    private DuplicateValuePreprocessor _duplicateValuePreprocessor = new DuplicateValuePreprocessor();

    private bool OnDoorMarkNumberPropertyChangedEnabled = true;

    public List<DoorMarkNumberViewModel> Doors
    {
        get => _doors;
        set
        {
            // The old doors are unsubscribed first; otherwise doors from a replaced list would
            // still expand or collapse this room.
            if (_doors != null)
            {
                foreach (var door in _doors)
                {
                    door.PropertyChanged -= OnDoorMarkNumberPropertyChanged;
                }
            }
            _doors = value;
            if (value != null)
            {
                foreach (var door in value)
                {
                    door.PropertyChanged += OnDoorMarkNumberPropertyChanged;
                    // Assigning Room makes the door subscribe to this room's PropertyChanged and
                    // drop any earlier room's subscription.
                    door.Room = this;
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Doors)));
        }
    }

    public RoomDoorViewModel(Room room)
    {
        // Goes through the setter, so IsHighlighted is also set false and notifications fire
        // before anything can be subscribed.
        IsSelected = false;
        if (room != null)
        {
            RvtRoom = room;
            RvtRoomId = room.Id;

            _name = ParameterService.GetElementParameterValue(room.Document, room, new ElementId(BuiltInParameter.ROOM_NAME), null, true);
            _number = ParameterService.GetElementParameterValue(room.Document, room, new ElementId(BuiltInParameter.ROOM_NUMBER), null, true);
        }
        else
        {
            // Without a room, Name and Number are empty strings, and so are the Unchanged
            // snapshots taken from them.
            _name = string.Empty;
            _number = string.Empty;
        }
        RoomNameUnchanged = _name;
        RoomNumberUnchanged = _number;
    }

    private void OnDoorMarkNumberPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (OnDoorMarkNumberPropertyChangedEnabled)
        {
            // The flag blocks re-entrant handling: a door change raised while this handler runs is
            // ignored until the flag is reset below.
            OnDoorMarkNumberPropertyChangedEnabled = false;
            if (e.PropertyName == nameof(DoorMarkNumberViewModel.IsChecked))
            {
                // Expand tree view item if any children are checked, collapse otherwise.
                IsExpanded = Doors.Any(doorInfo => doorInfo.IsChecked);
            }
            OnDoorMarkNumberPropertyChangedEnabled = true;
        }
    }
}
