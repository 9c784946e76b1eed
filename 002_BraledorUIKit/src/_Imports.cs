/*
 * Gathers shared namespace imports, and its class holds only an Execute method with an empty body.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;

namespace Braledor.UIKit;

public class _Imports
{
    protected void Execute()
    {
    }
}
