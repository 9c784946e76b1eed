using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.StaticSchedule
{
    /// <summary>
    /// The Static Schedule wizard window (its view model is <see cref="Manager.StaticScheduleManager"/>).
    /// </summary>
    public partial class StaticScheduleWindow : Window
    {
        public StaticScheduleWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
