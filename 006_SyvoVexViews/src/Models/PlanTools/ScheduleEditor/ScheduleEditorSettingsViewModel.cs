/*
 * The editor's settings (and help) page: a copy of the settings the user changes; IsModified tells
 * whether anything changed. Freezing the Mark column while it is not shown automatically raises
 * InvisibleMarkFreezed so the window explains it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ScheduleEditorSettingsViewModel : INotifyPropertyChanged
    {
        private ScheduleEditorSettings _settings = new ScheduleEditorSettings();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only when the Mark column is frozen while AutoShowMark is off; the payload is a
        /// new view model for the window to show.
        /// </summary>
        public event EventHandler<ParameterDisplayViewMoreViewModel> InvisibleMarkFreezed;

        public IFailuresPreprocessor FailuresPreprocessor { get; set; }

        public Document Document { get; set; }

        /// <summary>
        /// Becomes true when any wrapped bool property goes through Set, and is cleared only when a
        /// new Settings object is assigned.
        /// </summary>
        public bool IsModified { get; private set; }

        /// <summary>
        /// A new Command is created on every read; it closes only when the command parameter is a
        /// Window, and any other parameter does nothing.
        /// </summary>
        public ICommand CloseCommand => new Command(o => (o as Window)?.Close());

        public ScheduleEditorSettings Settings
        {
            get => _settings;
            set
            {
                _settings = value;
                IsModified = false;
                // An empty property name tells WPF bindings that every property changed, so all
                // the wrapping properties re-read the new Settings object.
                OnPropertyChanged(string.Empty);
            }
        }

        public bool ForceCAPSlock { get => Settings.ForceCAPSlock; set => Set(() => Settings.ForceCAPSlock = value); }

        public bool ShowTypeParameters { get => Settings.ShowTypeParameters; set => Set(() => Settings.ShowTypeParameters = value); }

        public bool AutoShowMark { get => Settings.AutoShowMark; set => Set(() => Settings.AutoShowMark = value); }

        public bool FreezeMark
        {
            get => Settings.FreezeMark;
            set
            {
                // The value is stored and announced before the check, so a handler of
                // InvisibleMarkFreezed already finds FreezeMark true.
                Set(() => Settings.FreezeMark = value);
                if (value && !Settings.AutoShowMark)
                    InvisibleMarkFreezed?.Invoke(this, new ParameterDisplayViewMoreViewModel());
            }
        }

        public bool ShowLinkedModelData { get => Settings.ShowLinkedModelData; set => Set(() => Settings.ShowLinkedModelData = value); }

        public bool ShowIntroduction { get => Settings.ShowIntroduction; set => Set(() => Settings.ShowIntroduction = value); }

        public bool SearchCaseSensitivity { get => Settings.SearchCaseSensitivity; set => Set(() => Settings.SearchCaseSensitivity = value); }

        public bool EditRowEditingMultipleColumns { get => Settings.EditRowEditingMultipleColumns; set => Set(() => Settings.EditRowEditingMultipleColumns = value); }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter announces itself.
        /// IsModified is set even when the value did not change, e.g. assigning true to an already
        /// true FreezeMark.
        /// </summary>
        private void Set(Action assign, [CallerMemberName] string propertyName = null)
        {
            assign();
            IsModified = true;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
