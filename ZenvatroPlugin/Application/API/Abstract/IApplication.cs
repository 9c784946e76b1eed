/*
 * Declares the host application behind one interface: the active user-interface document, the
 * signed-in user, version strings, geometric tolerances, switches for disciplines and for
 * graphical disconnect warnings, default templates, add-in and data folders, and the
 * shared-parameter file. The tolerances, version details and folder locations can only be read,
 * while most switches can also be set.
 */
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.UI;

namespace ZenvatroPlugin.Application.API.Abstract;

/// <summary>The host application (Revit's Application and UIApplication together).</summary>
public interface IApplication
{
    /// <summary>
    /// Gives the user-interface document, whose Document property leads on to the model document
    /// itself.
    /// </summary>
    IUIDocument ActiveDocument { get; }
    double MinimumThickness { get; }
    bool IsLoggedIn { get; }
    bool ShowGraphicalWarningHangerDisconnects { get; set; }
    bool ShowGraphicalWarningElectricalDisconnects { get; set; }
    double VertexTolerance { get; }
    double AngleTolerance { get; }
    bool IsArchitectureEnabled { get; set; }
    bool IsStructureEnabled { get; set; }
    /// <summary>
    /// This is the one discipline switch that can only be read; every other discipline switch can
    /// also be set.
    /// </summary>
    bool IsSystemsEnabled { get; }
    bool IsMassingEnabled { get; set; }
    bool IsEnergyAnalysisEnabled { get; set; }
    bool IsStructuralAnalysisEnabled { get; set; }
    bool IsMechanicalEnabled { get; set; }
    bool IsElectricalEnabled { get; set; }
    bool IsPipingEnabled { get; set; }
    bool IsMechanicalAnalysisEnabled { get; set; }
    bool IsElectricalAnalysisEnabled { get; set; }
    bool ShowGraphicalWarningCableTrayConduitDisconnects { get; set; }
    bool ShowGraphicalWarningPipeDisconnects { get; set; }
    bool ShowGraphicalWarningDuctDisconnects { get; set; }
    string ImportIFCCategoryTable { get; }
    string RecordingJournalFilename { get; }
    string VersionName { get; }
    string VersionNumber { get; }
    string VersionBuild { get; }
    /// <summary>
    /// Setting this changes which file OpenSharedParameterFile opens.
    /// </summary>
    string SharedParametersFilename { get; set; }
    string Username { get; }
    string SubVersionNumber { get; }
    string FamilyTemplatePath { get; }
    string PointCloudsRootPath { get; }
    string SystemsAnalysisWorkfilesRootPath { get; }
    string DefaultProjectTemplate { get; }
    string DefaultIFCProjectTemplate { get; }
    string ExportIFCCategoryTable { get; }
    bool IsPipingAnalysisEnabled { get; set; }
    bool IsRouteAnalysisEnabled { get; set; }
    string CurrentRevitServerAccelerator { get; set; }
    bool AllowNavigationDuringRedraw { get; set; }
    double ShortCurveTolerance { get; }
    string CurrentUserAddinsLocation { get; }
    string AllUsersAddinsLocation { get; }
    string CurrentUsersDataFolderPath { get; }
    string CurrentUsersAddinsDataFolderPath { get; }
    string LoginUserId { get; }
    bool IsValidObject { get; }
    bool IsInfrastructureEnabled { get; set; }

    /// <summary>Opens the file named by <see cref="SharedParametersFilename"/>.</summary>
    IDefinitionFile OpenSharedParameterFile();
}
