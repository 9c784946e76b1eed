/*
 * Wraps a search function as an ICommand: Execute runs the search only when the supplied predicate
 * allows it and passes the results to MatchesFound. The owner must call RaiseCanExecuteChanged
 * when the predicate's inputs change, since nothing here watches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyvoVex.Models.FindAndReplace;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace.Commands
{
    /// <summary>Runs a search and tells what it found (Find: the next match; Find All: every match).</summary>
    public class FindCommand : ICommand
    {
        private readonly Func<IEnumerable<ParameterValueMatch>> _find;
        private readonly Func<bool> _canExecute;

        public event EventHandler CanExecuteChanged;
        public event EventHandler<IEnumerable<ParameterValueMatch>> MatchesFound;

        public FindCommand(Func<IEnumerable<ParameterValueMatch>> find, Func<bool> canExecute)
        {
            _find = find;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute();

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            // ToList runs the search once, so handlers get a fixed list rather than a query that
            // would search again on each enumeration.
            List<ParameterValueMatch> matches = _find().ToList();
            MatchesFound?.Invoke(this, matches);
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
