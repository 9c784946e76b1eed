/*
 * Three scopes; Selection is zero and so is the default.
 */
namespace SyvoVex.Models;

public enum SearchScope
{
    Selection,
    View,
    Project
}
