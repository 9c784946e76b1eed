/*
 * A dialog that binds to itself and exposes a replaceable AddParameterCommand, raising
 * PropertyChanged whenever the command is swapped so existing bindings pick up the new one; a
 * button click closes the window.
 */
#region

using System.ComponentModel;
using System.Windows;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Import.Commands;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     AddParameterWindow.xaml 的交互逻辑
/// </summary>
public partial class AddParameterWindow : Window, INotifyPropertyChanged
{
    private AddParameterCommand _addParameterCommand;

    public AddParameterWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this, true);
        // Pointing DataContext at the window itself lets bindings resolve against its own
        // properties, such as AddParameterCommand.
        DataContext = this;
    }

    public AddParameterCommand AddParameterCommand
    {
        get => _addParameterCommand;
        set
        {
            _addParameterCommand = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AddParameterCommand"));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
