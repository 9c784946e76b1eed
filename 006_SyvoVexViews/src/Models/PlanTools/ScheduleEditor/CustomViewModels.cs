/*
 * Supporting view models for a schedule editor. FieldParameterViewModel holds one schedule field
 * row with check and freeze state. InputDialogViewModel backs a value-entry dialog whose
 * key-specific commands record a move direction before calling one shared UpdateCommand. The
 * multiline input types save and load named sets of parameter values through MultilineInputModel.
 * When saving, the edited values are compared against a snapshot taken at construction, the user
 * is warned when needed, sessions with the same name are replaced, and the model is saved.
 */
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// One row in a list of schedule fields, linking the display name and type to the Revit field
    /// and parameter.
    /// </summary>
    internal class FieldParameterViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;
        private bool _isFrozen;
        private string _name;
        private string _typeName;
        private ScheduleField _rvtField;
        public ZenvatroRvtScheduleEditorColumn Column { get; set; }
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Unchecking a field also clears its frozen flag; checking leaves the flag as it
                // was.
                IsFrozen = IsFrozen && IsChecked;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
        public bool IsFrozen
        {
            get { return _isFrozen; }
            set
            {
                _isFrozen = value; 
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsFrozen"));
            }
        }
        public string FieldName
        {
            get { return _name; }
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FieldName"));
            }
        }
        public string TypeName
        {
            get { return _typeName; }
            set
            {
                _typeName = value;
                // Normalises the label as it is set. RvtParameter must already be assigned for the
                // shared prefix to apply; for example, "ElementType" on a shared parameter becomes
                // "(Shared) Type".
                if(_typeName == "ElementType") { _typeName = "Type"; }
                if (RvtParameter != null && RvtParameter.IsShared) { _typeName = "(Shared) " + _typeName; }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TypeName"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ScheduleField RvtField
        {
            get { return _rvtField; }
            set
            {
                _rvtField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RvtField"));
            }
        }
        /// <summary>
        /// Rows start enabled unless a caller turns them off.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public bool IsHidden { get; set; }
        public ElementId ParameterId { get; set; }
        public Parameter? RvtParameter { get; set; }
    }

    internal class InputDialogViewModel : INotifyPropertyChanged
    {
        private string _currentValue;
        public event PropertyChangedEventHandler PropertyChanged;

        public string HeaderLabel { get; set; }
        public string ParameterName { get; set; }
        public ICommand UpdateCommand { get; set; }
        /// <summary>
        /// The three update commands differ only in the Direction they store before delegating to
        /// UpdateCommand, so the handler of UpdateCommand can read DirectionAfterClose to know
        /// where to move next.
        /// </summary>
        public ICommand EnterUpdateCommand { get
            {
                return new Command(o =>
                {
                    DirectionAfterClose = Direction.Bottom;
                    UpdateCommand?.Execute(o);
                });
            }
        }
        public ICommand TabUpdateCommand
        {
            get
            {
                return new Command(o =>
                {
                    DirectionAfterClose = Direction.Right;
                    UpdateCommand?.Execute(o);
                });
            }
        }
        public ICommand ShiftTabUpdateCommand
        {
            get
            {
                return new Command(o =>
                {
                    DirectionAfterClose = Direction.Left;
                    UpdateCommand?.Execute(o);
                });
            }
        }

        public Direction DirectionAfterClose { get; set; }
        /// <summary>
        /// This default close command requires the parameter to be the dialog's Window.
        /// </summary>
        public ICommand CloseCommand { get; set; } = new Command(o =>
        {
            ((Window)o).Close();
        });
        public string CurrentValue {
            get { return _currentValue; }
            set { 
                _currentValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentValue"));
                // FilteredPreviousValues depends on CurrentValue, so both notifications are raised
                // together.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilteredPreviousValues"));
            }
        }
        public IList<string> FilteredPreviousValues
        {
            get 
            {
                // Case-insensitive substring match, recomputed as a new list on every read; for
                // example, "ab" matches both "CAB" and "About".
                string filter = CurrentValue.ToLower();
                return PreviousValues.Where(p => p.ToLower().Contains(filter)).ToList();
            }
        }
        public IList<string> PreviousValues { get; set; } = new List<string>();

        public ICommand ShiftEnterCommand
        {
            get
            {
                // Opens the drop-down of the ComboBox passed as the parameter.
                return new Command(o =>
                {
                    (o as ComboBox).IsDropDownOpen = true;
                });
            }
        }
        /// <summary>
        /// Text casing applied by the bound input control.
        /// </summary>
        public CharacterCasing ForceCAPSlock { get; set; }


    }

    /// <summary>
    /// Plain record of one parameter value, as stored by MultilineInputModel.
    /// </summary>
    public class MultilineInputValue
    {
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
    /// <summary>
    /// One saved, named set of values; DateString is display text, not a parsed date.
    /// </summary>
    public class MultilineInputSession
    {
        public string DateString { get; set; }
        public string Name { get; set; }
        public MultilineInputValue[] Values { get; set; }
    }
    /// <summary>
    /// Lists stored sessions so the user can pick one to load.
    /// </summary>
    public class MultilineInputSessionLoadViewModel : INotifyPropertyChanged
    {
        private readonly MultilineInputModel data;
        private MultilineInputSession selectedValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public MultilineInputSession SelectedValue
        {
            get
            {
                return selectedValue;
            }
            set
            {
                selectedValue = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedValue"));
            }
        }

        public ObservableCollection<MultilineInputSession> ValuesToLoad { get; set; }

        public MultilineInputSessionLoadViewModel()
        {
            data = new MultilineInputModel("");
            // The list is copied once when the view model is built, so sessions saved later do not
            // appear in it.
            ValuesToLoad = new ObservableCollection<MultilineInputSession>(data.InputSessions);
        }

        public List<MultilineInputValue> Load()
        {
            // Returns a new list of the selected session's values.
            return SelectedValue.Values.ToList();
        }
    }

    public class MultilineInputSessionSaveViewModel
    {
        public string SessionTitle { get; set; }
        public FullyObservableCollection<MultilineInputValueViewModel> ValuesToSave { get; set; }
        /// <summary>
        /// Maps a command parameter to a row index; -1 means no row was found.
        /// </summary>
        private readonly RowIndexConverter rowIndexConverter = new();
        /// <summary>
        /// A snapshot in separate view model instances, so edits to ValuesToSave never change it.
        /// </summary>
        private List<MultilineInputValueViewModel> initialListOfValuesToSave;

        public bool ChangesAffectScheduleEditor
        {
            get
            {
                // Keeps the initial entries that have a Name, Type and Value match in the output,
                // then compares counts. For example, with 3 rows where one value is cleared, 2
                // match against 3 outputs, giving true; deleting one row instead gives 2 and 2,
                // which is false. GUID is not compared.
                var initialList = initialListOfValuesToSave.ToList();
                var outputList = ValuesToSave.ToList();
                initialList.RemoveAll(i => !outputList.Any(j => i.Name == j.Name && i.Type == j.Type && i.Value == j.Value));
                return initialList.Count != outputList.Count;
            }
        }
        public bool SessionTitleDuplicated
        {
            get
            {
                // Reads the stored sessions again on every access; an empty title counts as
                // "Untitled", the same name Save uses.
                var inputModel = new MultilineInputModel("");
                var title = string.IsNullOrEmpty(SessionTitle) ? "Untitled" : SessionTitle;
                return inputModel.InputSessions.Count(session => session.Name == title) != 0;
            }
        }

        public ICommand ClearValueCommand
        {
            get
            {
                return new Command(o =>
                {
                    var index = (int)rowIndexConverter.Convert(o, null, null, null);
                    // An index that is not found or out of range is ignored.
                    if (index == -1 || index >= ValuesToSave.Count)
                    {
                        return;
                    }
                    // Clears the value but keeps the row; DeleteParameterCommand removes the row
                    // instead.
                    ValuesToSave[index].Value = string.Empty;
                });
            }
        }

        public ICommand DeleteParameterCommand
        {
            get
            {
                return new Command(o =>
                {
                    var index = (int)rowIndexConverter.Convert(o, null, null, null);
                    if (index == -1 || index >= ValuesToSave.Count)
                    {
                        return;
                    }
                    ValuesToSave.RemoveAt(index);
                });
            }
        }

        public MultilineInputSessionSaveViewModel(IList<MultilineInputValue> valuesToSave, string scheduleName) 
        {
            initialListOfValuesToSave = valuesToSave.Select(i => new MultilineInputValueViewModel(i)).ToList();
            ValuesToSave = new FullyObservableCollection<MultilineInputValueViewModel>(valuesToSave.Select(i => new MultilineInputValueViewModel(i)));
            // The default title is the current date in year-month-day form, then _VALUES_, then
            // the schedule name with spaces replaced by underscores.
            SessionTitle = DateTime.Now.ToString("yyyy-MM-dd_VALUES_") + scheduleName.Replace(' ', '_');
        }

        /// <summary>
        /// Shows up to two warnings in turn, and either one can cancel. Returns true only when the
        /// session was written.
        /// </summary>
        public bool Save(object o)
        {
            bool canceled = false;
            if (ChangesAffectScheduleEditor)
            {
                canceled = ShowUpdateWarning(o as Window);
            }
            // Read once so that the removal below follows the same answer the warning was based
            // on.
            bool sessionTitleDuplicated = this.SessionTitleDuplicated;
            if (!canceled && sessionTitleDuplicated)
            {
                canceled = ShowReplaceWarning(o as Window);
            }
            if(!canceled)
            {
                MultilineInputModel model = new MultilineInputModel("");
                MultilineInputSession session = new MultilineInputSession
                {
                    DateString = DateTime.Now.ToString("MM/dd/yyyy h:mm tt"),
                    Name = string.IsNullOrEmpty(SessionTitle) ? "Untitled" : SessionTitle,
                    Values = ValuesToSave.Select(i => i.ToModel()).ToArray(),
                };
                if(sessionTitleDuplicated)
                {
                    // Removes every stored session with the same name before adding the new one,
                    // and logs how many were removed.
                    LoggerService.LogInfo(model.InputSessions.RemoveAll(s => s.Name == session.Name) + "MultilineInputSessions removed");
                }
                model.InputSessions.Add(session);
                model.Save();
            }
            return !canceled;
        }

        private bool ShowUpdateWarning(Window owner)
        {
            // Starts as false, and only the CANCEL button sets it to true.
            bool canceled = false;
            ZenvatroMessageWindowViewModel modelWindow = new ZenvatroMessageWindowViewModel()
            {
                Header = "Update Data",
                Message = "The data you store has been edited " +
                          "and the data in the Multi-Edit Row will be updated.",
                LeftButtonText = "CANCEL",
                LeftButtonCommand = new Command(o =>
                {
                    canceled = true;
                    (o as Window)?.Close();
                }),
                RightButtonText = "NEXT",
                RightButtonCommand = new Command(o =>
                {
                    canceled = false;
                    (o as Window)?.Close();
                })
            };
            // Shown without an owner window, unlike the replace warning.
            new ZenvatroMessageWindow() { DataContext = modelWindow}.ShowDialog();
            return canceled;
        }

        private bool ShowReplaceWarning(Window owner)
        {
            bool canceled = false;
            ZenvatroMessageWindow.ShowDialog(new ZenvatroMessageWindowViewModel()
            {
                Header = "Replace Existing Save",
                Message = $"The {SessionTitle.Substring(0, Math.Min(8, SessionTitle.Length))}\n" +
                          $"{SessionTitle.Substring(Math.Min(8, SessionTitle.Length))} already exists. " +
                          "Do you want to replace the existing save?",
                LeftButtonText = "YES",
                LeftButtonCommand = new Command(o => 
                { 
                    canceled = false; 
                    (o as Window)?.Close();
                }),
                RightButtonText = "NO",
                RightButtonCommand = new Command(o => 
                {
                    canceled = true; 
                    (o as Window)?.Close();
                })
            }, owner);
            return canceled;
        }
    }

    /// <summary>
    /// Editable, change-notifying wrapper around a MultilineInputValue; ToModel builds a new record
    /// from the current values.
    /// </summary>
    public class MultilineInputValueViewModel : INotifyPropertyChanged
    {
        private Guid guid;
        private string name;
        private string type;
        private string value;
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid GUID
        {
            get { return guid; }
            set
            {
                guid = value;
                OnPropertyChanged(nameof(GUID));
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public MultilineInputValueViewModel(MultilineInputValue model)
        {
            GUID = model.GUID; Name = model.Name; Type = model.Type; Value = model.Value;
        }

        public MultilineInputValue ToModel()
        {
            return new MultilineInputValue { GUID = GUID, Name = Name, Type = Type, Value = Value };
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
