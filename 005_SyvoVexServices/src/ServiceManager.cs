/*
 * Static, process-wide holder of version data for the plugin and the host Revit build. Init must
 * run first: it stores the Revit and plugin version strings and the IBraledorService, which
 * VersionInfo and RefreshVersionInfo both call. VersionInfo is created lazily on first read and
 * rebuilt only by RefreshVersionInfo, and the Minimum, Newest and ReleaseDate properties read
 * through it. GetRevitMajorVersionForFileName turns the stored build string, or failing that the
 * running executable's file version, into a two-digit major version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Markup.Localizer;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes;

namespace SyvoVex.Services
{
  public static class ServiceManager
  {
    public static string ZenvatroPluginVersion { get; private set; }
    public static string MinimumPluginVersion => VersionInfo.MinimumPluginVersion ?? string.Empty;
    public static string RevitBuildVersion { get; private set; }
    public static DateTime ReleaseDate => VersionInfo.ReleaseDate;
    public static string ZenvatroPluginNewestVersion => VersionInfo.LatestAvailablePluginVersion ?? string.Empty;

    public static bool RequiredUpdatesAvailable => false;

    private static BelvavexPluginVersionInfo _versionInfo;
    /// <summary>
    /// Before Init, _braledorService is null, so the first read here fails; later reads return the
    /// cached object without asking the service again.
    /// </summary>
    public static BelvavexPluginVersionInfo VersionInfo
    {
      get
      {
        if (_versionInfo == null)
        {
          _versionInfo = new BelvavexPluginVersionInfo(_braledorService.GetCurrentVersion());
        }
        return _versionInfo;
      }
    }

    /// <summary>
    /// Replaces the cache unconditionally, so callers get the service's current version on the next
    /// VersionInfo read.
    /// </summary>
    public static void RefreshVersionInfo()
    {
      _versionInfo = new BelvavexPluginVersionInfo(_braledorService.GetCurrentVersion());
    }

    private static IBraledorService _braledorService;

    

    public static void Init(string revitVersion, string pluginVersion, IBraledorService braledorService)
    {
      LoggerService.LogInfo($"{nameof(ServiceManager)} initializing. Revit version: {revitVersion}; Plugin version: {pluginVersion}");
      // The folder is created before any field is assigned; if creation throws, the stored
      // versions and service stay unset.
      if (!Directory.Exists(RegistryService.UserDataFolderPath))
      {
        LoggerService.LogInfo($"Creating directory {RegistryService.UserDataFolderPath}.");
        Directory.CreateDirectory(RegistryService.UserDataFolderPath);
      }
      RevitBuildVersion = revitVersion;
      ZenvatroPluginVersion = pluginVersion;
      _braledorService = braledorService;
    }

    public static string GetRevitMajorVersionForFileName()
    {
      // Falls back to the process's main module file version only when the stored build string
      // gives nothing; any failure there is logged and yields an empty string.
      string result = TryGetRevitMajorVersion(RevitBuildVersion);
      if (!string.IsNullOrEmpty(result))
      {
        return result;
      }

      try
      {
        string processPath = Process.GetCurrentProcess().MainModule?.FileName;
        if (!string.IsNullOrEmpty(processPath) && File.Exists(processPath))
        {
          string fromProcess = TryGetRevitMajorVersion(FileVersionInfo.GetVersionInfo(processPath).FileVersion);
          if (!string.IsNullOrEmpty(fromProcess))
          {
            return fromProcess;
          }
        }
      }
      catch (Exception ex)
      {
        LoggerService.LogInfo("Failed to resolve Revit major version from process: " + ex.Message);
      }

      return string.Empty;
    }

    private static string TryGetRevitMajorVersion(string version)
    {
      if (string.IsNullOrWhiteSpace(version))
      {
        return string.Empty;
      }

      // A four-digit year wins: "2024.1" matches "2024" and returns "24".
      Match yearMatch = Regex.Match(version, @"20\d{2}");
      if (yearMatch.Success)
      {
        return yearMatch.Value.Substring(2, 2);
      }

      // Without a year, a leading segment of at least 10 is used: "23.1.0" returns "23", while
      // "9.0" returns empty.
      string firstSegment = version.Split('.').FirstOrDefault();
      if (int.TryParse(firstSegment, out int major) && major >= 10)
      {
        return major.ToString();
      }

      return string.Empty;
    }
  }
}
