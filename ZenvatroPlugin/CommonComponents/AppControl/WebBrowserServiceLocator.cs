using System.Diagnostics;

namespace ZenvatroPlugin.CommonComponents.AppControl;

/// <summary>Hands out the browser that sign-in pages are opened in: the system browser unless another handler is set.</summary>
public static class WebBrowserServiceLocator
{
    public static IWebBrowserHandler WebBrowserHandler { get; set; } = new SystemWebBrowserHandler();

    public static IWebBrowserHandler GetWebBrowserHandler() => WebBrowserHandler;
}

/// <summary>Opens the URL in the user's default browser.</summary>
public class SystemWebBrowserHandler : IWebBrowserHandler
{
    public void NavigateToUrl(string url) => Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
}
