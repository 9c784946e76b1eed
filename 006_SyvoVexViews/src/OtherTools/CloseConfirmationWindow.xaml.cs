/*
 * Code-behind for a confirmation window; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// CloseConfirmationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloseConfirmationWindow : Window
    {
        public CloseConfirmationWindow()
        {
            InitializeComponent();
        }
    }
}
