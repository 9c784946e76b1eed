/*
 * Holds the WPF window for the send workflow and the settings object behind it. The window can be
 * reattached to an earlier native parent and then shown and activated. ExportConfig reads
 * printable sheets and the schedule tree from the open Revit document, restores the user's saved
 * sheet, schedule, sheet-set and file choices into its collections, and derives warning
 * visibilities from those collections and the chosen project. The list of schedules sent before
 * lives in the model's persistence data, so RevitDocument must be set before that property or
 * ApplyUserPreferences is used.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Models.Persistance;
using SyvoVex.Models.Send;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Export;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace SyvoVex.Views.Export
{
    /// <summary>
    /// Interaction logic for SendView.xaml
    /// </summary>
    public partial class SendView : Window
    {
        private const int HWND_MESSAGE = -3;

        [DllImport("user32.dll")]
        private static extern nint SetParent(nint hwnd, nint hwndNewParent);

        private nint hwnd;
        private nint oldParent;

        public SendView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
            // SourceInitialized fires once the native window handle exists, so subscribing here
            // lets the helper act on the handle before the window first appears.
            SourceInitialized += WindowFrameHelper.ModalWindowSourceInitialized;
        }

        public void ShowAfterHiddenMode()
        {
            // Reattaches the native window to the parent stored in oldParent before showing it,
            // then Activate brings it to the front with focus.
            SetParent(hwnd, oldParent);
            Show();
            Activate();
        }
    }

    public class ExportConfig : CommonConfig, INotifyPropertyChanged
    {

        /// <summary>
        /// The current Revit document.
        /// </summary>
        public UIDocument RevitDocument { get; set; }

        /// <summary>
        /// Indicates if the export configuration is valid based on the selected project.
        /// </summary>
        /// <returns>True if a project is selected; otherwise, false.</returns>
        public bool IsValid() => Project is not null;

        /// <summary>
        /// Gets the visibility for the warning message shown when no files are added.
        /// </summary>
        public Visibility FilesWarningVisibility => Files.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Gets the visibility for the warning message shown when no schedules are selected.
        /// </summary>
        public Visibility SchedulesWarningVisibility => Schedules.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Gets the visibility for the warning message if no project is selected.
        /// </summary>
        public Visibility ProjectWarningVisibility => Project is null ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the skipped PDF printing value.
        /// </summary>
        public bool SkipPDFPrinting { get; set; }

        /// <summary>
        /// Gets or sets the skipped file selection value.
        /// </summary>
        public bool SkipFileSelection { get; set; }

        public List<string> SheetSetNames { get; set; }

        /// <summary>
        /// Gets or sets a value used to indicate if Reference From Linked Model should be used in IfcExportConfiguration
        /// </summary>
        public bool ReferenceFromLinkedModel { get; set; }

        public List<Document> LinkedModels { get; set; } = new List<Document>();

        /// <summary>
        /// Nothing is cached: each get reads the persistence data from the document again, and each
        /// set writes back through PersistanceService.Save with FailuresPreprocessor and then
        /// notifies bindings.
        /// </summary>
        public ReadOnlyCollection<string> PreviouslySubmittedSchedules
        {
            get
            {
                var persistanceData = PersistanceService.LoadExportConfigPersistenceData(RevitDocument.Document);
                return persistanceData.PreviouslySubmittedSchedules.AsReadOnly();
            }
            set
            {
                var persistanceData = PersistanceService.LoadExportConfigPersistenceData(RevitDocument.Document);
                // The collection expression copies value into a new collection, so later changes
                // to the caller's list do not reach the saved data.
                persistanceData.PreviouslySubmittedSchedules = [.. value];
                PersistanceService.Save(persistanceData, RevitDocument.Document, FailuresPreprocessor);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviouslySubmittedSchedules)));
            }
        }

        /// <summary>
        /// Applies the user's saved preferences.
        /// </summary>
        /// <param name="projectUserPreferences">The user preferences specific to the project.</param>
        /// <param name="schedulesViewModel">The view-model for managing schedules.</param>
        public void ApplyUserPreferences(UserPreferencesPersistanceModel projectUserPreferences, SelectSchedulesViewModel schedulesViewModel)
        {
            var sendUserPrefs = projectUserPreferences.SendPreferences;

            var views = GetViewSheets();

            var selectedSheets = new List<ViewSheetModel>();
            var selectedSchedules = new List<ViewSchedule>();
            // Saved sheet ids are integer element id values stored as text, while schedules are
            // matched by UniqueId; the HashSets give constant-time lookups.
            var selectedSheetIds = new HashSet<string>(sendUserPrefs.SelectedSheetIds);
            var selectedScheduleIds = new HashSet<string>(sendUserPrefs.SelectedSchedules);
            foreach (var filter in schedulesViewModel.ScheduleTreeViewNodes)
            {
                foreach (var schedule in filter.Schedules)
                {
                    if (selectedScheduleIds.Contains(schedule.Schedule.UniqueId.ToString()))
                    {
                        selectedSchedules.Add(schedule.Schedule);
                        // Removing a matched id adds each schedule only once, e.g. a schedule
                        // listed under two filter nodes is taken at the first and skipped at the
                        // second.
                        selectedScheduleIds.Remove(schedule.Schedule.UniqueId.ToString());
                    }
                }
            }
            // views is a deferred query, so this single pass creates the models, and IsChecked
            // sticks only because these same instances go into selectedSheets. A stored "12345"
            // matches only a sheet whose SheetId int value is 12345, and ids with no printable
            // sheet are dropped.
            foreach (var itemSource in views)
            {
                if (selectedSheetIds.Contains(RevitApiHelper.GetIntValue(itemSource.SheetId).ToString()))
                {
                    itemSource.IsChecked = true;
                    selectedSheets.Add(itemSource);
                }
            }

            // Both collections hold only the restored selections; saved ids that matched nothing
            // are not carried over.
            Schedules = new ObservableCollection<ViewSchedule>(selectedSchedules);
            Sheets = new ObservableCollection<ViewSheetModel>(selectedSheets);
            SheetSetNames = projectUserPreferences.SendPreferences.SheetSetNames;
            // An existing Files collection is cleared and refilled rather than replaced, so the
            // same instance is kept.
            if (Files == null)
            {
                Files = [];
            }
            else
            {
                Files.Clear();
            }

            foreach (var addedFile in projectUserPreferences.SendPreferences.AddedFiles)
            {
                Files.Add(addedFile);
            }

            // Set last, after every collection reflects the preferences.
            CurrentUserPreferences = projectUserPreferences;
        }

        /// <summary>
        /// Returns a deferred query: each enumeration reruns the collector and builds fresh
        /// unchecked models, so checks set during one pass are lost on the next.
        /// </summary>
        internal IEnumerable<ViewSheetModel> GetViewSheets()
        {
            var views = new FilteredElementCollector(RevitDocument.Document)
                .OfClass(typeof(ViewSheet))
                .OfType<ViewSheet>()
                .Where(sheet => sheet.CanBePrinted)
                .Select(sheet => new ViewSheetModel { Sheet = sheet, IsChecked = false });
            return views;
        }

        /// <summary>
        /// Uses the same deferred pattern for every sheet set in the document, with no printability
        /// filter and every set unchecked.
        /// </summary>
        internal IEnumerable<ViewSheetSetModel> GetViewSheetSets()
        {
            var viewSheetSets = new FilteredElementCollector(RevitDocument.Document)
                .OfClass(typeof(ViewSheetSet))
                .OfType<ViewSheetSet>()
                .Select(set => new ViewSheetSetModel { SheetSet = set, IsChecked = false });
            return viewSheetSets;
        }

        // Implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
