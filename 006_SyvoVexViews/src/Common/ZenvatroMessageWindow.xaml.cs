/*
 * The dialog merges the shared frame when constructed. Its static helpers show a model through
 * ViewService, so the window is non-resizable and tracked for CloseWindowByModel while open.
 */
using System.Windows;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// The add-in's message dialog; its buttons are described by a <see cref="ZenvatroMessageWindowViewModel"/>.
    /// </summary>
    public partial class ZenvatroMessageWindow : Window
    {
        public ZenvatroMessageWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this);
        }

        public static bool? ShowDialog(ZenvatroMessageWindowViewModel model, Window owner = null)
        {
            return ViewService.ShowDialog<ZenvatroMessageWindow>(model, ResizeMode.NoResize, owner);
        }

        public static bool? ShowFileErrorMessage(string fileName, Window owner = null)
        {
            var model = new ZenvatroMessageWindowViewModel
            {
                Header = "File Error",
                Message = $"The file {fileName} cannot be saved. It may be open in another program.",
                RightButtonText = "CLOSE"
            };
            // Only the right button is given, and CLOSE just closes the window through the model's
            // close command.
            model.RightButtonCommand = model.CloseCommand;
            return ShowDialog(model, owner);
        }
    }
}
