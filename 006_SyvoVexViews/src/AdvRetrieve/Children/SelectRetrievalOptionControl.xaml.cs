/*
 * Wizard step for choosing a retrieval option; the code-behind only loads the XAML and its info
 * popup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.AdvRetrieve.Children
{
    /// <summary>
    /// Interaction logic for SelectRetrievalOptionControl.xaml
    /// </summary>
    public partial class SelectRetrievalOptionControl : UserControl
    {
        public SelectRetrievalOptionControl()
        {
            InitializeComponent();
        }
    }
}
