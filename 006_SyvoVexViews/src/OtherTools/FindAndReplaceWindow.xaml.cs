/*
 * Code-behind for a find-and-replace window that exposes its RichTextBox. When the view model has
 * ForceUppercase set, it rewrites typed text in uppercase and keeps the caret in place.
 */
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.OtherTools.FindAndReplace;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// FindAndReplaceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FindAndReplaceWindow : Window
    {
        public FindAndReplaceWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
        /// <summary>
        /// Exposes the XAML element TextContext so that callers can reach the rich text content.
        /// </summary>
        public RichTextBox RichText => TextContext;

        private void ChangeToTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            var text = textBox.Text;
            // The caret position is saved first because assigning Text moves the caret back to the
            // start.
            var caretIndex = textBox.CaretIndex;
            if (DataContext is FindAndReplaceViewModel context)
            {
                if (context.ForceUppercase)
                {
                    textBox.Text = text.ToUpper();
                    textBox.CaretIndex = caretIndex;

                    // ReplaceText is uppercased as well, so "abc" becomes "ABC". A null value is
                    // skipped so that ToUpper is never called on null.
                    if (context.ReplaceText != null)
                    {
                        context.ReplaceText = context.ReplaceText.ToUpper();
                    }
                }
            }
        }
    }
}
