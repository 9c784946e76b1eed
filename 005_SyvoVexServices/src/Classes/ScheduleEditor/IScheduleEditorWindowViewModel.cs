/*
 * Contracts for a schedule editor window view model that exposes a grid view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SyvoVex.Services.Classes.ScheduleEditor
{
    public interface IScheduleEditorGridViewModel : INotifyPropertyChanged
    {        
        /// <summary>
        /// Takes a batch of updates, each pairing an int with a value.
        /// </summary>
        void OnUpdateColumnsValues(List<Tuple<int, Object>> columnsValueUpdate);
    }

    public interface IScheduleEditorWindowViewModel : INotifyPropertyChanged
    {
        IScheduleEditorGridViewModel EditorGridModel { get; }
    }
}
