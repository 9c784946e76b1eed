/*
 * Detail-level window that binds to itself so its XAML can reach CloseCommand, which closes the
 * window passed as the command parameter.
 */
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.AdvRetrieve.Children
{
    /// <summary>
    /// Interaction logic for DetailLevelWindow.xaml
    /// </summary>
    public partial class DetailLevelWindow : Window
    {
        public DetailLevelWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            WindowFrameHelper.CreateFrameToWindow(this);
        }


        public ICommand CloseCommand
        {
            get
            {
                // A new command is built on each read, and a parameter that is not a Window makes
                // the cast throw.
                return new Command(o => ((Window)o).Close());
            }
        }
    }
}
