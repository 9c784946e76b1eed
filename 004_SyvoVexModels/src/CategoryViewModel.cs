/*
 * Describes one selectable category by name and id, with a flag marking the all-categories entry.
 */
using System.ComponentModel;

namespace SyvoVex.Models
{
    public class CategoryViewModel : INotifyPropertyChanged
    {
        public string Name { get; set;}
        public bool IsSelected { get; set;}
        public int Id { get; set; }
        public bool IsAllCategoriesType { get; set; }

        /// <summary>
        /// Returns Name, so controls that show the object as plain text display the category name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
