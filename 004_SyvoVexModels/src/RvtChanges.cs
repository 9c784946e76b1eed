/*
 * Keeps before-and-after string pairs for three kinds of edits, grouped in RvtChanges, which
 * raises PropertyChanged with the property's name whenever one of its lists is replaced.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyvoVex.Models
{
    public class RvtChangeViewModel
    {
        public string New { get; set; }
        public string Prev { get; set; }
    }

    public class RvtChanges : INotifyPropertyChanged
    {
        private List<RvtChangeViewModel> _roomNumberChanges;
        private List<RvtChangeViewModel> _roomNameChanges;
        private List<RvtChangeViewModel> _markNumberChanges;

        /// <summary>
        /// Only assigning a whole new list raises PropertyChanged; adding to or removing from the
        /// current list sends no notification, so listeners see such edits only after a
        /// reassignment.
        /// </summary>
        public List<RvtChangeViewModel> RoomNumberChanges { get { return _roomNumberChanges; } set { _roomNumberChanges = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RoomNumberChanges")); } }
        public List<RvtChangeViewModel> RoomNameChanges { get { return _roomNameChanges; } set { _roomNameChanges = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RoomNameChanges")); } }
        public List<RvtChangeViewModel> MarkNumberChanges { get { return _markNumberChanges; } set { _markNumberChanges = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MarkNumberChanges")); } }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
