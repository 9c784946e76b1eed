/*
 * View model for a host window that holds a hosted UserControl, visibility flags for a header text
 * and several buttons, and the commands those buttons bind to. Each setter stores the value and
 * raises PropertyChanged without comparing it to the old one, so every assignment notifies
 * bindings even when nothing changed. The Open and Load buttons start Collapsed, while the other
 * visibilities start Visible, which is the zero value of the Visibility enum. The Window field
 * must be assigned before WinHeight or MinWinHeight is set, because those setters write straight
 * to it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

public class CommonHostWindowControlViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Plain public field with no change notification; WinHeight and MinWinHeight dereference it,
    /// so setting either while this is null throws a NullReferenceException.
    /// </summary>
    public Window Window;
    private UserControl _content;
    private Visibility _betaHeaderTextVisibility;
    private Visibility _closeGhostButtonVisibility;
    /// <summary>
    /// Starts Collapsed, so the Open button stays hidden unless the owner makes it visible.
    /// </summary>
    private Visibility _openButtonVisibility = Visibility.Collapsed;
    private Visibility _applyButtonVisibility;
    private Visibility _prevButtonVisibility;
    private Visibility _saveButtonVisibility;
    /// <summary>
    /// Also starts Collapsed, like the Open button; the remaining button visibilities start Visible
    /// by default.
    /// </summary>
    private Visibility _loadButtonVisibility = Visibility.Collapsed;
    private Visibility _cancelButtonVisibility;
    private Visibility _closeButtonVisibility;
    private ICommand _closeCommand;
    private ICommand _applyCommand;
    private ICommand _saveCommand;
    private ICommand _loadCommand;

    /// <summary>
    /// Replacing the hosted control raises PropertyChanged, so a bound content presenter swaps to
    /// the new control.
    /// </summary>
    public UserControl Content
    {
        get { return _content; }
        set
        {
            _content = value;
            OnPropertyChanged( nameof( Content ) );
        }
    }
    public Visibility BetaHeaderTextVisibility
    {
        get { return _betaHeaderTextVisibility; }
        set
        {
            _betaHeaderTextVisibility = value;
            OnPropertyChanged( nameof( BetaHeaderTextVisibility ) );
        }
    }
    public Visibility CloseGhostButtonVisibility
    {
        get { return _closeGhostButtonVisibility; }
        set
        {
            _closeGhostButtonVisibility = value;
            OnPropertyChanged( nameof( CloseGhostButtonVisibility ) );
        }
    }
    public Visibility OpenButtonVisibility
    {
        get { return _openButtonVisibility; }
        set
        {
            _openButtonVisibility = value;
            OnPropertyChanged( nameof( OpenButtonVisibility ) );
        }
    }
    public Visibility ApplyButtonVisibility
    {
        get { return _applyButtonVisibility; }
        set
        {
            _applyButtonVisibility = value;
            OnPropertyChanged( nameof( ApplyButtonVisibility ) );
        }
    }
    public Visibility PrevButtonVisibility
    {
        get { return _prevButtonVisibility; }
        set
        {
            _prevButtonVisibility = value;
            OnPropertyChanged( nameof( PrevButtonVisibility ) );
        }
    }
    public Visibility SaveButtonVisibility
    {
        get { return _saveButtonVisibility; }
        set
        {
            _saveButtonVisibility = value;
            OnPropertyChanged( nameof( SaveButtonVisibility ) );
        }
    }
    public Visibility LoadButtonVisibility
    {
        get { return _loadButtonVisibility; }
        set
        {
            _loadButtonVisibility = value;
            OnPropertyChanged( nameof( LoadButtonVisibility ) );
        }
    }
    public Visibility CancelButtonVisibility
    {
        get { return _cancelButtonVisibility; }
        set
        {
            _cancelButtonVisibility = value;
            OnPropertyChanged( nameof( CancelButtonVisibility ) );
        }
    }
    public Visibility CloseButtonVisibility
    {
        get { return _closeButtonVisibility; }
        set
        {
            _closeButtonVisibility = value;
            OnPropertyChanged( nameof( CloseButtonVisibility ) );
        }
    }
    /// <summary>
    /// Commands are supplied by the owner; until one is set it stays null and the bound button runs
    /// no command.
    /// </summary>
    public ICommand CloseCommand
    {
        get { return _closeCommand; }
        set
        {
            _closeCommand = value;
            OnPropertyChanged( nameof( CloseCommand ) );
        }
    }
    public ICommand ApplyCommand
    {
        get { return _applyCommand; }
        set
        {
            _applyCommand = value;
            OnPropertyChanged( nameof( ApplyCommand ) );
        }
    }
    public ICommand SaveCommand
    {
        get { return _saveCommand; }
        set
        {
            _saveCommand = value;
            OnPropertyChanged( nameof( SaveCommand ) );
        }
    }
    public ICommand LoadCommand
    {
        get { return _loadCommand; }
        set
        {
            _loadCommand = value;
            OnPropertyChanged( nameof( LoadCommand ) );
        }
    }
    /// <summary>
    /// Write-only, so a binding can only push a value; the int widens to the window's double
    /// Height, and nothing is stored here.
    /// </summary>
    public int WinHeight
    {
        set => Window.Height = value;
    }
    public int MinWinHeight
    {
        set => Window.MinHeight = value;
    }

    /// <summary>
    /// Does nothing when no one has subscribed; callers pass nameof of the property so the name
    /// matches the binding path.
    /// </summary>
    protected virtual void OnPropertyChanged( string propertyName )
    {
        this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }
}
