// Stand-in for Revit's API: the application's settings and the element, view and schedule properties the
// add-in's adaptors hand on. They hold what they are set to; nothing more happens in the stand-in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public static double MinimumThickness => 1.0 / 256 / 12;
        public static bool IsLoggedIn { get; set; }
        /// <summary>
        /// Fixed at true in this stub, whereas Revit's IsValidObject turns false once the object no
        /// longer refers to a valid Revit entity, for example after its document is closed.
        /// </summary>
        public bool IsValidObject => true;
        public bool ShowGraphicalWarningCableTrayConduitDisconnects { get; set; }
        public bool ShowGraphicalWarningHangerDisconnects { get; set; }
        public bool ShowGraphicalWarningElectricalDisconnects { get; set; }
        public bool ShowGraphicalWarningPipeDisconnects { get; set; }
        public bool ShowGraphicalWarningDuctDisconnects { get; set; }
        public double VertexTolerance => 0.0005233832795;
        public double AngleTolerance => 0.00174532925199433;
        public double ShortCurveTolerance => 0.00256026455729167;
        public bool IsArchitectureEnabled { get; set; } = true;
        public bool IsStructureEnabled { get; set; } = true;
        public bool IsSystemsEnabled => IsMechanicalEnabled || IsElectricalEnabled || IsPipingEnabled;
        public bool IsMassingEnabled { get; set; } = true;
        public bool IsEnergyAnalysisEnabled { get; set; } = true;
        public bool IsStructuralAnalysisEnabled { get; set; } = true;
        public bool IsMechanicalEnabled { get; set; } = true;
        public bool IsElectricalEnabled { get; set; } = true;
        public bool IsPipingEnabled { get; set; } = true;
        public bool IsMechanicalAnalysisEnabled { get; set; } = true;
        public bool IsElectricalAnalysisEnabled { get; set; } = true;
        public bool IsPipingAnalysisEnabled { get; set; } = true;
        public bool IsRouteAnalysisEnabled { get; set; } = true;
        public bool IsInfrastructureEnabled { get; set; } = true;
        public bool AllowNavigationDuringRedraw { get; set; }
        public string CurrentRevitServerAccelerator { get; set; } = "";
        public string ImportIFCCategoryTable { get; set; } = "";
        public string ExportIFCCategoryTable { get; set; } = "";
        public string RecordingJournalFilename { get; set; } = "";
        public string VersionName => "Autodesk Revit " + VersionNumber;
        public string VersionBuild { get; set; } = "25.0.0.0";
        public string SubVersionNumber => VersionNumber + ".0";
        public string Username { get; set; } = Environment.UserName;
        public string LoginUserId { get; set; } = "";
        public string FamilyTemplatePath { get; set; } = "";
        public string PointCloudsRootPath { get; set; } = "";
        public string SystemsAnalysisWorkfilesRootPath { get; set; } = "";
        public string DefaultProjectTemplate { get; set; } = "";
        public string DefaultIFCProjectTemplate { get; set; } = "";
        public string CurrentUserAddinsLocation { get; set; } = "";
        public string AllUsersAddinsLocation { get; set; } = "";
        public string CurrentUsersDataFolderPath { get; set; } = "";
        public string CurrentUsersAddinsDataFolderPath { get; set; } = "";
    }
}

namespace Autodesk.Revit.UI
{
    public partial class UIApplication
    {
        /// <summary>
        /// Fixed at true in this stub, unlike Revit, where it can become false once the object is
        /// no longer valid.
        /// </summary>
        public bool IsValidObject => true;
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Always false in this stub, whereas Revit reports true for elements that are transient.
        /// </summary>
        public bool IsTransient => false;
        public Guid VersionGuid { get; } = Guid.NewGuid();
        public bool Pinned { get; set; }
    }

    public partial class View
    {
        public string Title => Name;
    }

    public partial class ViewPlan : View { }

    public partial class ViewSheet
    {
        public ISet<ElementId> GetAllViewports() => Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.Id).ToHashSet();
    }

    public partial class ViewSchedule
    {
        public bool IsHeaderFrozen { get; set; }
        public ElementId TitleTextTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId HeaderTextTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId BodyTextTypeId { get; set; } = ElementId.InvalidElementId;
        public bool UseStripedRowsOnSheets { get; set; }
        public bool HasStripedRows { get; set; }
        public double RowHeight { get; set; }
        public string KeyScheduleParameterName { get; set; } = "";
    }

    public partial class Document
    {
        /// <summary>The view in front (the host sets it in the stand-in).</summary>
        public View ActiveView { get; set; }
    }
}
