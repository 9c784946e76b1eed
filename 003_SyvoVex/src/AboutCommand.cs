/*
 * Revit command that logs a start metric, shows the About dialog modally and returns Succeeded;
 * any exception is logged and the command returns Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;
using SyvoVex.Views.About;

namespace SyvoVex;

[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public class AboutCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            _braledorService.LogCommandStartExecutionMetric("About");
            LoggerService.LogInfo("ABOUT: execution started");
            new AboutView().ShowDialog();
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            Log(ex);
            return Result.Failed;
        }
        finally
        {
            // Runs on success and on failure, so each start metric gets a duration metric.
            _braledorService.LogCommandDurationMetric("About");
        }
    }
}
