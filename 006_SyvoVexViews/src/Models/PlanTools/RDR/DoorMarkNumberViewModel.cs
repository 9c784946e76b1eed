using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using Font = System.Drawing.Font;

namespace SyvoVex.Views.Models.PlanTools.RDR;

public class DoorMarkNumberViewModel : INotifyPropertyChanged
{
    private UIApplication _app;
    private RoomDoorViewModel _room;

    public RoomDoorViewModel Room
    {
        get => _room;
        set
        {
            if (_room != null)
            {
                _room.PropertyChanged -= RoomPropertyChanged;
            }
            _room = value;
            if (_room != null)
            {
                _room.PropertyChanged += RoomPropertyChanged;
            }
        }
    }

    public ElementId RoomId { get; set; }
    public ElementId RoomToId { get; set; }
    public ElementId RoomFromId { get; set; }

    public void SelectDoor()
    {
        if (RvtDoorInstance != null)
        {
            _app.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { RvtDoorInstance.Id });
            try
            {
                if (IsInHostModel)
                {
                    _app.ActiveUIDocument.ShowElements(RvtDoorInstance.Id);
                }
                else
                {
                    var transform = LinkInstance.GetTotalTransform();
                    var activeUIView = _app.ActiveUIDocument?.GetOpenUIViews()?.FirstOrDefault(item => item.ViewId == _app.ActiveUIDocument.ActiveGraphicalView.Id);
                    var bounds = RvtDoorInstance.get_BoundingBox(_app.ActiveUIDocument.ActiveView);
                    XYZ xyz1 = transform.OfPoint(bounds.Min);
                    XYZ xyz2 = transform.OfPoint(bounds.Max);
                    var halfX = (xyz2.X - xyz1.X) / 2;
                    var halfY = (xyz2.Y - xyz1.Y) / 2;
                    xyz1 = new XYZ(xyz1.X - halfX, xyz1.Y - halfY, xyz1.Z);
                    xyz2 = new XYZ(xyz2.X + halfX, xyz2.Y + halfY, xyz2.Z);
                    activeUIView.ZoomAndCenterRectangle(xyz1, xyz2);
                }
            }
            catch { }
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

    public bool ShowDoorInLinkedModelToolTip { get { return IsInHostModel == false; } }
    public string LinkedModelToolTip { get { return "Linked Model: " + this.RvtDoorInstance.Document.Title; } }

    public RevitLinkInstance LinkInstance { get; set; }

    /// <summary>
    /// The DoorMarkNumberViewModel whose Current property must be updated whenever Current changes.
    /// </summary>
    public DoorMarkNumberViewModel OriginalDoor { get; }

    public string InitialValue { get; }

    private string _current;

    /// <summary>
    /// The Current property keeps the current value of the current door's mark/number parameter.
    ///
    /// It also keeps the Current property of the OriginalDoor, the door instance from which this
    /// door has copied its initial value, in sync. This is done in order to achieve the following
    /// business rule: Every door shares the preview of its mark/number parameter preview with all
    /// selected rooms. Assigning a new value for a door will therefore change the value everywhere,
    /// for all rooms where the door is visible. However, when resetting the prefix or suffix fields
    /// the changed value must always default back to the initial value stored in the door's
    /// mark/number parameter, not the (by this time) changed value resulting from the user entering
    /// prefixes/suffixes. This also applies to the initial value of a door which comes into view
    /// when selecting a second room after having used the dialog against a first selected room.
    /// </summary>
    public string Current
    {
        get
        {
            if ((OriginalDoor != null) && (OriginalDoor != this))
            {
                return OriginalDoor.Current;
            }
            return _current;
        }
        set
        {
            _current = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Current)));
            if ((OriginalDoor != null) && (OriginalDoor != this))
            {
                OriginalDoor.Current = value;
            }
        }
    }

    private bool _highlightItem = false;
    public bool IsHighlighted
    {
        get => _highlightItem;
        set
        {
            _highlightItem = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighlighted)));
        }
    }

    public bool IsEnabled
    {
        get => Room.IsHighlighted;
    }

    /// <summary>
    /// Used only to display the tree view element as "selected";
    /// a primitive "Select" button next to this property is there only to make it work.
    /// </summary>
    public bool IsSelected
    {
        get => Room.IsSelected;
        set
        {
            IsHighlighted = value;
            Room.IsHighlighted = value;
            SelectDoor();
        }
    }

    private string _rule;
    public string Rule
    {
        get => _rule;
        set
        {
            _rule = value;
            this.Override = _rule;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Rule)));
        }
    }

    private string _override;
    public string Override
    {
        get => _override;
        set
        {
            _override = value?.Trim();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Override)));
        }
    }

    public FamilyInstance RvtDoorInstance { get; set; }

    /// <summary>
    /// This is just used as a filter flag for incremented door numbering in the set door numbers mode, not written anywhere.
    /// </summary>
    private bool _checked;
    public bool IsChecked
    {
        get => _checked;
        set
        {
            _checked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
        }
    }

    public DoorMarkNumberViewModel(string initialValue, UIApplication app, DoorMarkNumberViewModel originalDoor = null)
    {
        this.InitialValue = initialValue;
        this.Current = initialValue;
        this._app = app;
        OriginalDoor = originalDoor;
        if (OriginalDoor != null)
        {
            OriginalDoor.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
            {
                if (args.PropertyName == nameof(Current))
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Current)));
                }
            };
        }
    }

    /// <summary>
    /// Creates a copy of this door that shares its original door.
    /// </summary>
    public DoorMarkNumberViewModel LightClone()
    {
        DoorMarkNumberViewModel clone = null;
        if (OriginalDoor == null)
            clone = new DoorMarkNumberViewModel(this.InitialValue, _app, this);
        else
            clone = new DoorMarkNumberViewModel(this.InitialValue, _app, this.OriginalDoor);
        clone.IsInHostModel = this.IsInHostModel;
        clone.Current = this.Current;
        clone.RvtDoorInstance = this.RvtDoorInstance;
        clone.LinkInstance = this.LinkInstance;
        clone.Rule = this.Rule;
        clone.Room = this.Room;
        clone.RoomId = this.RoomId;
        clone.RoomToId = this.RoomToId;
        clone.RoomFromId = this.RoomFromId;
        return clone;
    }

    /// <summary>
    /// Forwards the relevant events from the parent room view model.
    /// </summary>
    private void RoomPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(IsSelected))
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
        else if (args.PropertyName == nameof(IsHighlighted))
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
