/*
 * Declares the two dialog kinds, Win32 and ribbon, as an internal enum.
 */
using Autodesk.Revit.UI;

namespace SyvoVex;

internal enum DialogType
{
    Win32Dialog,
    RibbonDialog
}
