/*
 * Extends the view-more model built from a text with two settable commands, one for parameter
 * types and one for shared parameters.
 */
using SyvoVex.Views.Models.Export;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import
{
    public class NotSharedParameterViewMoreViewModel : ViewMoreViewModel
    {
        public NotSharedParameterViewMoreViewModel(string text)
            : base(text)
        {
        }
        public ICommand ParameterTypesCommand { get; set; }
        public ICommand SharedParameterCommand { get; set; }
    }
}
