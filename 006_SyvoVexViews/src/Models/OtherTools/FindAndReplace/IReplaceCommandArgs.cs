using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;
using SyvoVex.Models.FindAndReplace;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace
{
    /// <summary>What the replace commands work on: the document, the found matches, the one selected and the new text.</summary>
    public interface IReplaceCommandArgs : INotifyPropertyChanged
    {
        Document Doc { get; }
        ParameterValueMatch SelectedMatch { get; }
        IEnumerable<ParameterValueMatch> Matches { get; }
        string ReplaceText { get; }
    }
}
