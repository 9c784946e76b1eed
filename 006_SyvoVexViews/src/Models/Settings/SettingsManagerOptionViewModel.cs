/*
 * Defines the view models behind each row of the settings tree. The base option carries display
 * text, visibility flags for each element, an optional button command and three bindable states:
 * checked, enabled and toggle enabled. An abstract variant adds a toggle event. Only Text and
 * those three states raise PropertyChanged. Subclasses override IsChecked to route the value into
 * a shared settings model held in _config.
 */
using SyvoVex.Models;
using SyvoVex.Services.Classes;
using SyvoVex.Views.Models.Common;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Command = SyvoVex.Views.Models.Common.Command;

namespace SyvoVex.Views.Models.Settings
{
    /// <summary>
    /// Visibility properties without an initializer default to Visibility.Visible, the enum's zero
    /// value, so name, description and checkbox show unless a caller hides them; the others start
    /// Hidden. Plain auto-properties raise no notification, so a change made after binding is not
    /// announced to the view.
    /// </summary>
    public class SettingsManagerOptionViewModel : TreeViewNode, INotifyPropertyChanged
    {
        protected bool _isChecked;
        public string Name { get; set; }

        /// <summary>
        /// Default value shown until a caller assigns Text.
        /// </summary>
        private string _text = @"C:\filepath\folder\filename.cfg";

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
            }
        }
        public string DescriptionText { get; set; } = string.Empty;
        public string SubDescriptionText { get; set; } = string.Empty;
        public string SubHeaderText { get; set; } = string.Empty;
        public string DescriptionSmallText { get; set; } = string.Empty;
        public string DescriptionTextRightAligned { get; set; } = string.Empty;
        public Visibility SubDescriptionTextVisibility { get; set; } = Visibility.Hidden;
        public Visibility SubHeaderTextVisibility { get; set; } = Visibility.Hidden;
        public Visibility DescriptionSmallTextVisibility { get; set; } = Visibility.Hidden;
        public Visibility TextBoxVisibility { get; set; } = Visibility.Hidden;
        public Visibility TextVisibility { get; set; } = Visibility.Hidden;
        public Visibility NameVisibility { get; set; }
        public Visibility DescriptionTextVisibility { get; set; }
        public Visibility ButtonVisibility { get; set; } = Visibility.Hidden;
        public Visibility DeleteButtonVisibility { get; set; } = Visibility.Hidden;
        public Visibility CheckBoxVisibility { get; set; }
        public Visibility ToggleButtonVisibility { get; set; } = Visibility.Hidden;

        public string ButtonText { get; set; } = "OPEN";
        public ICommand ButtonCommand { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Left null by the base class. Subclasses that take a SettingsManagerModel, such as
        /// ShowWorkflowGuidanceOptionViewModel, assign it in their constructor.
        /// </summary>
        protected SettingsManagerModel _config { get; set; }

        private bool _isEnabled = true;
        /// <summary>
        /// Virtual so a subclass can back the state with the model instead of _isChecked; such
        /// overrides set base.IsChecked so the notification is still raised.
        /// </summary>
        public virtual bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }

        private bool _isToggleEnabled = true;
        /// <summary>
        /// Kept apart from IsEnabled so a row can stay enabled while its switch is locked, as the
        /// premium group toggle does.
        /// </summary>
        public virtual bool IsToggleEnabled
        {
            get
            {
                return _isToggleEnabled;
            }
            set
            {
                _isToggleEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsToggleEnabled)));
            }
        }
    }

    /// <summary>
    /// Base for group switches that publish ToggleChanged. Derived classes raise it through
    /// OnToggleChanged, and the settings window subscribes to it to enable or disable the sibling
    /// rows.
    /// </summary>
    public abstract class SettingsOptionWithToggleViewModel : SettingsManagerOptionViewModel
    {
        public event Action<bool> ToggleChanged;

        protected virtual void OnToggleChanged(bool value)
        {
            ToggleChanged?.Invoke(value);
        }
    }
}
