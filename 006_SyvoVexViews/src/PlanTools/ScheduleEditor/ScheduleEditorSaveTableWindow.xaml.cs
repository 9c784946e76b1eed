/*
 * Hosts the save-table step in a window. Once the native window source exists, OnSourceInitialized
 * applies the shared frame through WindowFrameHelper and keeps the window topmost.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SyvoVex.Views.Common;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// Interaction logic for ScheduleEditorSaveTableWindow.xaml
/// </summary>
public partial class ScheduleEditorSaveTableWindow : Window
{
   #region Methods

   #region Protected

   protected override void OnSourceInitialized(EventArgs e)
   {
      // The base call runs first so the SourceInitialized event still reaches its subscribers.
      base.OnSourceInitialized(e);
      WindowFrameHelper.CreateFrameToWindow(this, setTopMost: true);
   }

   #endregion

   #endregion

   #region Constructors

   public ScheduleEditorSaveTableWindow()
   {
      InitializeComponent();
   }

   #endregion
}
