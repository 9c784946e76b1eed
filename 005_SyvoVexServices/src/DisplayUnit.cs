namespace SyvoVex.Services;

/// <summary>
/// The unit system a length is shown in.
/// </summary>
public enum DisplayUnit
{
    IMPERIAL,
    METRIC,
}
