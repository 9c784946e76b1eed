/*
 * Opens a URL or runs a command through the operating system shell: both methods pass the string
 * to Process.Start with UseShellExecute on, so the system's file or protocol association decides
 * what launches.
 */
using System.Diagnostics;

namespace SyvoVex.Services.Common
{
    public static class ProcessHelper
    {
        public static void NavigateByUrl(string url)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }

        public static void StartProcess(string command)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = command,
                UseShellExecute = true
            });
        }
    }
}
