/*
 * Lets Closing handlers see the progress window and veto cancellation through AbortClosing.
 */
using System;
using System.Windows;

namespace SyvoVex.Views.Models.Common
{
    public class GenericProcessingViewEventArgs : EventArgs
    {
        public Window ProgressWindow { get; set; }
        public bool AbortClosing { get; set; }
    }
}
