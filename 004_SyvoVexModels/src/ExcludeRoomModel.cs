/*
 * View state for one row in the room-exclusion list: a room id and name, whether the room is
 * excluded, and whether the row is an editable name entry. The display properties derive from
 * these fields, so changing IsExcluded also notifies FontBrushToDisplay. SetExcludedWithoutNotify
 * changes the flag with no notifications at all.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace SyvoVex.Models
{
    public class ExcludeRoomModel : INotifyPropertyChanged
    {
        private int _roomId;
        private bool _excluded;
        private bool _isExpression;
        private string _roomName;

        /// <summary>
        /// isEditable is stored as the IsExpression flag. The name is written to the field
        /// directly, so a non-editable room still gets its name.
        /// </summary>
        public ExcludeRoomModel(int roomId, string roomName, bool isExcluded, bool isEditable)
        {
            _roomId = roomId;
            _isExpression = isEditable;
            IsExcluded = isExcluded;
            _roomName = roomName;
        }
        public int RoomId
        {
            get
            {
                return _roomId;
            }
        }

        public string RoomName
        {
            get
            {
                if (!string.IsNullOrEmpty(_roomName))
                    return _roomName;
                return "";
            }
            set
            {
                // Assignments are ignored unless the entry was created editable.
                if (_isExpression)
                {
                    _roomName = value;
                    OnPropertyChanged("RoomName");
                }
            }
        }

        public bool IsExpression { get { return _isExpression; } }

        /// <summary>
        /// This and IsRoomVisibility are always opposite, so exactly one of them is Visible. Hidden
        /// still keeps the element's layout space.
        /// </summary>
        public System.Windows.Visibility IsExpressionVisibility
        {
            get
            {
                if (IsExpression)
                    return System.Windows.Visibility.Visible;
                return System.Windows.Visibility.Hidden;
            }
        }

        public System.Windows.Visibility IsRoomVisibility
        {
            get
            {
                if (IsExpression)
                    return System.Windows.Visibility.Hidden;
                return System.Windows.Visibility.Visible;
            }
        }


        public bool IsExcluded
        {
            get { return _excluded; }
            set
            {
                _excluded = value;
                OnPropertyChanged("IsExcluded");
                // The brush depends on IsExcluded, so its binding must be told to refresh as well.
                OnPropertyChanged("FontBrushToDisplay");
            }
        }

        /// <summary>
        /// Leaves IsExcluded and FontBrushToDisplay bindings showing the old state until something
        /// else raises their notifications.
        /// </summary>
        public void SetExcludedWithoutNotify(bool value)
        {
            _excluded = value;
        }

        public System.Windows.FontStyle FontStyleToDisplay
        {
            get
            {
                return System.Windows.FontStyles.Normal;
            }
        }
        public System.Windows.FontWeight FontWeightToDisplay
        {
            get
            {
                return System.Windows.FontWeights.SemiBold;
            }
        }
        public Brush FontBrushToDisplay
        {
            get
            {
                // A new brush is parsed from the hex string on every read, with one colour for
                // included rooms and another for excluded ones.
                if (!IsExcluded)
                    return (Brush)new BrushConverter().ConvertFrom("#B3B3B3");
                return (Brush)new BrushConverter().ConvertFrom("#2C2C2C");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
