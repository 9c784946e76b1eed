/*
 * Declares window operations: warnings, dialogs built from a model or view model, showing a given
 * window, and closing a window found by its model. Most members take an optional owner window that
 * defaults to null.
 */
using System.Windows;

namespace SyvoVex.Models;

public interface IViewService 
{
    void ShowSelectScheduleParameterInfoWindow(Window mainWindow);
    void ShowWarning(object model, Window mainWindow = null);
    void ShowDialog(object model, Window mainWindow = null);
    void ShowDialog(object viewModel, ResizeMode resizeMode = ResizeMode.CanResize, Window mainWindow = null);
    void ShowDialogWindow(Window dialogWindow, Window mainWindow = null, bool darkBackground = true);
    void CloseWindowByModel(object model);
}
