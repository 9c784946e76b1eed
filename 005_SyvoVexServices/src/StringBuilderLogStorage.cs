/*
 * Accumulates appended lines in memory, each followed by Environment.NewLine.
 */
using System.Text;

namespace SyvoVex.Services;

class StringBuilderLogStorage : IZenvatroLogStorage
{
    /// <summary>
    /// Nothing clears this, so GetLog returns everything appended since construction.
    /// </summary>
    private StringBuilder _logStringBuilder = new StringBuilder();

    /// <inheritdoc />
    public string GetLog()
    {
        return _logStringBuilder.ToString();
    }

    /// <inheritdoc />
    public void AppendLine(string message)
    {
        _logStringBuilder.AppendLine(message);
    }
}
