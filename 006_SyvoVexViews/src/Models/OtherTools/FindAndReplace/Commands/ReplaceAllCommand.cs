/*
 * Replaces every current match in the model with the replacement text held by Args, writing each
 * parameter value in its own Revit transaction. The command listens to Args for changes to
 * re-raise CanExecuteChanged, and Dispose removes that handler. MatchesReplaced receives only the
 * matches whose values were written.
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
    public class ReplaceAllCommand : ICommand, IDisposable
    {
        public event EventHandler CanExecuteChanged;
        public event EventHandler<IEnumerable<ParameterValueMatch>> MatchesReplaced;

        /// <summary>How many matches there were when Replace All ran.</summary>
        public int InitialMatchesCount { get; private set; }

        private IReplaceCommandArgs _args;
        public IReplaceCommandArgs Args
        {
            get => _args;
            set
            {
                // The handler moves from the old Args to the new one, so only the current Args can
                // change the command's enabled state.
                if (Args != null)
                    Args.PropertyChanged -= OnModelChanged;

                _args = value;
                _args.PropertyChanged += OnModelChanged;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            // Enabled only with a document and at least one match.
            return Args?.Doc != null && Args.Matches != null && Args.Matches.Any();
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;

            List<ParameterValueMatch> all = Args.Matches.ToList();
            // Counts every match, duplicates from several views included, before any are replaced.
            InitialMatchesCount = all.Count;
            List<ParameterValueMatch> replaced = new List<ParameterValueMatch>();

            // A value may hold several matches (and a match shows once for every view showing its element):
            // each value is written once, its matches replaced from the last to the first.
            foreach (IGrouping<(int, int), ParameterValueMatch> value in all.GroupBy(m => (m.ElementIdIntegerValue, m.ParameterIdIntegerValue)))
            {
                ParameterValueMatch first = value.First();
                Parameter p = ParameterService
                    .GetAllParameters(Args.Doc, first.ElementIdIntegerValue)
                    .FirstOrDefault(x => RevitApiHelper.GetIntValue(x.Id) == first.ParameterIdIntegerValue);
                // A value that no longer equals the text it was searched in is skipped, since its
                // stored start indexes would no longer fit that text.
                if (p == null || p.AsString() != first.Context) continue;

                string text = first.Context;
                // Duplicates at one start index are dropped, then replacing from the end keeps
                // earlier indexes valid: in "a-b-a" with "a" at 0 and 4 and replacement "xy",
                // index 4 gives "a-b-xy" and then index 0 gives "xy-b-xy".
                foreach (ParameterValueMatch m in value.GroupBy(m => m.StartIndex).Select(g => g.First()).OrderByDescending(m => m.StartIndex))
                {
                    text = text.Substring(0, m.StartIndex) + Args.ReplaceText + text.Substring(m.StartIndex + m.Match.Length);
                }

                using (Transaction t = new Transaction(Args.Doc, "Replace all values."))
                {
                    try
                    {
                        t.Start();
                        p.Set(text);
                        t.Commit();
                        // Matches count as replaced only after the commit; a failed write is
                        // logged, rolled back and left out of the reported list.
                        replaced.AddRange(value);
                    }
                    catch (Exception e)
                    {
                        LoggerService.LogException(e);
                        t.RollBack();
                    }
                }
            }

            MatchesReplaced?.Invoke(this, replaced);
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
