/*
 * Reverses the most recent find-and-replace run recorded in Args. Execute moves one
 * ReplaceCommandLog from the undo stack onto the redo stack, writes each match's stored Context
 * back into its parameter with one transaction per match, and raises MatchesChanged with the
 * matches restored. PropertyChanged on Args is relayed as CanExecuteChanged so bound controls
 * re-query CanExecute.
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
    public class UndoCommand : ICommand, IDisposable
    {
        public event EventHandler CanExecuteChanged;
        public event EventHandler<IEnumerable<ParameterValueMatch>> MatchesChanged;

        private IUndoRedoCommandArgs _args;
        public IUndoRedoCommandArgs Args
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
            return Args?.UndoReplaceCommandLogs != null && Args.UndoReplaceCommandLogs.Count > 0;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;

            // The log moves to the redo stack before any write, so a redo is offered even when
            // some restores fail.
            ReplaceCommandLog log = Args.UndoReplaceCommandLogs.Pop();
            Args.RedoReplaceCommandLogs.Push(log);

            List<ParameterValueMatch> matches = new List<ParameterValueMatch>();
            // Matches are not grouped here: each writes back its own stored Context, the whole
            // text the match was found in, replacing the value outright rather than splicing.
            foreach (ParameterValueMatch match in log.Matches)
            {
                Parameter p = ParameterService
                    .GetAllParameters(log.Doc, match.ElementIdIntegerValue)
                    .FirstOrDefault(x => RevitApiHelper.GetIntValue(x.Id) == match.ParameterIdIntegerValue);

                if (p != null)
                {
                    using (Transaction t = new Transaction(log.Doc, "Undo command."))
                    {
                        try
                        {
                            t.Start();
                            p.Set(match.Context);
                            t.Commit();
                            matches.Add(match);
                        }
                        catch (Exception e)
                        {
                            // A failed restore is logged, rolled back and left out of the reported
                            // matches, and the loop continues with the next match.
                            LoggerService.LogException(e);
                            t.RollBack();
                        }
                    }
                }
            }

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
