/*
 * Describes the summary of one export: project identity, user, date text, schedules, sheets and
 * files, counts and four elapsed times. Members with only a getter come from the implementer.
 * Members with setters, such as LinkedModels, the failure and blocked counts and the timings, can
 * be assigned by callers.
 */
using System;
using System.Collections.Generic;

namespace SyvoVex.Models;

public interface IExportDataSummary
{
    string ProjectName { get; }
    long ProjectId { get; }
    string UserName { get; }
    string DateAsString { get; }
    /// <summary>
    /// Each entry gives one schedule's name and its number of openings.
    /// </summary>
    List<IScheduleExportDataSummary> Schedules { get; }
    List<string> LinkedModels { get; set; }
    string MainModel { get; }
    List<string> SheetSets { get; }
    List<SheetExportData> Sheets { get; }
    List<FileViewModel> AdditionalFiles { get; set; }
    string ProjectNote { get; set; }
    string HardwareSetParameter { get; }
    FileViewModel ScheduleDataFile { get; set; }
    /// <summary>
    /// This member has only a getter, while the door and curtain wall panel counts below can be
    /// set.
    /// </summary>
    int TotalNumberOfOpenings { get; }
    int TotalNumberOfDoors { get; set; }
    int TotalNumberOfCurtainWallPanels { get; set; }
    int NumberDeletedDoorsDetected { get; set; }
    List<FileViewModel> PDFFilesGenerated { get; set; }
    int PDFFilesSubmitted { get; set; }
    int ModelsCount { get; set; }
    int DrawingSheetsCount { get; }
    int FailuresCount { get; set; }
    int BlockedFilesCount { get; set; }
    TimeSpan TimeElapsed { get; set; }
    TimeSpan SchedulesTimeElapsed { get; set; }
    TimeSpan SheetsTimeElapsed { get; set; }
    TimeSpan SendingTimeElapsed { get; set; }
}
