/*
 * User control whose code-behind does nothing beyond loading its XAML layout in the constructor.
 */
using System.Windows.Controls;


namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for SendProcessing.xaml
    /// </summary>
    public partial class SendProcessingControl : UserControl
    {
        #region Public Constructors

        public SendProcessingControl()
        {
            this.InitializeComponent();
        }
        #endregion

    }

}
