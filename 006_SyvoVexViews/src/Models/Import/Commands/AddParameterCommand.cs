/*
 * Edits all the schedules inside one Revit transaction, so they are committed together. The
 * command is enabled whenever a parameter was given, and WPF re-asks CanExecute through
 * CommandManager.RequerySuggested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.Import.Commands
{
    /// <summary>
    /// Adds the chosen parameter as a field to each chosen schedule that does not show it yet, then closes the
    /// window given as the command parameter.
    /// </summary>
    public class AddParameterCommand : ICommand
    {
        private readonly Document _document;
        private readonly ParameterElement _parameter;
        private readonly IEnumerable<ViewSchedule> _schedules;

        public AddParameterCommand(Document document, ParameterElement parameter, IEnumerable<ViewSchedule> schedules)
        {
            _document = document;
            _parameter = parameter;
            _schedules = schedules;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _parameter != null;

        public void Execute(object parameter)
        {
            using (var t = new Transaction(_document, $"Add {_parameter.Name} parameter."))
            {
                t.Start();
                foreach (var schedule in _schedules)
                {
                    var fieldIds = schedule.Definition.GetFieldOrder();
                    // A schedule that already has a field for this parameter is left as it is, so
                    // running the command twice adds no duplicate columns.
                    if (fieldIds.Any(id => schedule.Definition.GetField(id).ParameterId == _parameter.Id))
                        continue;
                    // Looks for the parameter among the fields the schedule can show. A schedule
                    // whose fields do not include it gets no field, and this is only logged.
                    var field = schedule.Definition.GetSchedulableFields().FirstOrDefault(f => f.ParameterId == _parameter.Id);
                    if (field != null)
                        schedule.Definition.AddField(field);
                    else
                        LoggerService.LogInfo($"RETRIEVE: {_parameter.Name} cannot be added to {schedule.Name}");
                }
                // One commit covers every schedule.
                t.Commit();
            }
            (parameter as Window)?.Close();
        }
    }
}
