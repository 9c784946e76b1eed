/*
 * Two implementations of the log contract: one keeps every appended line in memory, the other
 * throws input away and reports an empty log.
 */
using System.Text;

namespace SyvoVex.Auth;
internal class StringBuilderLogStorage : IZenvatroLogStorage
{
    public string GetLog()
    {
        return _logStringBuilder.ToString();
    }

    public void AppendLine(string message)
    {
        // Each message gets a trailing newline, so GetLog returns one line per call.
        _logStringBuilder.AppendLine(message);
    }

    private StringBuilder _logStringBuilder = new StringBuilder();
}
internal class DummyLogStorage : IZenvatroLogStorage
{
    public string GetLog()
    {
        return string.Empty;
    }

    public void AppendLine(string message)
    {
    }
}
