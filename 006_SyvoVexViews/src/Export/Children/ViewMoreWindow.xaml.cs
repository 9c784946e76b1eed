/*
 * Window whose constructor loads its XAML and then has WindowFrameHelper frame it, passing true as
 * the error report window does.
 */
using System.Windows;

using SyvoVex.Views.Common;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for ViewMoreWindow.xaml
    /// </summary>
    public partial class ViewMoreWindow : Window
    {
        #region Public Constructors

        public ViewMoreWindow()
        {
            this.InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }

        #endregion
    }


}
