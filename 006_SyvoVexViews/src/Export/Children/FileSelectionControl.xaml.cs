/*
 * A user control that accepts files dragged onto it and passes their paths to the file selection
 * view model it holds as its data context.
 */
using System.Windows;
using System.Windows.Controls;
using SyvoVex.Views.Models.Export;

namespace SyvoVex.Views.Export.Children
{
    public partial class FileSelectionControl : UserControl
    {
        public FileSelectionControl()
        {
            InitializeComponent();
        }

        private void FilesDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The FileDrop format carries an array of file paths. The cast requires the
                // DataContext to be a FileSelectionViewModel.
                string[] files = (string[]) e.Data.GetData(DataFormats.FileDrop);
                ((FileSelectionViewModel) this.DataContext).AddFiles(files);
            }
        }
    }
    
}
