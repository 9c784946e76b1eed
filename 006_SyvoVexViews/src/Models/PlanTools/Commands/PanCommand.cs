/*
 * Pans the active graphical view. It finds the open UI view of that view, reads its two zoom
 * corners, shifts both by the same vector and zooms to the moved rectangle, so the scale stays the
 * same. The step is a quarter of the visible width or height. Any other parameter gives a zero
 * shift.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SyvoVex.Views.Models.PlanTools.Commands;

/// <summary>
/// Pans the active view by a quarter of its visible extent; the parameter names the direction
/// ("Left", "Right", "Up" or "Down").
/// </summary>
public class PanCommand : ICommand
{
    private readonly UIApplication _app;

    public PanCommand(UIApplication app)
    {
        _app = app;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => _app.ActiveUIDocument?.ActiveGraphicalView != null;

    public void Execute(object parameter)
    {
        var uiDocument = _app.ActiveUIDocument;
        // Only an open UI view can be zoomed. When the active view has none, nothing happens.
        var uiView = uiDocument.GetOpenUIViews().FirstOrDefault(v => v.ViewId == uiDocument.ActiveGraphicalView.Id);
        if (uiView == null)
            return;

        var corners = uiView.GetZoomCorners();
        // With corners (0,0) and (40,20), the diagonal is (40,20), so Left shifts by -10 in X and
        // Up by +5 in Y.
        var diagonal = corners[1] - corners[0];
        XYZ shift = (parameter as string) switch
        {
            "Left" => new XYZ(-diagonal.X / 4, 0, 0),
            "Right" => new XYZ(diagonal.X / 4, 0, 0),
            "Up" => new XYZ(0, diagonal.Y / 4, 0),
            "Down" => new XYZ(0, -diagonal.Y / 4, 0),
            _ => new XYZ(0, 0, 0)
        };
        // Moving both corners keeps the rectangle's size, so only the position of the view
        // changes.
        uiView.ZoomAndCenterRectangle(corners[0] + shift, corners[1] + shift);
    }
}
