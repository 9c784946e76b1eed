/*
 * Records one replace run: undo restores each match's Context into Doc, and redo re-splices
 * ReplaceText at each match.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using SyvoVex.Models.FindAndReplace;
using SyvoVex.Services;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace
{
    public class ReplaceCommandLog
    {
        public Document Doc { get; set; }
        public string ReplaceText { get; set; }
        public IEnumerable<ParameterValueMatch> Matches { get; set; }
    }
}
