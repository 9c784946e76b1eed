/*
 * Handles Revit transaction failures for a borrowed window. On the first failure message it closes
 * the window, logs that message's text and asks Revit to commit. With no messages it returns
 * Continue.
 */
using System.Windows;
using Autodesk.Revit.DB;
using SyvoVex.Services;

namespace SyvoVex.Views.Common;

public class BorrowedPreprocessor: IFailuresPreprocessor
{
    private readonly Window window;

    public BorrowedPreprocessor(Window w)
    {
        window = w;
    }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        var failures = failuresAccessor.GetFailureMessages();
        foreach (var failure in failures)
        {
            var id = failure.GetFailureDefinitionId();
            window.Close();
            LoggerService.LogInfo($"Revit failure (with window.Close()): {failure.GetDescriptionText()}");
            return FailureProcessingResult.ProceedWithCommit;
        }

        return FailureProcessingResult.Continue;
    }
}
