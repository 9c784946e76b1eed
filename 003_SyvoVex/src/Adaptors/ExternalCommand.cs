/*
 * Acts as the generic Revit entry point for any plugin ICommand: a new T is created for each
 * Execute, run against an Application adaptor over the calling UIApplication, and its
 * CommandResult is translated into a Revit Result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZenvatroPlugin.Application.API.Abstract.Commands;

namespace SyvoVex.Adaptors
{
    internal class ExternalCommand<T> : IExternalCommand where T : class, ICommand, new()
    {
        public Result Execute(ExternalCommandData commandData, ref string message,
                ElementSet elements)
        {
            T command = new T();
            CommandResult commandResult = command.Execute(new Application(commandData.Application));
            return ConvertCommandResult(commandResult);
        }

        /// <summary>
        /// Any value other than Failed or Succeeded is reported to Revit as Cancelled.
        /// </summary>
        private Result ConvertCommandResult(CommandResult commandResult)
        {
            switch (commandResult)
            {
                case CommandResult.Failed:
                    return Result.Failed;

                case CommandResult.Succeeded:
                    return Result.Succeeded;

                default:
                    return Result.Cancelled;
            }
        }
    }
}
