using System.ComponentModel;
using System.Windows;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// The progress window of <see cref="GenericProcessingWindowRunner"/>; closing it asks its model to stop the work.
    /// </summary>
    public partial class GenericProcessingWindow : Window
    {
        public GenericProcessingWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            (DataContext as GenericProcessingViewModel)?.Close(this);
            base.OnClosing(e);
        }
    }
}
