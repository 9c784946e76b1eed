/*
 * Error report window whose constructor loads its XAML layout and then has WindowFrameHelper apply
 * a frame to it.
 */
using System.Windows;

using SyvoVex.Views.Common;

namespace SyvoVex.Views.ErrorReport
{
    /// <summary>
    /// Interaction logic for ErrorReportView.xaml
    /// </summary>
    public partial class ErrorReportView : Window
    {
        #region Public Constructors

        public ErrorReportView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }

        #endregion
    }

}
