/*
 * Framed window plus a small view model that supplies a bindable button caption and a command that
 * closes the window it is given.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

public partial class ParameterDisplayViewMoreWindow
{
    public ParameterDisplayViewMoreWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this);
    }
}

public class ParameterDisplayViewMoreViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The caption defaults to "CLOSE" until it is reassigned; each reassignment notifies bindings.
    /// </summary>
    private string _buttonName = "CLOSE";

    //constructor
    public ParameterDisplayViewMoreViewModel()
    {
        // The command parameter is cast to Window, so the binding must pass the window itself; any
        // other object makes the cast throw.
        CloseCommand = new Command( o => ( (Window) o ).Close() );
    }

    public string ButtonName
    {
        get { return _buttonName; }
        set
        {
            _buttonName = value;
            OnPropertyChanged( nameof( ButtonName ) );
        }
    }

    /// <summary>
    /// Get-only, so this command is fixed once the constructor has run.
    /// </summary>
    public System.Windows.Input.ICommand CloseCommand { get; }

    protected virtual void OnPropertyChanged( string propertyName )
    {
        this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }
}
