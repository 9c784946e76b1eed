/*
 * The closing wizard step, where the user picks which kinds of change to include in a report. It
 * allows only going back: next, save and load are all disabled. Three flags default to true, and
 * each setter also raises CanReport, which stays true while at least one flag is on. RulesConfig
 * and RvtChanges are plain properties that a caller fills in for the report.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using SyvoVex.Models;
using SyvoVex.Views.Models.Common;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;

namespace SyvoVex.Views.Models.PlanTools
{
    public class SummaryChangeReportViewModel: IRDNStepViewModel, IStepViewModel, INotifyPropertyChanged
    {
        public RulesConfigModel RulesConfig { get; set; }



        #region IStepViewModels

        public bool CanNext
        {
            get { return false; }
        }

        public bool CanPrevious
        {
            get { return true; }

        }

        public bool CanSave
        {
            get { return false; }
        }

        public bool CanLoad
        {
            get { return false; }

        }
        #endregion


        private bool _showRoomNumberChanges = true;
        private bool _showRoomNameChanges = true;
        private bool _showDoorMarkChanges = true;

        public event PropertyChangedEventHandler PropertyChanged;

        #region ShowRoomNumberChanges

        /// <summary>
        /// Derived value: it becomes false only when all three flags are off, so a report button
        /// bound to it disables itself.
        /// </summary>
        public bool CanReport => ShowRoomNumberChanges || ShowRoomNameChanges || ShowDoorMarkChanges;

        public bool ShowRoomNumberChanges
        {
            get
            {
                return _showRoomNumberChanges;
            }
            set
            {
                _showRoomNumberChanges = value;
                // Every flag setter notifies CanReport too, because CanReport has no setter of its
                // own to raise the change.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowRoomNumberChanges)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanReport)));
            }
        }
        #endregion

        #region ShowRoomNameChanges

        public bool ShowRoomNameChanges
        {
            get
            {
                return _showRoomNameChanges;
            }
            set
            {
                _showRoomNameChanges = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowRoomNameChanges)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanReport)));
            }
        }



        #endregion

        #region ShowDoorMarkChanges

        public bool ShowDoorMarkChanges
        {
            get
            {
                return _showDoorMarkChanges;
            }
            set
            {
                _showDoorMarkChanges = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowDoorMarkChanges)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanReport)));
            }
        }

        #endregion



        #region Commands
         /// <summary>
         /// A plain auto-property that a caller must assign; nothing in this class sets it.
         /// </summary>
         public RvtChanges RvtChanges { get; set; }
        #endregion
    }
}
