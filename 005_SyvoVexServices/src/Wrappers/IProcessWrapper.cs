/*
 * Starts a process from a standard ProcessStartInfo behind an interface.
 */
using System.Diagnostics;

namespace SyvoVex.Services.Wrappers
{
    public interface IProcessWrapper
    {
        void StartProcess(ProcessStartInfo processStartInfo);
    }
}
