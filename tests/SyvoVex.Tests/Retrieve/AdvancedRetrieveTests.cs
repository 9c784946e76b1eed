/*
 * Runs the advanced retrieval paths end to end against an in-memory Revit document: the static
 * key-schedule command, the advanced retrieve wizard, and the file-based IPC handler. Each test
 * instance starts its own local HTTP API, builds two doors marked 101 and 102 plus a plain door
 * schedule, and makes a fresh temp directory. A test uploads a retrieval workbook to a project
 * through an upload URL the API returns, then runs a command, the wizard or an IPC request.
 * Commands only raise external events, so a test must call ExternalEvent.RunPending on the UI
 * application before anything is written. IPC requests are files moved into a Requests folder, and
 * the answer is polled for in a Responses folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraledorApi;
using Braledor.Services.AdvancedRetrieve.DTOs;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using SyvoVex.External.IPC;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Models.AdvRetrieve;
using SyvoVex.Models.StaticSchedule;
using StaticScheduleConfig = SyvoVex.Models.StaticSchedule.StaticScheduleConfig;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Models.StaticSchedule.Commands;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Tests.Retrieve
{
    using Settings = SyvoVex.Tests.Send.Settings;

    // Revit runs every raised external event at once, and the shared-parameter file is one per session:
    // the classes that raise events or change that file take turns.
    [Collection("Revit session")]
    public class AdvancedRetrieveTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, and the real address is read back
        /// from Urls. Field initializers run before the constructor body, so the constructor can
        /// already use that address.
        /// </summary>
        private readonly WebApplication _api = BraledorApiStandIn.Start("http://127.0.0.1:0");
        private readonly Settings _settings;
        private readonly BraledorService _service;
        private readonly Document _doc = new Document("Tower");
        private readonly UIApplication _uiApp;
        private readonly FamilyInstance[] _doors;
        /// <summary>
        /// The directory is unique per test instance through a GUID in N format (32 hex digits, no
        /// dashes). It holds the workbook, the ipc folders and saved reports, and Dispose deletes
        /// it with everything inside.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), $"adv_{Guid.NewGuid():N}");

        public AdvancedRetrieveTests()
        {
            LoggerService.Init();
            Directory.CreateDirectory(_dir);
            _settings = new Settings(_api.Urls.First() + "/");
            _service = new BraledorService(new BraledorRestClientNet8(), new NoAuth(), _settings);
            var doorCategory = Category.GetCategory(_doc, BuiltInCategory.OST_Doors);
            // Each door is a separate element with its own UniqueId. Workbook rows point at a door
            // through the braledorId column as "b:" followed by that UniqueId.
            _doors = new[] { "101", "102" }.Select(mark =>
            {
                var door = _doc.Add(new FamilyInstance { Category = doorCategory });
                door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, mark);
                return door;
            }).ToArray();
            // This ordinary door schedule exists before every test. Later asserts count on it: one
            // test expects exactly one schedule in the model, and another expects it to stay free
            // of key rows.
            using (var t = new Transaction(_doc, "Door schedule"))
            {
                t.Start();
                ViewSchedule.CreateSchedule(_doc, new ElementId(BuiltInCategory.OST_Doors)).Name = "Door Schedule";
                t.Commit();
            }
            // RunPending runs queued external events against this UI application, so its active
            // document must be the test document.
            _uiApp = new UIApplication(_doc.Application) { ActiveUIDocument = new UIDocument(_doc) };
        }

        public void Dispose()
        {
            // Dispose is synchronous, so the asynchronous shutdown of the API is blocked on with
            // Wait.
            _api.DisposeAsync().AsTask().Wait();
            Directory.Delete(_dir, true);
        }

        // A project whose retrieval workbook holds one sheet of the given rows.
        private ProjectModel ProjectWithWorkbook(params string[][] rows) => ProjectWithWorkbook(new[] { rows });

        // A project whose retrieval workbook holds a sheet for each given set of rows.
        private ProjectModel ProjectWithWorkbook(string[][][] sheets)
        {
            // Single() assumes the API holds exactly one project. That holds because each test
            // instance starts a fresh API and calls this helper once.
            _service.CreateProject();
            var project = _service.GetProjects().Single();
            var path = Path.Combine(_dir, "Retrieval.xlsx");
            // Each sheet becomes a rectangular array sized by the row count and the first row's
            // length. A shorter later row throws IndexOutOfRangeException, and a longer one is cut
            // off. The first sheet is named "Data" and later ones "Sheet2", "Sheet3" and so on;
            // two sheets give "Data" and "Sheet2".
            ExcelService.SaveToExcel(sheets.Select((rows, i) =>
            {
                var data = new string[rows.Length, rows[0].Length];
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[0].Length; c++)
                        data[r, c] = rows[r][c];
                return new ZenvatroTableDataSheet { Name = i == 0 ? "Data" : "Sheet" + (i + 1), TableData = new ZenvatroTableData { Data = data } };
            }).ToArray(), path);
            using var http = new HttpClient();
            // The API answers with an upload URL for a file of kind "retrieval". The .Result calls
            // block, so the workbook is stored before the test goes on.
            var sas = http.PostAsJsonAsync(_api.Urls.First() + $"/projects/{project.Id}/files/sas", new { FileName = "Retrieval.xlsx", Kind = "retrieval" })
                .Result.Content.ReadFromJsonAsync<FileSasResponseModel>().Result;
            // EnsureSuccessStatusCode makes the test fail here, not later in retrieval, if the
            // upload is refused.
            http.PutAsync(sas.SasUrl, new ByteArrayContent(File.ReadAllBytes(path))).Result.EnsureSuccessStatusCode();
            return project;
        }

        /// <summary>
        /// Full-detail selection: the preset name maps to every field in AdvRetrieveField.All, each
        /// switched on.
        /// </summary>
        private static AdvRetrieveDataOptionsSelectionModel FullDetail() => new AdvRetrieveDataOptionsSelectionModel
        {
            DetailLevel = AdvRetrieveDataOptionPreset.FullDetail,
            DataOptionsBySets = new Dictionary<string, List<KeyValuePair<string, bool>>>
            {
                { AdvRetrieveDataOptionPreset.FullDetail, AdvRetrieveField.All.Select(f => new KeyValuePair<string, bool>(f.Name, true)).ToList() }
            }
        };

        [Fact]
        public void StaticScheduleCreatesAKeyScheduleWithARowPerHardwareSet()
        {
            // The second set has an empty product list, electrified "Yes" and "[BLANK]" remarks.
            // These cover an empty product list and an electrified set.
            var project = ProjectWithWorkbook(
                new[] { "hardwareSetId", "hardwareSetNumber", "products", "electrified", "hardwareSetRemarks", "hardwareSetOperationalDescription" },
                new[] { "hs-1", "HW-1", "[{\"quantity\":\"3\",\"description\":\"Hinges\"}]", "No", "Keep closed", "Free egress" },
                new[] { "hs-2", "HW-2", "[]", "Yes", "[BLANK]", "Card access" });
            var config = new StaticScheduleConfig
            {
                ProjectId = project.Id,
                Project = project,
                ScheduleCreationOptions = new KeyScheduleCreationOptions { ScheduleName = "Hardware Sets", ParameterName = "Hardware Set Key" },
                DataOptionsSelection = FullDetail()
            };
            var command = new StaticScheduleRetrieveCommand(config, _service, new RevitEventHandler(), _settings);

            // Execute only raises an external event; nothing reaches the document until RunPending
            // runs it.
            command.Execute(null);
            ExternalEvent.RunPending(_uiApp);

            Assert.True(config.IsReportReady);
            Assert.Equal(0, config.Failures);
            // Two hardware-set rows give a count of 2, and they go into a single key schedule.
            Assert.Equal((2, 1), (config.HWSetsCount, config.SchedulesCreated));
            // The constructor's door schedule is not a key schedule, so Single finds only the one
            // the command made.
            var schedule = new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Single(s => s.Definition.IsKeySchedule);
            Assert.Equal(("Hardware Sets", "Hardware Set Key"), (schedule.Name, schedule.KeyScheduleParameterName));
            var rows = new FilteredElementCollector(_doc, schedule.Id).ToElements();
            string Value(Element row, string name) => row.LookupParameter(name).AsString();
            Assert.Equal(new[] { "HW-1", "HW-2" }, rows.Select(r => Value(r, "ZENVATRO Hardware Set")));
            Assert.Equal(new[] { "hs-1", "hs-2" }, rows.Select(r => Value(r, "ZENVATRO Hardware Original Id")));
            Assert.Contains("Hinges", Value(rows[0], "ZENVATRO Hardware Products"));
            // Electrified "Yes" is stored as the integer 1.
            Assert.Equal(1, rows[1].LookupParameter("ZENVATRO Hardware Elec").AsInteger());
            var doorSchedule = new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).Single(s => s.Name == "Door Schedule");
            // The door schedule still lists only door instances, so the key rows did not leak into
            // it.
            Assert.All(new FilteredElementCollector(_doc, doorSchedule.Id).ToElements(), e => Assert.IsType<FamilyInstance>(e));
        }

        [Fact]
        public void ASecondStaticScheduleUpdatesTheKeyScheduleAndKeepsItsRows()
        {
            var project = ProjectWithWorkbook(
                new[] { "hardwareSetId", "hardwareSetNumber", "products", "electrified", "hardwareSetRemarks", "hardwareSetOperationalDescription" },
                new[] { "hs-1", "HW-1", "[]", "No", "Keep closed", "Free egress" });
            // A fresh config per run means the second run's counters start from zero.
            StaticScheduleConfig Run()
            {
                var config = new StaticScheduleConfig
                {
                    ProjectId = project.Id,
                    Project = project,
                    ScheduleCreationOptions = new KeyScheduleCreationOptions { ScheduleName = "Hardware Sets", ParameterName = "Hardware Set Key" },
                    DataOptionsSelection = FullDetail()
                };
                new StaticScheduleRetrieveCommand(config, _service, new RevitEventHandler(), _settings).Execute(null);
                ExternalEvent.RunPending(_uiApp);
                return config;
            }
            // Element ids of the rows of the one key schedule.
            ElementId[] Rows() => new FilteredElementCollector(_doc, new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .Single(s => s.Definition.IsKeySchedule).Id).ToElementIds().ToArray();

            Run();
            var firstRows = Rows();
            var second = Run();

            // Identical ids show the second run kept the existing rows instead of deleting and
            // recreating them.
            Assert.Equal(firstRows, Rows());
            // The second run finds the schedule and parameters from the first run: nothing is
            // created, the schedule is updated once, and no parameters are added.
            Assert.Equal((0, 0, 1, 0), (second.Failures, second.SchedulesCreated, second.SchedulesUpdated, second.ParametersCreated));
        }

        [Fact]
        public void StaticScheduleWithoutAHardwareSetsSheetCreatesNothing()
        {
            // The workbook has door columns but none of the hardware-set columns the static
            // schedule reads.
            var project = ProjectWithWorkbook(new[] { "braledorId", "hardwareSet" }, new[] { "b:x", "HW-1" });
            // Default creation options give no schedule or parameter name.
            var config = new StaticScheduleConfig { ProjectId = project.Id, Project = project, ScheduleCreationOptions = new KeyScheduleCreationOptions(), DataOptionsSelection = FullDetail() };

            new StaticScheduleRetrieveCommand(config, _service, new RevitEventHandler(), _settings).Execute(null);
            ExternalEvent.RunPending(_uiApp);

            // The report is still marked ready even though nothing was made.
            Assert.True(config.IsReportReady);
            Assert.Equal(0, config.SchedulesCreated);
            Assert.DoesNotContain(new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>(), s => s.Definition.IsKeySchedule);
        }

        private (AdvRetrieveWindowViewModel Wizard, AdvRetrieveConfig Config) AdvancedRetrieveWizard(ProjectModel project, AdvRetrieveRetrievalOption option)
        {
            _doc.Add(new Phase { Name = "New Construction" });
            _doc.Add(new PhaseFilter { Name = "Show All" });
            var config = new AdvRetrieveConfig { Project = project, ProjectId = project.Id };
            var wizard = new AdvRetrieveWindowViewModel(config, _doc, _service, _settings);
            // The options are set on the same config object the wizard was built with, after
            // construction.
            config.RetrievalOption = option;
            config.NewScheduleName = "Braledor Doors";
            config.DataOptionsSelection = FullDetail();
            return (wizard, config);
        }

        [Fact]
        public void AdvancedRetrieveFillsTheDoorsAndANewDoorSchedule()
        {
            // The "b:gone" row matches no door in the model, so it should be reported as not
            // located and its empty columns never read into a door.
            var project = ProjectWithWorkbook(
                new[] { "braledorId", "hardwareSet", "doorNumber", "hardwareSetId", "hardwareSetNumber", "products", "electrified", "hardwareSetRemarks", "hardwareSetOperationalDescription" },
                new[] { "b:" + _doors[0].UniqueId, "HW-1", "101", "hs-1", "HW-1", "[{\"quantity\":\"3\",\"description\":\"Hinges\"}]", "Yes", "Keep closed", "Free egress" },
                new[] { "b:" + _doors[1].UniqueId, "HW-2", "102", "hs-2", "HW-2", "[]", "No", "", "" },
                new[] { "b:gone", "HW-2", "103", "", "", "", "", "", "" });
            var (wizard, config) = AdvancedRetrieveWizard(project, AdvRetrieveRetrievalOption.New);

            // Retrieve runs directly here; no RunPending call is needed before the asserts.
            var report = wizard.Retrieve();

            var schedule = new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Single(s => s.Name == "Braledor Doors");
            var headings = schedule.Definition.GetFieldOrder().Select(id => schedule.Definition.GetField(id).ColumnHeading).ToList();
            Assert.Contains("ZENVATRO Hardware Set", headings);
            Assert.Contains("ZENVATRO Hardware Products", headings);
            Assert.Equal(new[] { "HW-1", "HW-2" }, _doors.Select(d => d.LookupParameter("ZENVATRO Hardware Set").AsString()));
            Assert.Equal("hs-1", _doors[0].LookupParameter("ZENVATRO Hardware Original Id").AsString());
            Assert.Contains("Hinges", _doors[0].LookupParameter("ZENVATRO Hardware Products").AsString());
            // "Yes" and "No" become 1 and 0.
            Assert.Equal(new[] { 1, 0 }, _doors.Select(d => d.LookupParameter("ZENVATRO Hardware Elec").AsInteger()));
            // Two rows matched doors and one ("b:gone") did not; the report holds these counts as
            // strings.
            Assert.Equal(("2", "1"), (report.UpdatedNumber, report.NotLocatedNumber));
            Assert.Equal(new[] { "Braledor Doors" }, report.SchedulesSelected);
            Assert.Equal(2, wizard.ReportStep.ReportOpeningTreeViewNodes[0].Openings.Count);
            // SaveReport writes into the temp directory and returns the file path. ExcelToCSV
            // turns each sheet into rows keyed by sheet name.
            var updatedSheet = ExcelService.ExcelToCSV(wizard.SaveReport(_dir)).Single(s => s.Key == "Updated").Value;
            Assert.Contains(updatedSheet, row => row.Contains("HW-2") && row.Contains("102"));
        }

        [Fact]
        public void AdvancedRetrieveIntoTheModelOnlyMakesNoSchedule()
        {
            var project = ProjectWithWorkbook(new[] { "braledorId", "hardwareSet" }, new[] { "b:" + _doors[0].UniqueId, "HW-7" });
            var (wizard, _) = AdvancedRetrieveWizard(project, AdvRetrieveRetrievalOption.Model);

            var report = wizard.Retrieve();

            Assert.Empty(report.SchedulesSelected);
            // Only the constructor's door schedule exists, so the Model option added none.
            Assert.Single(new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)));
            Assert.Equal("HW-7", _doors[0].LookupParameter("ZENVATRO Hardware Set").AsString());
        }

        // Writes a request file, runs Revit's pending external events until the response file appears, and reads it.
        private T Ask<T>(IpcHandler handler, string type, object payload = null)
        {
            // The id ties the request file to its response file name, "{type}_{id}_response.json".
            var id = Guid.NewGuid().ToString("N");
            var staging = Path.Combine(_dir, id + ".json");
            // The request is written outside the watched folder first and then moved in, so the
            // Requests folder only receives a complete file.
            File.WriteAllText(staging, JsonConvert.SerializeObject(new { RequestId = id, RequestType = type, Payload = payload }));
            // File.Move throws DirectoryNotFoundException if ipc/Requests does not exist at this
            // point.
            File.Move(staging, Path.Combine(_dir, "ipc", "Requests", id + ".json"));
            var response = Path.Combine(_dir, "ipc", "Responses", $"{type}_{id}_response.json");
            // The loop polls at most 200 times, 50 ms apart, for about 10 seconds plus the time
            // RunPending takes. Pending events are run on every pass because the handler works
            // through raised external events.
            for (int i = 0; i < 200 && !File.Exists(response); i++)
            {
                ExternalEvent.RunPending(_uiApp);
                Thread.Sleep(50);
            }
            // A short extra wait follows the file's appearance before it is read. If the loop
            // timed out, ReadAllText throws FileNotFoundException and the test fails.
            Thread.Sleep(100);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(response));
        }

        [Fact]
        public void IpcGetSchedulesIsAnsweredWithTheModelsDoorSchedules()
        {
            // The handler watches the ipc folder under the temp directory, and using disposes it
            // even if an assert fails.
            using var handler = new IpcHandler(_service, new RevitEventHandler(), Path.Combine(_dir, "ipc"));
            handler.Start();

            var response = Ask<GetSchedulesResponse>(handler, "GetSchedules");

            Assert.True(response.Success);
            // Across all groups, the constructor's door schedule is the only schedule reported.
            Assert.Equal(new[] { "Door Schedule" }, response.ScheduleGroups.SelectMany(g => g.Schedules).Select(s => s.Name));
            handler.Stop();
        }

        [Fact]
        public void IpcIsAnsweredAgainAfterStopAndStart()
        {
            // Start, Stop and Start again on one handler must still leave it answering requests.
            using var handler = new IpcHandler(_service, new RevitEventHandler(), Path.Combine(_dir, "ipc"));
            handler.Start();
            handler.Stop();
            handler.Start();

            Assert.True(Ask<GetSchedulesResponse>(handler, "GetSchedules").Success);
            handler.Stop();
        }

        [Fact]
        public void IpcRetrieveWithNoParameterChosenFails()
        {
            var project = ProjectWithWorkbook(new[] { "braledorId", "hardwareSet" }, new[] { "b:" + _doors[0].UniqueId, "HW-1" });
            using var handler = new IpcHandler(_service, new RevitEventHandler(), Path.Combine(_dir, "ipc"));
            handler.Start();
            // SingleRetrieve is on, but no SingleRetrieveData names a parameter.
            var config = new AdvancedRetrieveConfig { BraledorProjectId = project.Id.ToString(), Options = new RetrieveOptions { SingleRetrieve = true } };

            var response = Ask<RetrieveResponse>(handler, "Retrieve", new RetrieveRequest { Config = config });

            Assert.False(response.Success);
            Assert.Contains("No parameter selected for Single Retrieve.", response.Result.Failures);
            // The hardware-set parameter was never added to the door, so the failed request
            // changed nothing.
            Assert.Null(_doors[0].LookupParameter("ZENVATRO Hardware Set"));
        }

        [Fact]
        public void IpcRetrieveFillsTheChosenParameterOfTheDoorsFromTheAddInsOwnSettingsAndParameters()
        {
            var project = ProjectWithWorkbook(new[] { "braledorId", "hardwareSet" },
                new[] { "b:" + _doors[0].UniqueId, "HW-1" }, new[] { "b:" + _doors[1].UniqueId, "HW-2" });
            using var handler = new IpcHandler(_service, new RevitEventHandler(), Path.Combine(_dir, "ipc"));
            handler.Start();
            // The handler is first asked to create its own parameter, and the created parameter is
            // then the retrieve target.
            var parameter = Ask<CreateBraledorParameterResponse>(handler, "CreateBraledorParameter").CreatedParameter;

            var response = SingleRetrieve(handler, project, parameter);

            Assert.True(response.Success, response.ErrorMessage);
            Assert.Equal(new[] { "HW-1", "HW-2" }, _doors.Select(d => d.LookupParameter("ZENVATRO Hardware Set").AsString()));
            handler.Stop();
        }

        [Fact]
        public void IpcRetrieveSkipsAWorkbookSheetThatHoldsNoDoors()
        {
            // The first sheet has no braledorId column. Only the second sheet's single row can
            // match a door, so one opening is updated.
            var project = ProjectWithWorkbook(new[]
            {
                new[] { new[] { "Project", "Revision" }, new[] { "Tower", "3" } },
                new[] { new[] { "braledorId", "hardwareSet" }, new[] { "b:" + _doors[0].UniqueId, "HW-1" } },
            });
            using var handler = new IpcHandler(_service, new RevitEventHandler(), Path.Combine(_dir, "ipc"));
            handler.Start();
            var parameter = Ask<CreateBraledorParameterResponse>(handler, "CreateBraledorParameter").CreatedParameter;

            var response = SingleRetrieve(handler, project, parameter);

            Assert.True(response.Success, response.ErrorMessage);
            Assert.Equal(1, response.Result.OpeningsUpdated);
            handler.Stop();
        }

        [Fact]
        public void IpcRetrieveFillsTheModelsOwnParameterWithNoBraledorParametersInTheModel()
        {
            var project = ProjectWithWorkbook(new[] { "braledorId", "hardwareSet" },
                new[] { "b:" + _doors[0].UniqueId, "HS-12" }, new[] { "b:" + _doors[1].UniqueId, "HS-07A" });
            // An InternalDefinition binds a project (non-shared) text parameter to doors, and no
            // parameter from the handler is created.
            using (var t = new Transaction(_doc, "Project parameter"))
            {
                t.Start();
                var categories = new CategorySet();
                categories.Insert(Category.GetCategory(_doc, BuiltInCategory.OST_Doors));
                _doc.ParameterBindings.Insert(new InternalDefinition("Door HW Group") { DataType = SpecTypeId.String.Text }, new InstanceBinding(categories), GroupTypeId.Data);
                t.Commit();
            }
            using var handler = new IpcHandler(_service, new RevitEventHandler(), Path.Combine(_dir, "ipc"));
            handler.Start();
            // GetAllParameters must list the model's own parameter so that it can be chosen by
            // name.
            var parameter = Ask<GetAllParametersResponse>(handler, "GetAllParameters").Parameters.Single(p => p.Name == "Door HW Group");

            var response = SingleRetrieve(handler, project, parameter);

            Assert.True(response.Success, response.ErrorMessage);
            Assert.Equal(new[] { "HS-12", "HS-07A" }, _doors.Select(d => d.LookupParameter("Door HW Group").AsString()));
            handler.Stop();
        }

        // An IPC Retrieve of the project's workbook into the one chosen parameter.
        private RetrieveResponse SingleRetrieve(IpcHandler handler, ProjectModel project, RevitParameter parameter)
            => Ask<RetrieveResponse>(handler, "Retrieve", new RetrieveRequest
            {
                Config = new AdvancedRetrieveConfig
                {
                    BraledorProjectId = project.Id.ToString(),
                    Options = new RetrieveOptions { SingleRetrieve = true },
                    SingleRetrieveData = new SingleRetrieveDataConfig { SelectedParameter = parameter }
                }
            });
    }
}
