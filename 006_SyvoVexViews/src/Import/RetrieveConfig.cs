using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SyvoVex.Views.Models.Export;

namespace SyvoVex.Views.Import
{
    /// <summary>
    /// Settings of a retrieval, filled step by step by the Retrieve wizard (and the Advanced Retrieve wizard).
    /// </summary>
    public class RetrieveConfig : CommonConfig, IDisposable
    {
        public long ProjectId { get; set; }

        /// <summary>True when the workbook comes from the Braledor project, false when it is a local file.</summary>
        public bool OnlineProcess { get; set; } = true;

        /// <summary>The local workbook chosen when <see cref="OnlineProcess"/> is false.</summary>
        public string DropboxFile { get; set; }

        public List<Document> Models { get; set; }

        public string[] ScheduleIds { get; set; } = new string[0];

        public string HardwareSetParameterId { get; set; }

        /// <summary>The parameter the hardware set numbers are written into.</summary>
        public ParameterElement HardwareSetParameterElement { get; set; }

        public bool DoNotShowIntroMessage { get; set; }

        public bool IsSaveUserPreferences { get; set; } = true;

        public void Dispose()
        {
            Schedules?.Clear();
            HardwareSetParameterElement = null;
        }
    }
}
