/*
 * Pairs a parameter name with the command offered to add it.
 */
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import.Warnings;

public class ParameterNotActiveMessageViewModel
{
    public ICommand AddParameterCommand { get; set; }
    public string ParameterName { get; set; }
}
