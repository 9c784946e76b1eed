namespace ZenvatroPlugin.CommonComponents.AppControl;

/// <summary>Opens a URL in a web browser.</summary>
public interface IWebBrowserHandler
{
    void NavigateToUrl(string url);
}
