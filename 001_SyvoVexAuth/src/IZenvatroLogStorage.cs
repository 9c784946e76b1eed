/*
 * Contract for a log that collects appended lines and returns them as one text.
 */
namespace SyvoVex.Auth;
internal interface IZenvatroLogStorage
{
    string GetLog();
    void AppendLine(string message);
}
