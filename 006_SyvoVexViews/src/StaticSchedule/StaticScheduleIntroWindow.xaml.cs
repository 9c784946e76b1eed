using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.StaticSchedule
{
    /// <summary>
    /// What Static Schedule does, shown before its wizard (its view model is StaticScheduleIntroViewModel).
    /// </summary>
    public partial class StaticScheduleIntroWindow : Window
    {
        public StaticScheduleIntroWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
