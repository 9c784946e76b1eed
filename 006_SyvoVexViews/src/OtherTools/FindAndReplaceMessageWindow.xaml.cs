/*
 * Code-behind for a message window whose constructor loads its XAML and then applies the
 * helper-built window frame.
 */
using SyvoVex.Views.Common;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    public partial class FindAndReplaceMessageWindow : Window
    {
        public FindAndReplaceMessageWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
