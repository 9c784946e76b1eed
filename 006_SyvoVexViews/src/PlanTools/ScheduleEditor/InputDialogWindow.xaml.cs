/*
 * Framed input dialog that, once loaded, places itself so its bottom-right corner sits at the
 * mouse cursor, then focuses the InputValue field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

public partial class InputDialogWindow
{
    public InputDialogWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this);
        // Placement waits for Loaded because ActualWidth and ActualHeight are zero before layout
        // runs.
        this.Loaded += ( sender, args ) =>
        {
            OnLoaded();
        };
    }

    private void OnLoaded()
    {
        this.MoveBottomRightEdgeOfWindowToMousePosition();
        this.InputValue.Focus();
    }
    private void MoveBottomRightEdgeOfWindowToMousePosition()
    {
        // Converts device pixels to device-independent units; at 150% scaling, a cursor at 300
        // pixels maps to 200.
        var dpi = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
        var mouse = dpi.Transform( this.GetMousePosition() );

        this.Left = mouse.X - this.ActualWidth;
        this.Top = mouse.Y - this.ActualHeight;

        //Clamping the window if window is clipped
        if( this.Left < 0 )
        {
            // When the window would go past the left screen edge, it moves to the right of the
            // cursor, offset by 128 units.
            this.Left = mouse.X + 128;
        }

        if( this.Top < 0 )
        {
            // When the window would go past the top edge, it hangs down from the cursor instead.
            this.Top = mouse.Y;
        }
    }

    private Point GetMousePosition()
    {
        System.Drawing.Point p = System.Windows.Forms.Control.MousePosition;
        return new System.Windows.Point( p.X, p.Y );
    }
}
