using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;
using SyvoVex.Views.Account;
using SyvoVex.Views.Models.Account;

namespace SyvoVex;

/// <summary>
/// The Account button: signs in when no one is signed in (as every command does, through CanProceed),
/// otherwise shows the account window, from which the user signs out.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public class AccountCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            _braledorService.LogCommandStartExecutionMetric("Account");
            LoggerService.LogInfo("ACCOUNT: execution started");

            if (!_braledorService.IsSignedIn())
            {
                return CanProceed(commandData.Application.Application) ? Result.Succeeded : Result.Cancelled;
            }

            new AccountView { DataContext = new AccountViewModel(_braledorService) }.ShowDialog();
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            Log(ex);
            return Result.Failed;
        }
        finally
        {
            _braledorService.LogCommandDurationMetric("Account");
        }
    }
}
