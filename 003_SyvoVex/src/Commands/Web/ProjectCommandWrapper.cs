/*
 * Wraps a Revit external event as a WPF command, so invoking the command queues the event instead
 * of doing Revit work directly.
 */
using System;
using Autodesk.Revit.UI;


namespace SyvoVex.Commands.Web
{
    internal class ProjectCommandWrapper : System.Windows.Input.ICommand
    {
        public event EventHandler CanExecuteChanged;
        public ExternalEvent ExternalEvent { get; set; }

        public ProjectCommandWrapper(ExternalEvent externalEvent)
        {
            ExternalEvent = externalEvent;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Returns at once; Revit runs the event's handler later, in its own context.
            ExternalEvent.Raise();
        }
    }
}
