/*
 * Keeps the list of rooms marked for exclusion and raises PropertyChanged after most changes.
 * Rooms are added either as objects, deduplicated by reference, or by name, where an existing
 * entry with the same name is merged instead of duplicated. Load replaces the list with a copy of
 * the given rooms, and RemoveAll swaps in a new empty list.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SyvoVex.Models
{
    public class ExcludeRoomsConfigModel : INotifyPropertyChanged
    {
        private List<ExcludeRoomModel> _excludedRoomViewModels = new List<ExcludeRoomModel>();

        public ExcludeRoomsConfigModel()
        {
            _excludedRoomViewModels = new List<ExcludeRoomModel>();
        }

        public List<ExcludeRoomModel> ExcludedRoomViewModels
        {
            get { return _excludedRoomViewModels; }
            set
            {
                _excludedRoomViewModels = value;
                OnPropertyChanged("ExcludedRoomViewModels");
            }
        }

        public void AddRoom(ExcludeRoomModel room)
        {
            // Contains uses reference equality, since ExcludeRoomModel does not override Equals,
            // so a different object with the same name is still added.
            if (!ExcludedRoomViewModels.Contains(room))
            {
                ExcludedRoomViewModels.Add(room);
                OnPropertyChanged("ExcludedRoomViewModels");
            }
        }

        public void AddRoomByName(ExcludeRoomModel roomByName)
        {
            // Merging ORs the flags, so a match stays excluded once either side is excluded, and
            // the incoming object itself is discarded. Every entry with that name is updated, not
            // just the first.
            if (_excludedRoomViewModels.Any(x => x.RoomName == roomByName.RoomName))
            {
                var rooms = _excludedRoomViewModels.Where(x => x.RoomName == roomByName.RoomName);
                foreach (var room in rooms)
                {
                    room.IsExcluded = room.IsExcluded || roomByName.IsExcluded;
                }
            }
            else
            {
                _excludedRoomViewModels.Add(roomByName);
            }
            OnPropertyChanged("ExcludedRoomViewModels");
        }

        public void AddRoomsByName(Dictionary<string, bool> roomsByName)
        {
            if (roomsByName == null || !roomsByName.Any())
                return;
            foreach (var roomByName in roomsByName)
                AddRoomByName(new ExcludeRoomModel(-1, roomByName.Key, roomByName.Value, true));
        }

        public void RemoveAll()
        {
            ExcludedRoomViewModels = new List<ExcludeRoomModel>();
        }

        public void Load(IList<ExcludeRoomModel> roomsToExclude)
        {
            _excludedRoomViewModels.Clear();
            // ToList makes a copy, so later changes to roomsToExclude do not alter this list. The
            // setter raises the notification.
            ExcludedRoomViewModels = roomsToExclude.ToList();
        }

        public void RemoveRoomAt(int index)
        {
            // Out-of-range indexes are ignored, and no notification is raised for them.
            if (index >= 0 && index < _excludedRoomViewModels.Count)
            {
                _excludedRoomViewModels.RemoveAt(index);
                OnPropertyChanged("ExcludedRoomViewModels");
            }
        }

        public void RemoveRoom(ExcludeRoomModel room)
        {
            // Notifies even when the room was not in the list.
            _excludedRoomViewModels.Remove(room);
            OnPropertyChanged("ExcludedRoomViewModels");
        }

        public bool IsValid()
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
