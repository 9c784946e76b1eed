/*
 * Runs the step-by-step retrieve wizard and its parameter checks against an in-memory Revit
 * document. The constructor starts a local API and adds two doors marked 101 and 102. It binds a
 * shared "HW Set" text parameter to doors and builds a door schedule with Mark and HW Set fields,
 * which it makes the active view. The main test goes from schedule choice to parameter choice,
 * then review and retrieve, and checks the doors, the report and the saved parameter id. The other
 * tests call CheckSelectedParameter on a wizard with no project. NoAuth lets the service run with
 * no login.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraledorApi;
using Microsoft.AspNetCore.Builder;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Cache;
using SyvoVex.Services.Common;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;

namespace SyvoVex.Tests.Retrieve
{
    using Settings = SyvoVex.Tests.Send.Settings;

    // Revit runs every raised external event at once, and the shared-parameter file is one per session:
    // the classes that raise events or change that file take turns.
    [Collection("Revit session")]
    public class RetrieveTests : IDisposable
    {
        /// <summary>
        /// Port 0 gives each test instance its own API on a free port, read back from Urls.
        /// </summary>
        private readonly WebApplication _api = BraledorApiStandIn.Start("http://127.0.0.1:0");
        private readonly Settings _settings;
        private readonly BraledorService _service;
        private readonly Document _doc = new Document("Tower");
        private readonly FamilyInstance[] _doors;
        private readonly ViewSchedule _schedule;
        private readonly ParameterElement _hwSet;
        private readonly UIApplication _uiApp;

        public RetrieveTests()
        {
            LoggerService.Init();
            _settings = new Settings(_api.Urls.First() + "/");
            _service = new BraledorService(new BraledorRestClientNet8(), new NoAuth(), _settings);
            var doorCategory = Category.GetCategory(_doc, BuiltInCategory.OST_Doors);
            _doors = new[] { "101", "102" }.Select(mark =>
            {
                var door = _doc.Add(new FamilyInstance { Category = doorCategory });
                door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, mark);
                return door;
            }).ToArray();
            using (var t = new Transaction(_doc, "Model"))
            {
                t.Start();
                var categories = new CategorySet();
                categories.Insert(doorCategory);
                // An ExternalDefinition with a new GUID makes a shared parameter. It is the only
                // ParameterElement in the document, which the Single on the next line relies on.
                _doc.ParameterBindings.Insert(new ExternalDefinition("HW Set", Guid.NewGuid()) { DataType = SpecTypeId.String.Text }, new InstanceBinding(categories), GroupTypeId.Data);
                _hwSet = new FilteredElementCollector(_doc).OfClass(typeof(ParameterElement)).Cast<ParameterElement>().Single();
                _schedule = ViewSchedule.CreateSchedule(_doc, new ElementId(BuiltInCategory.OST_Doors));
                _schedule.Name = "Door Schedule";
                // The field order is Mark at index 0 and HW Set at index 1;
                // AHiddenFieldOfAChosenScheduleIsHidden hides index 1.
                _schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
                _schedule.Definition.AddField(ScheduleFieldType.Instance, _hwSet.Id);
                t.Commit();
            }
            _uiApp = new UIApplication(_doc.Application) { ActiveUIDocument = new UIDocument(_doc) };
            _uiApp.ActiveUIDocument.ActiveView = _schedule;
        }

        /// <summary>
        /// This class keeps no temp directory; each test deletes the files it writes.
        /// </summary>
        public void Dispose() => _api.DisposeAsync().AsTask().Wait();

        // A project holding a retrieval workbook with hardware sets for both doors and for a door not in the model.
        private ProjectModel ProjectWithWorkbook()
        {
            _service.CreateProject();
            // Single() assumes one project, which holds for the fresh API of each test instance.
            var project = _service.GetProjects().Single();
            // The third row's door is not in the model, so it must end up among the not-located
            // openings.
            var rows = new[]
            {
                new[] { "braledorId", "hardwareSet", "doorNumber" },
                new[] { "b:" + _doors[0].UniqueId, "HW-1", "101" },
                new[] { "b:" + _doors[1].UniqueId, "HW-2", "102" },
                new[] { "b:missing-door", "HW-3", "103" },
            };
            // The array is fixed at three columns to match every row above.
            var data = new string[rows.Length, 3];
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < 3; c++)
                    data[r, c] = rows[r][c];
            // A unique temp name keeps parallel runs apart, and the file is deleted once uploaded.
            var path = Path.Combine(Path.GetTempPath(), $"Retrieval_{Guid.NewGuid():N}.xlsx");
            ExcelService.SaveToExcel(new[] { new ZenvatroTableDataSheet { Name = "Doors", TableData = new ZenvatroTableData { Data = data } } }, path);
            using var http = new HttpClient();
            var sas = http.PostAsJsonAsync(_api.Urls.First() + $"/projects/{project.Id}/files/sas", new { FileName = "Retrieval.xlsx", Kind = "retrieval" })
                .Result.Content.ReadFromJsonAsync<FileSasResponseModel>().Result;
            http.PutAsync(sas.SasUrl, new ByteArrayContent(File.ReadAllBytes(path))).Result.EnsureSuccessStatusCode();
            File.Delete(path);
            return project;
        }

        private ImportWindowViewModel Wizard(ProjectModel project) => new ImportWindowViewModel(_uiApp,
            new RetrieveConfig { Project = project, ProjectId = project?.Id ?? 0 }, _service, new BraledorProjectsCache(), _settings, null, null);

        [Fact]
        public void RetrievalWritesTheHardwareSetsIntoTheDoorsAndReportsThem()
        {
            var wizard = Wizard(ProjectWithWorkbook());

            // Each Next moves one step. The wizard goes to schedule selection, then parameters,
            // then review, and the asserts check each landing step.
            wizard.NextCommand.Execute(null);
            var schedules = Assert.IsType<SelectSchedulesViewModel>(wizard.CurrentStep);
            schedules.LoadScheduleTreeViewNodes();
            schedules.ScheduleTreeViewNodes.Single().Schedules.Single().IsChecked = true;
            wizard.NextCommand.Execute(null);
            Assert.Same(wizard.ParameterStep, wizard.CurrentStep);
            wizard.ParameterStep.PropertyChanged += delegate { }; // the window's bindings listen to the step
            // FieldFormatting[0] belongs to the one checked schedule, and its "HW Set" field
            // becomes the target parameter.
            wizard.ParameterStep.Schedules.Single().FieldFormatting[0].Fields.Single(f => f.FieldName == "HW Set").IsChecked = true;
            wizard.NextCommand.Execute(null);
            Assert.IsType<RetrieveReviewViewModel>(wizard.CurrentStep);
            wizard.RetrieveCommand.Execute(null);

            Assert.Same(wizard.ReportStep, wizard.CurrentStep);
            Assert.Equal(new[] { "HW-1", "HW-2" }, _doors.Select(d => d.get_Parameter(_hwSet.GetDefinition()).AsString()));
            Assert.Equal(new[] { "101", "102" }, wizard.Report.UpdatedOpenings.Select(o => o.DoorNumber));
            Assert.Equal("103", wizard.Report.NotLocatedOpenings.Single().DoorNumber);
            // After retrieval the document stores the chosen parameter's id, so a later session
            // can find it.
            Assert.Equal(new[] { _hwSet.Id.GetIntValue() }, ImportPersistanceSchema.Load(_doc));
            var path = wizard.SaveReport(Path.GetTempPath());
            var updatedSheet = ExcelService.ExcelToCSV(path).Single(s => s.Key == "Updated").Value;
            Assert.Contains(updatedSheet, row => row.Contains("HW-2") && row.Contains("102"));
            File.Delete(path);
        }

        [Fact]
        public void NoChosenParameterIsMissing()
        {
            // Nothing chosen at all is reported as Missing.
            Assert.Equal(ParameterWarning.Missing, Wizard(null).CheckSelectedParameter());
        }

        [Fact]
        public void AParameterTheDoorsLackIsMissing()
        {
            var wizard = Wizard(null);
            // A new ParameterElement with no binding to doors is also Missing.
            wizard.Config.HardwareSetParameterElement = _doc.Add(new ParameterElement());

            Assert.Equal(ParameterWarning.Missing, wizard.CheckSelectedParameter());
        }

        [Fact]
        public void AHiddenFieldOfAChosenScheduleIsHidden()
        {
            var wizard = Wizard(null);
            wizard.Config.Schedules.Add(_schedule);
            wizard.Config.HardwareSetParameterElement = _hwSet;
            using (var t = new Transaction(_doc, "Hide"))
            {
                t.Start();
                // Index 1 is the HW Set field added in the constructor.
                _schedule.Definition.GetField(1).IsHidden = true;
                t.Commit();
            }

            Assert.Equal(ParameterWarning.Hidden, wizard.CheckSelectedParameter());
        }

        [Fact]
        public void AProjectParameterIsNotShared()
        {
            var wizard = Wizard(null);
            using (var t = new Transaction(_doc, "Project parameter"))
            {
                t.Start();
                var categories = new CategorySet();
                categories.Insert(Category.GetCategory(_doc, BuiltInCategory.OST_Doors));
                // An InternalDefinition gives a project parameter, which the check reports as
                // NotShared and not Missing.
                _doc.ParameterBindings.Insert(new InternalDefinition("Frame") { DataType = SpecTypeId.String.Text }, new InstanceBinding(categories), GroupTypeId.Data);
                t.Commit();
            }
            wizard.Config.HardwareSetParameterElement = new FilteredElementCollector(_doc).OfClass(typeof(ParameterElement)).Cast<ParameterElement>().Single(p => p.Name == "Frame");

            Assert.Equal(ParameterWarning.NotShared, wizard.CheckSelectedParameter());
        }
    }

    /// <summary>
    /// Every member does nothing: login with a refresh token yields null, and logout reports
    /// success.
    /// </summary>
    internal sealed class NoAuth : IAuthService
    {
        public Action LogoutCallback { get; set; }
        public TokenReceivedCallback LoginCallback { get; set; }
        public void StartLogin(bool executeSilently) { }
        public LoginResult LoginWithRefreshToken() => null;
        public bool Logout() => true;
    }
}
