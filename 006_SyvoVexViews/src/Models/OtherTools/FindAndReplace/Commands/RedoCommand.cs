/*
 * Reapplies the most recently undone find-and-replace run. Execute moves one ReplaceCommandLog
 * from the redo stack to the undo stack, rewrites each matched parameter value in its own
 * transaction, and raises MatchesChanged with the matches written. PropertyChanged on Args is
 * relayed as CanExecuteChanged so bound controls re-query CanExecute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models.FindAndReplace;
using SyvoVex.Services;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace.Commands
{
    public class RedoCommand : ICommand, IDisposable
    {
        public event EventHandler CanExecuteChanged;
        public event EventHandler<IEnumerable<ParameterValueMatch>> MatchesChanged;

        private IUndoRedoCommandArgs _args;
        /// <summary>
        /// Unhooks the old args before hooking the new one, so only the current args drives
        /// CanExecuteChanged, then raises it once for the new stacks.
        /// </summary>
        public IUndoRedoCommandArgs Args
        {
            get => _args;
            set
            {
                if(Args != null)
                    Args.PropertyChanged -= OnModelChanged;

                _args = value;
                _args.PropertyChanged += OnModelChanged;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return Args?.RedoReplaceCommandLogs != null && Args.RedoReplaceCommandLogs.Count > 0;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;

            // The log changes stacks before any write, so it reaches the undo stack even if some
            // or all writes fail.
            ReplaceCommandLog log = Args.RedoReplaceCommandLogs.Pop();
            Args.UndoReplaceCommandLogs.Push(log);

            List<ParameterValueMatch> matches = new List<ParameterValueMatch>();
            // A value may hold several matches (each shown once a view): each is replaced once, the last first, in the value as it stands.
            foreach (ParameterValueMatch match in log.Matches.GroupBy(m => (m.ElementIdIntegerValue, m.ParameterIdIntegerValue, m.StartIndex)).Select(g => g.First()).OrderByDescending(m => m.StartIndex))
            {
                // The parameter is looked up afresh by element and parameter id; when none is
                // found, the match is skipped and not reported.
                Parameter p = ParameterService
                    .GetAllParameters(log.Doc, match.ElementIdIntegerValue)
                    .FirstOrDefault(x => RevitApiHelper.GetIntValue(x.Id) == match.ParameterIdIntegerValue);

                string ctx = p == null ? match.Context : p.AsString();
                // For "Wall A-A" with matches at 7 and 5, Match "A" and ReplaceText "B", the first
                // pass gives "Wall A-B" and the second "Wall B-B", since index 5 still points at
                // the same character.
                string before = ctx.Substring(0, match.StartIndex);
                string after = ctx.Substring(match.StartIndex + match.Match.Length);
                string value = before + log.ReplaceText + after;

                if (p != null)
                {
                    // A failed write is logged and rolled back, drops out of the reported list,
                    // and the loop goes on with the next match.
                    using (Transaction t = new Transaction(log.Doc, "Redo command."))
                    {
                        try
                        {

                            t.Start();
                            p.Set(value);
                            t.Commit();
                            matches.Add(match);
                        }
                        catch (Exception e)
                        {
                            LoggerService.LogException(e);
                            t.RollBack();
                        }
                    }
                }
            }

            // Raised even when nothing was written, with an empty list.
            MatchesChanged?.Invoke(this, matches);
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
