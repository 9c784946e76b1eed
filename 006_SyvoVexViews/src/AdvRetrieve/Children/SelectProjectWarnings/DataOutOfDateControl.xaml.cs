/*
 * Out-of-date data warning that binds to itself so its XAML can show the two date strings.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.AdvRetrieve.Children.SelectProjectWarnings
{
    /// <summary>
    /// Interaction logic for DataOutOfDateControl.xaml
    /// </summary>
    public partial class DataOutOfDateControl : UserControl
    {
        /// <summary>
        /// These raise no change notice, so both must be set before the bindings read them.
        /// </summary>
        public string DataProvidedDate { get; set; }
        public string LastSharedDate { get; set; }

        public DataOutOfDateControl()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
