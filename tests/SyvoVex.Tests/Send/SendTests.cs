/*
 * Runs the send wizard end to end against a local web API started per test by
 * BraledorApiStandIn.Start, reached through BraledorService with NoAuth and a Settings object that
 * holds only the API address. Wizard builds a model of three doors, two door schedules and one
 * sheet, creates a project on the service and checks every schedule and the sheet. Each test then
 * calls Send and checks the uploaded files, the returned summary, the stage records in the
 * progress log, or what is stored in the document and in user preferences. Dispose stops the
 * server after each test.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraledorApi;
using Microsoft.AspNetCore.Builder;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Views.Export;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Export.ProgressWindow;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Tests.Send
{
    public class SendTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port; xUnit builds a new instance for each
        /// test, so each test talks to its own server.
        /// </summary>
        private readonly WebApplication _api = BraledorApiStandIn.Start("http://127.0.0.1:0");
        private readonly Settings _settings;
        private readonly BraledorService _service;
        /// <summary>
        /// Both wizards of a test share this preferences service, so a second wizard can read what
        /// the first saved.
        /// </summary>
        private readonly UserPreferencesPersistanceService _preferences = new UserPreferencesPersistanceService();

        public SendTests()
        {
            LoggerService.Init();
            // The bound address is read back from _api.Urls and gets a trailing slash to serve as
            // the base URL.
            _settings = new Settings(_api.Urls.First() + "/");
            _service = new BraledorService(new BraledorRestClientNet8(), new NoAuth(), _settings);
        }

        public void Dispose() => _api.DisposeAsync().AsTask().Wait();

        /// <summary>A model of three doors with two door schedules and one sheet, and the wizard over it.</summary>
        private SendViewModel Wizard(Document doc = null)
        {
            // The title is used later in the summary description and as the openings' exchange
            // type id.
            doc ??= new Document("Front Office");
            // One family type is shared by all three doors.
            var type = doc.Add(new FamilySymbol { Name = "Single" });
            foreach (var (mark, width) in new[] { ("D1", "800"), ("D2", "900"), ("D3", "1000") })
            {
                var door = doc.Add(new FamilyInstance { Symbol = type, Category = Category.GetCategory(doc, BuiltInCategory.OST_Doors) });
                door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, mark);
                door.AddParameter(BuiltInParameter.DOOR_WIDTH, "Width", StorageType.String, width);
            }
            // Both schedules are made in one transaction: one with mark and width, one with mark
            // only.
            using (var transaction = new Transaction(doc, "Schedules"))
            {
                transaction.Start();
                var widths = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Doors));
                widths.Name = "Door Widths";
                widths.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
                widths.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.DOOR_WIDTH));
                var marks = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Doors));
                marks.Name = "Door Marks";
                marks.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
                transaction.Commit();
            }
            doc.Add(new ViewSheet { Name = "Level 1", SheetNumber = "A101" });

            // The new project is taken as the last one the service lists.
            _service.CreateProject();
            var config = new ExportConfig { RevitDocument = new UIDocument(doc), Project = _service.GetProjects().Last() };
            var wizard = new SendViewModel(config, _service, _preferences);
            // Checks every schedule in every tree node and the one sheet, so Send sends all of
            // them unless a test changes this.
            foreach (var schedule in wizard.SchedulesViewModel.ScheduleTreeViewNodes.SelectMany(node => node.Schedules))
            {
                schedule.IsChecked = true;
            }
            wizard.Sheets.Single().IsChecked = true;
            return wizard;
        }

        [Fact]
        public void SchedulesAreSentAsOneWorkbookWithTheirValues()
        {
            var wizard = Wizard();

            // Send runs its stages in order and returns the summary; the log gets one record for
            // each stage it starts.
            var summary = wizard.Send(CancellationToken.None);

            var projectId = wizard.Config.Project.Id;
            // Exactly one uploaded file is an .xlsx workbook, and it holds every schedule as a
            // sheet.
            var workbook = Assert.Single(_service.GetPublicFiles(projectId), file => file.Name.EndsWith(".xlsx"));
            // Downloads that workbook and reads each sheet as rows of cell texts; the sheet names
            // contain the schedule names.
            var sheets = new ExcelServiceReader(_settings).ExcelToCSV(_service, projectId, workbook.Id);
            var widths = sheets.Single(sheet => sheet.Key.Contains("Door Widths")).Value;
            Assert.Contains(widths, row => row.Contains("D2") && row.Contains("900"));
            Assert.Contains(sheets.Single(sheet => sheet.Key.Contains("Door Marks")).Value, row => row.Contains("D3"));
            Assert.Equal(new[] { "Door Marks", "Door Widths" }, summary.Schedules.Select(s => s.ScheduleName).OrderBy(n => n));
            // The three doors are counted once, although both schedules list them.
            Assert.Equal(3, summary.TotalNumberOfDoors);
            Assert.Equal(new[] { "schedules", "sheets", "sending" }, wizard.Log.Records.Select(r => r.Caption));
            // After a successful send, the unique ids of the checked schedules are stored as
            // previously submitted.
            Assert.Equal(wizard.Config.Schedules.Select(s => s.UniqueId), wizard.Config.PreviouslySubmittedSchedules);
            // The description is the document title followed by the schedule count.
            Assert.Equal("Front Office - 2 schedules", summary.ScheduleDataFile.Description);
            // No PDF is made here (the PDF step fails off Windows): the sheets stage fails, the sending stage does not.
            Assert.Empty(summary.PDFFilesGenerated);
            Assert.Equal(new[] { ProgressLogState.Failed, ProgressLogState.Done }, wizard.Log.Records.Skip(1).Select(r => r.State));

            // The summary goes to a uniquely named temp file, so test runs cannot clash, and is
            // read back from there.
            var report = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"Send_Report_{Guid.NewGuid():N}.xlsx");
            ExcelService.SaveToExcel(summary, report);
            Assert.Contains(ExcelService.ExcelToCSV(report).First().Value, row => row.SequenceEqual(new[] { "", "Total number of Doors", "3" }));
            // The failed sheet stage shows the sheet as "A101 - Level 1" and marks it Fail.
            Assert.Contains(ExcelService.ExcelToCSV(report).SelectMany(sheet => sheet.Value), row => row.Contains("Sheet: A101 - Level 1") && row.Contains("Fail"));
            System.IO.File.Delete(report);
        }

        [Fact]
        public void TheOwnersEmailIsKeptOnlyWhileSendingToTheModelsLastProject()
        {
            var wizard = Wizard();
            var document = wizard.Config.RevitDocument.Document;
            // Stores the current project as the model's last project, with an owner email.
            LastProjectPersistanceSchema.Save(document, wizard.Config.Project.Id, wizard.Config.Project.Name, "ann@example.com", null);
            // Sending to that same project keeps the stored email.
            wizard.Send(CancellationToken.None);
            Assert.Equal("ann@example.com", LastProjectPersistanceSchema.Load(document).ProjectOwnerEmail);

            _service.CreateProject();
            // Switches to a newly created project.
            wizard.Config.Project = _service.GetProjects().Last();
            wizard.Send(CancellationToken.None);

            var last = LastProjectPersistanceSchema.Load(document);
            Assert.Equal(wizard.Config.Project.Id, last.ProjectId);
            // The stored email is replaced by the new project's contact email, or by an empty
            // string when it has none.
            Assert.Equal(wizard.Config.Project.ContactEmail ?? string.Empty, last.ProjectOwnerEmail);
        }

        [Fact]
        public void SkippingSheetsAndFilesGoesFromTheSubmissionStepToTheReviewAndSendsNoSheets()
        {
            var wizard = Wizard();

            // Two Next calls go from the first step to the printer step.
            wizard.Next();
            wizard.Next();
            Assert.Equal(SendStep.Printer, wizard.Step);
            // Skipping sheets and files makes the next step the review and drops the sheets stage
            // from the send.
            wizard.PrinterSelectionViewModel.SkipSheetsAndFiles = true;
            wizard.Next();
            Assert.Equal(SendStep.Review, wizard.Step);

            wizard.Send(CancellationToken.None);
            Assert.Equal(new[] { "schedules", "sending" }, wizard.Log.Records.Select(r => r.Caption));
        }

        [Fact]
        public void AnUploadToAMissingProjectIsRecordedAsAFailure()
        {
            var wizard = Wizard();
            // A project id the service never created, so the upload fails.
            wizard.Config.Project = new SyvoVex.Models.ProjectModel { Id = 404, Name = "Gone" };

            var summary = wizard.Send(CancellationToken.None);

            Assert.True(summary.FailuresCount > 0);
            Assert.Equal(ProgressLogState.Failed, wizard.Log.Records.Single(r => r.Caption == "sending").State);
            // Nothing is stored as previously submitted when the send failed.
            Assert.Null(wizard.Config.PreviouslySubmittedSchedules.FirstOrDefault());
        }

        [Fact]
        public void OnlyOpeningsOfAKnownElementMissingFromTheModelAreReportedDeleted()
        {
            var wizard = Wizard();
            // Openings are posted straight to the service for the wizard's project before sending.
            var openings = _api.Urls.First() + $"/projects/{wizard.Config.Project.Id}/openings";
            // An element id that matches no element in the model, with the document title as its
            // exchange type.
            new HttpClient().PostAsJsonAsync(openings, new { ExchangeTypeId = "Front Office", ExchangeElementId = "gone-door", MarkNumber = "D9" }).Result.EnsureSuccessStatusCode();
            // An empty element id names no known element, so this opening is not counted.
            new HttpClient().PostAsJsonAsync(openings, new { ExchangeTypeId = "Front Office", ExchangeElementId = "", MarkNumber = "D10" }).Result.EnsureSuccessStatusCode();

            var summary = wizard.Send(CancellationToken.None);

            // Only the first posted opening counts as a deleted door.
            Assert.Equal(1, summary.NumberDeletedDoorsDetected);
        }

        [Fact]
        public void AnOfflineSendKeepsTheWorkbookInTheOutputFolder()
        {
            var wizard = Wizard();
            // In offline mode the workbook is written to disk instead of being uploaded.
            wizard.Config.OnlineProcess = false;

            var summary = wizard.Send(CancellationToken.None);

            Assert.True(summary.ScheduleDataFile.IsExportSuccessful);
            Assert.True(System.IO.File.Exists(summary.ScheduleDataFile.Path));
            Assert.Equal(ProgressLogState.Done, wizard.Log.Records.Single(r => r.Caption == "sending").State);
        }

        [Fact]
        public void ACanceledSendStopsBeforeAnythingIsUploaded()
        {
            var wizard = Wizard();

            // A token that is already canceled stops Send in its first stage.
            wizard.Send(new CancellationToken(canceled: true));

            var stage = Assert.Single(wizard.Log.Records);
            Assert.Equal(ProgressLogState.Canceled, stage.State);
            Assert.Empty(_service.GetPublicFiles(wizard.Config.Project.Id));
        }

        [Fact]
        public void SavedChoicesAreCheckedAgainForTheSameProject()
        {
            var first = Wizard();
            // Saves the checked schedules and sheet as preferences for this project.
            first.IsSaveUserPreferences = true;
            first.Send(CancellationToken.None);
            var document = first.Config.RevitDocument.Document;

            // A new wizard over the same document starts with no project and nothing checked.
            var second = new SendViewModel(new ExportConfig { RevitDocument = new UIDocument(document) }, _service, _preferences);
            Assert.Empty(second.Config.Schedules);
            // Choosing the same project loads the saved choices again.
            second.SelectedProject = first.Config.Project;

            Assert.Equal(first.Config.Schedules.Select(s => s.Name).OrderBy(n => n), second.Config.Schedules.Select(s => s.Name).OrderBy(n => n));
            Assert.True(second.Sheets.Single().IsChecked);
            Assert.All(second.SchedulesViewModel.ScheduleTreeViewNodes.SelectMany(n => n.Schedules), s => Assert.True(s.IsChecked));
        }

        [Fact]
        public void FilesThatAreMissingOrAlreadyAddedAreLeftOut()
        {
            var wizard = Wizard();
            // The test assembly file exists, so its path serves as a real file.
            var path = typeof(SendTests).Assembly.Location;

            // The same path twice plus a missing path: both the duplicate and the missing file are
            // dropped.
            wizard.FileSelectionViewModel.AddFiles(new[] { path, path, path + ".missing" });

            var file = Assert.Single(wizard.Config.GetSelectedFiles());
            Assert.Equal(path, file.Path);
        }
    }

    // The web service's address, the one setting that the Send, Retrieve and web-service tests read.
    internal sealed class Settings : IConfigurationManager
    {
        private readonly string _apiUrl;
        public Settings(string apiUrl) => _apiUrl = apiUrl;
        /// <summary>
        /// Any other setting name gives an empty string.
        /// </summary>
        public string GetSetting(string name) => name == "BraledorApiUrl" ? _apiUrl : string.Empty;
    }

    internal sealed class NoAuth : IAuthService
    {
        public LoginResult Result { get; set; }
        public Action LogoutCallback { get; set; }
        public TokenReceivedCallback LoginCallback { get; set; }
        /// <summary>
        /// Login completes at once by handing Result to the callback, and no sign-in takes place.
        /// </summary>
        public void StartLogin(bool executeSilently) => LoginCallback(Result);
        public LoginResult LoginWithRefreshToken() => Result;
        public bool Logout() => true;
    }
}
