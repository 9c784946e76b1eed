namespace SyvoVex.Views.Common
{
    /// <summary>
    /// The views' own message box name: files that use System.Windows alias MessageBox to it, so that
    /// messages go through <see cref="ZenvatroMessageWindow"/> rather than the system message box.
    /// </summary>
    public static class MessageBox
    {
    }
}
