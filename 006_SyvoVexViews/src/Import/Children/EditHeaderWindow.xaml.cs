/*
 * A window whose code-behind only loads its markup-defined content.
 */
#region

using System.Windows;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     EditHeaderWindow.xaml 的交互逻辑
/// </summary>
public partial class EditHeaderWindow : Window
{
    public EditHeaderWindow()
    {
        InitializeComponent();
    }
}
