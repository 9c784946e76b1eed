using SyvoVex.Views.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for SelectProjectView.xaml
    /// </summary>
    public partial class SelectProjectView : UserControl
    {
        #region Public Constructors
        public SelectProjectView()
        {
            InitializeComponent();

        }
        #endregion

        #region Private Methods
        private void ListBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // this avoids scrolling inside the listbox (the item list)
            e.Handled = true;
        }

        #endregion
    }
}
