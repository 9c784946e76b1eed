using System.Windows.Controls;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// A line of text in the add-in's look; <see cref="LetterSpacing"/> is the spacing between its letters as a factor.
    /// </summary>
    public class ZenvatroLine : Label
    {
        public double LetterSpacing { get; set; } = 1;
    }
}
