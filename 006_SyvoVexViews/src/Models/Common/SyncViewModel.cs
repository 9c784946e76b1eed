/*
 * Extends SyncModel with dialog state. Only DoNotShowThisOptionAgain notifies bindings; NeedReload
 * is fixed at construction.
 */
using SyvoVex.Models;
using System;
using System.ComponentModel;

namespace SyvoVex.Views.Models.Common
{
    public class SyncViewModel : SyncModel, INotifyPropertyChanged
    {
        private bool _doNotShowThisOptionAgain;
        public bool NeedReload { get; }
        public SyncViewModel(DateTime? lastSynced, string header, bool needReload) : base(lastSynced, header)
        {
            NeedReload = needReload;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool DoNotShowThisOptionAgain
        {
            get
            {
                return _doNotShowThisOptionAgain;
            }
            set
            {
                _doNotShowThisOptionAgain = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DoNotShowThisOptionAgain)));
            }
        }
        /// <summary>
        /// These raise no PropertyChanged, so a bound control does not see changes made from code.
        /// </summary>
        public bool NextStep { get; set; }
        public bool SyncRequested { get; set; }
    }
}
