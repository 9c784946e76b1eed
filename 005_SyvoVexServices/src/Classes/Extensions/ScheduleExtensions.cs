/*
 * Trims a schedule's name and replaces a leading door schedule or door and frame schedule prefix,
 * matched without regard to case, with DS_.
 */
using Autodesk.Revit.DB;

using System.Linq;
using System.Text.RegularExpressions;

namespace SyvoVex.Services.Classes.Extensions
{
    public static class ScheduleExtensions
    {
        public static string SanitizedScheduleName(this ViewSchedule schedule)
        {
            string scheduleName = schedule.Name.Trim();
            // Replaces a leading door schedule prefix with "DS_"
            Regex regex = new Regex(@"^((?i)door schedule |door & frame schedule |door and frame schedule ){1}(.*){0,}");
            var matches = regex.Matches(scheduleName).Cast<Match>().ToArray();

            if (matches.Any())
            {
                var match = matches.FirstOrDefault();
                // Group 1 is the prefix including its trailing space, so "Door & Frame Schedule A"
                // drops 22 characters and gives "DS_A".
                scheduleName = "DS_" + scheduleName.Substring(match?.Groups[1].Value.Length ?? 0);
            }

            return scheduleName;
        }
    }
}
