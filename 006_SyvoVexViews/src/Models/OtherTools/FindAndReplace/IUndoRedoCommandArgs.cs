using System.Collections.Generic;
using System.ComponentModel;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace
{
    /// <summary>The replacements done (to undo) and undone (to redo).</summary>
    public interface IUndoRedoCommandArgs : INotifyPropertyChanged
    {
        Stack<ReplaceCommandLog> UndoReplaceCommandLogs { get; }
        Stack<ReplaceCommandLog> RedoReplaceCommandLogs { get; }
    }
}
