/*
 * Backs a warning dialog whose title, text and button label can be changed after construction,
 * with each setter notifying bindings. The caller supplies the action button's command.
 * CloseCommand closes the object passed as its command parameter.
 */
using System.ComponentModel;
using System.Windows.Input;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models;

internal class WarningViewModel : INotifyPropertyChanged
{
    private string _title;
    private string _text;
    private string _buttonLabel;

    public WarningViewModel(string title, string text, string buttonLabel, ICommand command)
    {
        _title = title;
        _text = text;
        _buttonLabel = buttonLabel;

        // The parameter must be the Window to close; any other object makes the cast throw, and
        // null makes the Close call fail.
        CloseCommand = new Command(o => ((System.Windows.Window)o).Close(), null);
        Command = command;
    }

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string Text
    {
        get => _text;
        set
        {
            _text = value;
            OnPropertyChanged(nameof(Text));
        }
    }

    public string ButtonLabel
    {
        get => _buttonLabel;
        set
        {
            _buttonLabel = value;
            OnPropertyChanged(nameof(ButtonLabel));
        }
    }

    public ICommand Command { get; }
    public ICommand CloseCommand { get; }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Virtual so derived view models can add behavior whenever a property is announced.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}
