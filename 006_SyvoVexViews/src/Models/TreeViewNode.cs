using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Attributes;

using SyvoVex.Models;

namespace SyvoVex.Views.Models;

public abstract class TreeViewNode
{
    protected TreeViewNode()
    {
    }
}
