/*
 * Code-behind for a warning control that holds a parameter name and whether the apply-to-all
 * choice is shown, both fixed at construction, plus a settable flag recording whether apply-to-all
 * was selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.Common.MessageControls
{
    /// <summary>
    /// Interaction logic for UpdateParameterToVaryByGroupWarning.xaml
    /// </summary>
    public partial class UpdateParameterToVaryByGroupWarning : UserControl
    {
        public UpdateParameterToVaryByGroupWarning(string parameterName, bool isApplyToAllVisible)
        {
            InitializeComponent();
            ParameterName = parameterName;
            IsApplyToAllVisible = isApplyToAllVisible;
        }

        public string ParameterName { get; }

        public bool IsApplyToAllVisible { get; }
        
        public bool IsApplyToAllSelected { get; set; }
    }
}
