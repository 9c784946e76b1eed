/*
 * Empty abstract base for tree view node types, with no state or behavior.
 */
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;

using SyvoVex.Models;

namespace SyvoVex.Views.Models;

public abstract class TreeViewNode
{
    protected TreeViewNode()
    {
    }
}
