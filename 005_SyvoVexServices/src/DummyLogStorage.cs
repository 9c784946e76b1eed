/*
 * Discards every appended line, so GetLog always returns an empty string.
 */
namespace SyvoVex.Services;

class DummyLogStorage : IZenvatroLogStorage
{
    public string GetLog()
    {
        return string.Empty;
    }
    public void AppendLine(string message)
    {
        return ;
    }
}
