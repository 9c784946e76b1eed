/*
 * Starts a process from the given start info through IProcessWrapper and discards the returned
 * Process object.
 */
using System.Diagnostics;

namespace SyvoVex.Services.Wrappers
{
    public class ProcessWrapper : IProcessWrapper
    {
        public void StartProcess(ProcessStartInfo processStartInfo)
        {
            Process.Start(processStartInfo);
        }
    }
}
