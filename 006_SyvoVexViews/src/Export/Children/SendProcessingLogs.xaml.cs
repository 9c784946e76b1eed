/*
 * User control for send processing logs; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for SendProcessingLogsControl.xaml
    /// </summary>
    public partial class SendProcessingLogsControl : UserControl
    {
        #region Public Constructors
        public SendProcessingLogsControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
