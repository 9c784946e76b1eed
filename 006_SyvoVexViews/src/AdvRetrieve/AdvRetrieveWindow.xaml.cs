using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.AdvRetrieve
{
    /// <summary>
    /// The Advanced Retrieve wizard window (its view model is AdvRetrieveWindowViewModel).
    /// </summary>
    public partial class AdvRetrieveWindow : Window
    {
        public AdvRetrieveWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
            SourceInitialized += WindowFrameHelper.ModalWindowSourceInitialized;
        }
    }
}
