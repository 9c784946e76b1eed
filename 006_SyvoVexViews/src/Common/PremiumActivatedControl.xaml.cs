using System.Windows.Controls;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// The content of the "premium features activated" message; its model is a PremiumActivatedViewModel.
    /// </summary>
    public partial class PremiumActivatedControl : UserControl
    {
        public PremiumActivatedControl()
        {
            InitializeComponent();
        }
    }
}
