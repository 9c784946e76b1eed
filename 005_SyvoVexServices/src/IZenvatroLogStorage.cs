/*
 * Contract for appending log lines and reading back the accumulated log as one string.
 */
namespace SyvoVex.Services;

interface IZenvatroLogStorage
{
    string GetLog();

    void AppendLine(string message);
}
