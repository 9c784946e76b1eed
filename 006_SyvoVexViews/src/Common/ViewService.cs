/*
 * Every dialog goes through Show, which sets the owner only when it is loaded, keeps the window in
 * a shared static list while its modal loop runs and removes it afterwards, so CloseWindowByModel
 * can find an open dialog by its data context. ShowWarning and both ShowDialog overloads wrap the
 * model in a ZenvatroMessageWindow. ShowDialogWindow can dim the owner and always puts its opacity
 * back, even when showing throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyvoVex.Models;
using SyvoVex.Views.Import.Children;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// Opens the add-in's dialogs for the view models: a model is shown in <see cref="ZenvatroMessageWindow"/>
    /// unless the caller names the window.
    /// </summary>
    public class ViewService : IViewService
    {
        /// <summary>
        /// Static, so windows opened through any ViewService instance, including the temporary one
        /// made in the static ShowDialogWindow, are visible to CloseWindowByModel; each access
        /// takes a lock on the list.
        /// </summary>
        private static readonly List<Window> OpenWindows = new List<Window>();

        public void ShowSelectScheduleParameterInfoWindow(Window mainWindow)
        {
            ShowDialogWindow(new SelectScheduleParameterInfoWindow(), mainWindow, false);
        }

        public void ShowWarning(object model, Window mainWindow = null)
        {
            ShowDialog<ZenvatroMessageWindow>(model, ResizeMode.NoResize, mainWindow);
        }

        public void ShowDialog(object model, Window mainWindow = null)
        {
            ShowDialog<ZenvatroMessageWindow>(model, ResizeMode.NoResize, mainWindow);
        }

        public void ShowDialog(object viewModel, ResizeMode resizeMode = ResizeMode.CanResize, Window mainWindow = null)
        {
            ShowDialog<ZenvatroMessageWindow>(viewModel, resizeMode, mainWindow);
        }

        /// <summary>
        /// Shows the window over its owner, which is dimmed meanwhile when <paramref name="darkBackground"/> is set.
        /// </summary>
        public void ShowDialogWindow(Window dialogWindow, Window mainWindow = null, bool darkBackground = true)
        {
            // The owner's own opacity is saved so the finally restores that value rather than 1;
            // without an owner nothing is dimmed or restored.
            var opacity = mainWindow?.Opacity ?? 1;
            if (darkBackground && mainWindow != null)
                mainWindow.Opacity = 0.5;
            try
            {
                Show(dialogWindow, mainWindow);
            }
            finally
            {
                if (mainWindow != null)
                    mainWindow.Opacity = opacity;
            }
        }

        public static void ShowDialogWindow(Window dialogWindow, ResizeMode resizeMode, Window mainWindow)
        {
            dialogWindow.ResizeMode = resizeMode;
            new ViewService().ShowDialogWindow(dialogWindow, mainWindow);
        }

        public void CloseWindowByModel(object model)
        {
            Window window;
            // The match is by reference on DataContext; if two open windows share one model, the
            // one added first is closed. The window is closed after the lock is released.
            lock (OpenWindows)
                window = OpenWindows.FirstOrDefault(w => ReferenceEquals(w.DataContext, model));
            window?.Close();
        }

        public static bool? ShowDialog<TWindow>(object model, ResizeMode resizeMode = ResizeMode.CanResize, Window owner = null)
            where TWindow : Window, new()
        {
            return Show(new TWindow { DataContext = model, ResizeMode = resizeMode }, owner);
        }

        private static bool? Show(Window window, Window owner)
        {
            // An owner that is not loaded is not set, and the dialog then opens without an owner.
            if (owner != null && owner.IsLoaded)
                window.Owner = owner;
            lock (OpenWindows)
                OpenWindows.Add(window);
            try
            {
                // ShowDialog blocks until the window closes, so the window is listed exactly while
                // it is open; the result is its DialogResult.
                return window.ShowDialog();
            }
            finally
            {
                lock (OpenWindows)
                    OpenWindows.Remove(window);
            }
        }
    }
}
