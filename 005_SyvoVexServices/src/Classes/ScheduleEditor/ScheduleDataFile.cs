/*
 * Path of an exported schedule text file and the delimiter separating its fields.
 */
using System.IO;
namespace SyvoVex.Services.Classes.ScheduleEditor
{
    public class ScheduleDataFile
    {
        public string Path { get; set; }

        public string Delimiter { get; set; }

        public ScheduleDataFile()
        {
        }
    }
}
