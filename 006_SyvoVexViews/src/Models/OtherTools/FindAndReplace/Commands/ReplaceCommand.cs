/*
 * Writes the replacement text into the one parameter behind the currently selected match, inside a
 * single Revit transaction, and raises MatchReplaced only if that write committed. Args supplies
 * the document, the selected match and the replacement text, and its PropertyChanged events are
 * relayed as CanExecuteChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models.FindAndReplace;
using SyvoVex.Services;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace.Commands
{
    public class ReplaceCommand : ICommand, IDisposable
    {
        public event EventHandler CanExecuteChanged;
        public event EventHandler<ParameterValueMatch> MatchReplaced;

        private IReplaceCommandArgs _args;
        public IReplaceCommandArgs Args
        {
            get => _args;
            set
            {
                if (Args != null)
                    Args.PropertyChanged -= OnModelChanged;

                _args = value;
                _args.PropertyChanged += OnModelChanged;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            // Enabled only when a document and a selected match are both present.
            return Args?.Doc != null && Args.SelectedMatch != null;
        }

        public void Execute(object parameter)
        {
            ParameterValueMatch match = null;
            ParameterValueMatch m = Args.SelectedMatch;

            Parameter p = ParameterService
                .GetAllParameters(Args.Doc, m.ElementIdIntegerValue)
                .FirstOrDefault(x => RevitApiHelper.GetIntValue(x.Id) == m.ParameterIdIntegerValue);

            // The new value is built from the text stored with the match, not the parameter's
            // current value: Context "Door 12", StartIndex 5, Match "12" and ReplaceText "14" give
            // "Door 14".
            string ctx = m.Context;
            string before = ctx.Substring(0, m.StartIndex);
            string after = ctx.Substring(m.StartIndex + m.Match.Length);
            string value = before + Args.ReplaceText + after;

            // When no parameter matches the ids, no transaction starts and no event is raised.
            if (p != null)
            {
                using (Transaction t = new Transaction(Args.Doc, "Replace value."))
                {
                    try
                    {
                        t.Start();
                        p.Set(value);
                        t.Commit();
                        match = m;
                    }
                    catch (Exception e)
                    {
                        // A failed write is logged and rolled back; match stays null, so
                        // MatchReplaced is not raised.
                        LoggerService.LogException(e);
                        t.RollBack();
                    }
                }
            }


            if (match != null)
            {
                MatchReplaced?.Invoke(this, match);
            }

        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs args)
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }


        public void Dispose()
        {
            if (Args != null)
                Args.PropertyChanged -= OnModelChanged;
        }
    }
}
