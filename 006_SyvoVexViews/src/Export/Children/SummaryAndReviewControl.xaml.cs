/*
 * Summary and report user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for SummaryAndReportControl.xaml
    /// </summary>
    public partial class SummaryAndReportControl : UserControl
    {
        #region Public Constructors

        public SummaryAndReportControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
