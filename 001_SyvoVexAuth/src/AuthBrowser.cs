/*
 * Keeps a window and its embedded web browser in static properties so the sign-in code can reach
 * them.
 */
using System.Windows.Controls;

namespace SyvoVex.Auth;

public static class AuthBrowser
{
    public static AuthWindow Window { set; get; }
    public static WebBrowser Browser { set; get; }

    public static void Set(AuthWindow window, WebBrowser browser)
    {
        Window = window;
        Browser = browser;
    }
}
