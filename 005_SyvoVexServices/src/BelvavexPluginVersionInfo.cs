using SyvoVex.Models;

namespace SyvoVex.Services;

/// <summary>
/// The add-in versions the web service announces: the newest one, and the lowest version a user must have
/// (the newest version whose update is forced).
/// </summary>
public class BelvavexPluginVersionInfo
{
    public BelvavexPluginVersionInfo(List<VersionViewModel> versions)
    {
        Versions = versions;
        var ordered = (versions ?? new List<VersionViewModel>())
            .Where(v => Version.TryParse(v.AssemblyVersion, out _))
            .OrderByDescending(v => Version.Parse(v.AssemblyVersion))
            .ToList();
        var latest = ordered.FirstOrDefault();
        LatestAvailablePluginVersion = latest?.AssemblyVersion;
        ReleaseDate = latest?.CreatedOn ?? DateTime.MinValue;
        MinimumPluginVersion = ordered.FirstOrDefault(v => v.ShouldForceUpdate)?.AssemblyVersion;
    }

    public List<VersionViewModel> Versions { get; }

    public string LatestAvailablePluginVersion { get; }

    public DateTime ReleaseDate { get; }

    public string MinimumPluginVersion { get; }
}
