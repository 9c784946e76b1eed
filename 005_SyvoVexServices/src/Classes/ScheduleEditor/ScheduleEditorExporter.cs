/*
 * Exports a schedule body, without headers, footers, blank rows or title, to a text file in the
 * user data folder and returns its path with the delimiter used.
 */
using Autodesk.Revit.DB;
using SyvoVex.Services.Classes;
using System;
namespace SyvoVex.Services.Classes.ScheduleEditor
{
    public class ScheduleEditorExporter
    {
        public ScheduleDataFile ExportToTxt(ViewSchedule schedule)
        {
            // A new GUID per export serves as field delimiter, so ordinary cell text is unlikely
            // to contain it.
            string uniqueDelimiter = Guid.NewGuid().ToString();
            // The name depends only on the Revit build, so every export targets the same file.
            string text = "Revit" + ServiceManager.RevitBuildVersion + "TemporaryScheduleData.txt";
            schedule.Export(RegistryService.UserDataFolderPath, text, new ViewScheduleExportOptions
            {
                HeadersFootersBlanks = false,
                Title = false,
                FieldDelimiter = uniqueDelimiter,
                TextQualifier = ExportTextQualifier.DoubleQuote
            });
            return new ScheduleDataFile
            {
                Path = System.IO.Path.Combine(RegistryService.UserDataFolderPath, text),
                Delimiter = uniqueDelimiter
            };
        }

        public ScheduleEditorExporter()
        {
        }
    }
}
