using System.Windows.Controls;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// The text box of the project search.
    /// </summary>
    public class TextBoxWithEllipsis : TextBox
    {
    }
}
