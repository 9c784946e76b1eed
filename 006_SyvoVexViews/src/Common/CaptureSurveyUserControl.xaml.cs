using System.Windows.Controls;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// The content of the survey invitation (see CaptureSurvey).
    /// </summary>
    public partial class CaptureSurveyUserControl : UserControl
    {
        public CaptureSurveyUserControl()
        {
            InitializeComponent();
        }

        public bool DoNotShowAgain { get; set; }
    }
}
