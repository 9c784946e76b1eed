/*
 * Declares SelectionMode with members None, Single and Multiple; its default value is None.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Braledor.UIKit.Organisms;

public enum SelectionMode
{
    None,
    Single,
    Multiple
}
