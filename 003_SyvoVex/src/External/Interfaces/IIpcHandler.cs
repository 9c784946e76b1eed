/*
 * Exposes a Start and Stop pair for an IIpcHandler.
 */
namespace SyvoVex.External.Interfaces
{
    public interface IIpcHandler
    {
        void Start();

        void Stop();
    }
}
