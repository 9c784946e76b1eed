/*
 * Wraps a Revit UIApplication behind the plugin's IApplication interface so plugin code can read
 * and change session settings without referencing Revit types. The constructor keeps the UI
 * application and the Revit Application object taken from it, and nearly every property forwards
 * straight to one of the two with no caching. Writes through a setter go directly to Revit, so
 * later reads, including those made elsewhere, see the new value. ExternalCommand builds one of
 * these for each command run.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.UI;
using SyvoVex.Adaptors.UI;
using System;
using IApplication = ZenvatroPlugin.Application.API.Abstract.IApplication;

namespace SyvoVex.Adaptors
{
    internal class Application : IApplication
    {
        /// <summary>
        /// Written with its full namespace because this class is itself named Application and would
        /// otherwise shadow the Revit type.
        /// </summary>
        private readonly Autodesk.Revit.ApplicationServices.Application _revitApplication;
        private readonly UIApplication _revitUIApplication;

        public Application(UIApplication revitUIApplication)
        {
            // The check must come before the next line, which reads .Application and would
            // otherwise fail with a NullReferenceException instead of naming the bad argument.
            _revitUIApplication = revitUIApplication ?? throw new ArgumentNullException("revitUIApplication");
            _revitApplication = _revitUIApplication.Application;
        }

        /// <summary>
        /// A new UIDocumentAdaptor is built on every read, so two reads give two different wrapper
        /// objects and a reference comparison between them is false.
        /// </summary>
        public IUIDocument ActiveDocument => new UIDocumentAdaptor(_revitUIApplication.ActiveUIDocument);
        /// <summary>
        /// MinimumThickness and IsLoggedIn are static members of the Revit Application type, so
        /// their values do not depend on the wrapped instance.
        /// </summary>
        public double MinimumThickness => Autodesk.Revit.ApplicationServices.Application.MinimumThickness;
        public bool IsLoggedIn => Autodesk.Revit.ApplicationServices.Application.IsLoggedIn;
        /// <summary>
        /// The get/set pairs from here on read and write the live Revit object, and the adaptor
        /// keeps no copy of its own.
        /// </summary>
        public bool ShowGraphicalWarningHangerDisconnects { get => _revitApplication.ShowGraphicalWarningHangerDisconnects; set => _revitApplication.ShowGraphicalWarningHangerDisconnects = value; }
        public bool ShowGraphicalWarningElectricalDisconnects { get => _revitApplication.ShowGraphicalWarningElectricalDisconnects; set => _revitApplication.ShowGraphicalWarningElectricalDisconnects = value; }
        public double VertexTolerance => _revitApplication.VertexTolerance;
        public double AngleTolerance => _revitApplication.AngleTolerance;
        public bool IsArchitectureEnabled { get => _revitApplication.IsArchitectureEnabled; set => _revitApplication.IsArchitectureEnabled = value; }
        public bool IsStructureEnabled { get => _revitApplication.IsStructureEnabled; set => _revitApplication.IsStructureEnabled = value; }
        /// <summary>
        /// Unlike the other Is...Enabled flags, this one is read-only through the adaptor because
        /// no setter is forwarded.
        /// </summary>
        public bool IsSystemsEnabled => _revitApplication.IsSystemsEnabled;
        public bool IsMassingEnabled { get => _revitApplication.IsMassingEnabled; set => _revitApplication.IsMassingEnabled = value; }
        public bool IsEnergyAnalysisEnabled { get => _revitApplication.IsEnergyAnalysisEnabled; set => _revitApplication.IsEnergyAnalysisEnabled = value; }
        public bool IsStructuralAnalysisEnabled { get => _revitApplication.IsStructuralAnalysisEnabled; set => _revitApplication.IsStructuralAnalysisEnabled = value; }
        public bool IsMechanicalEnabled { get => _revitApplication.IsMechanicalEnabled; set => _revitApplication.IsMechanicalEnabled = value; }
        public bool IsElectricalEnabled { get => _revitApplication.IsElectricalEnabled; set => _revitApplication.IsElectricalEnabled = value; }
        public bool IsPipingEnabled { get => _revitApplication.IsPipingEnabled; set => _revitApplication.IsPipingEnabled = value; }
        public bool IsMechanicalAnalysisEnabled { get => _revitApplication.IsMechanicalAnalysisEnabled; set => _revitApplication.IsMechanicalAnalysisEnabled = value; }
        public bool IsElectricalAnalysisEnabled { get => _revitApplication.IsElectricalAnalysisEnabled; set => _revitApplication.IsElectricalAnalysisEnabled = value; }
        public bool ShowGraphicalWarningCableTrayConduitDisconnects { get => _revitApplication.ShowGraphicalWarningCableTrayConduitDisconnects; set => _revitApplication.ShowGraphicalWarningCableTrayConduitDisconnects = value; }
        public bool ShowGraphicalWarningPipeDisconnects { get => _revitApplication.ShowGraphicalWarningPipeDisconnects; set => _revitApplication.ShowGraphicalWarningPipeDisconnects = value; }
        public bool ShowGraphicalWarningDuctDisconnects { get => _revitApplication.ShowGraphicalWarningDuctDisconnects; set => _revitApplication.ShowGraphicalWarningDuctDisconnects = value; }
        public string ImportIFCCategoryTable => _revitApplication.ImportIFCCategoryTable;
        public string RecordingJournalFilename => _revitApplication.RecordingJournalFilename;
        public string VersionName => _revitApplication.VersionName;
        public string VersionNumber => _revitApplication.VersionNumber;
        public string VersionBuild => _revitApplication.VersionBuild;
        public string SharedParametersFilename { get => _revitApplication.SharedParametersFilename; set => _revitApplication.SharedParametersFilename = value; }
        public string Username => _revitApplication.Username;
        public string SubVersionNumber => _revitApplication.SubVersionNumber;
        public string FamilyTemplatePath => _revitApplication.FamilyTemplatePath;
        public string PointCloudsRootPath => _revitApplication.PointCloudsRootPath;
        public string SystemsAnalysisWorkfilesRootPath => _revitApplication.SystemsAnalysisWorkfilesRootPath;
        public string DefaultProjectTemplate => _revitApplication.DefaultProjectTemplate;
        public string DefaultIFCProjectTemplate => _revitApplication.DefaultIFCProjectTemplate;
        public string ExportIFCCategoryTable => _revitApplication.ExportIFCCategoryTable;
        public bool IsPipingAnalysisEnabled { get => _revitApplication.IsPipingAnalysisEnabled; set => _revitApplication.IsPipingAnalysisEnabled = value; }
        public bool IsRouteAnalysisEnabled { get => _revitApplication.IsRouteAnalysisEnabled; set => _revitApplication.IsRouteAnalysisEnabled = value; }
        public string CurrentRevitServerAccelerator { get => _revitApplication.CurrentRevitServerAccelerator; set => _revitApplication.CurrentRevitServerAccelerator = value; }
        public bool AllowNavigationDuringRedraw { get => _revitApplication.AllowNavigationDuringRedraw; set => _revitApplication.AllowNavigationDuringRedraw = value; }
        public double ShortCurveTolerance => _revitApplication.ShortCurveTolerance;
        public string CurrentUserAddinsLocation => _revitApplication.CurrentUserAddinsLocation;
        public string AllUsersAddinsLocation => _revitApplication.AllUsersAddinsLocation;
        public string CurrentUsersDataFolderPath => _revitApplication.CurrentUsersDataFolderPath;
        public string CurrentUsersAddinsDataFolderPath => _revitApplication.CurrentUsersAddinsDataFolderPath;
        public string LoginUserId => _revitApplication.LoginUserId;
        /// <summary>
        /// This is true only while both wrapped Revit objects are still valid, so it turns false as
        /// soon as either one is no longer usable.
        /// </summary>
        public bool IsValidObject => _revitApplication.IsValidObject && _revitUIApplication.IsValidObject;
        public bool IsInfrastructureEnabled { get => _revitApplication.IsInfrastructureEnabled; set => _revitApplication.IsInfrastructureEnabled = value; }

        public IDefinitionFile OpenSharedParameterFile()
        {
            throw new NotSupportedException();
        }
    }
}
