/*
 * Holds bindable state for the save table window: the user control currently shown and the next,
 * cancel and close commands. Each property setter stores the value and raises PropertyChanged with
 * the property's name, so bindings refresh when a caller swaps content or commands. Window is a
 * plain public field and raises no notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
///     ViewModel for the save table window
/// </summary>
public class ScheduleEditorSaveTableWindowControlViewModel : INotifyPropertyChanged
{
   #region Fields

   public Window Window;
   private ICommand _cancelCommand;

   private UserControl _content;

   private ICommand _closeCommand;

   private ICommand _nextCommand;
   #endregion

   #region Events

   public event PropertyChangedEventHandler PropertyChanged;

   #endregion

   #region Properties

   public UserControl Content
   {
      get => _content;
      set
      {
         // There is no equality check, so assigning the same control again still raises
         // PropertyChanged.
         _content = value;
         OnPropertyChanged(nameof(Content));
      }
   }

   public ICommand NextCommand
   {
      get => _nextCommand;
      set
      {
         _nextCommand = value;
         OnPropertyChanged(nameof(NextCommand));
      }
   }

   public ICommand CancelCommand
   {
      get => _cancelCommand;
      set
      {
         _cancelCommand = value;
         OnPropertyChanged(nameof(CancelCommand));
      }
   }

   public ICommand CloseCommand
   {
      get => _closeCommand;
      set
      {
         _closeCommand = value;
         OnPropertyChanged(nameof(CloseCommand));
      }
   }

   #endregion

   #region Methods

   protected virtual void OnPropertyChanged(string propertyName)
   {
      // With no subscribers the event is null and nothing is raised.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
   }

   #endregion
}
