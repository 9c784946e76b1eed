/*
 * A control that binds to itself, so its markup can show Text and invoke whatever LearnMoreCommand
 * the caller assigns before display.
 */
#region

using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     LearnMoreMessageControl.xaml 的交互逻辑
/// </summary>
public partial class LearnMoreMessageControl : UserControl
{
    public LearnMoreMessageControl()
    {
        InitializeComponent();
        DataContext = this;
    }

    public string Text { get; set; }

    public ICommand LearnMoreCommand { get; set; }
}
