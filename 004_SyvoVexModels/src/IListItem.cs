/*
 * A named item whose checked flag can be set, with change notification inherited.
 */
using System.ComponentModel;

namespace SyvoVex.Models;

public interface IListItem : INotifyPropertyChanged
{
    string Name { get; }
    bool IsChecked { get; set; }
}
