/*
 * Defines three search scopes, Selection, View and Project, with fixed integer values 0, 1 and 2.
 */
namespace SyvoVex.Models.FindAndReplace
{
    public enum SearchScope { Selection=0, View=1, Project=2 }
}
