/*
 * Searches the text values of the applied category/parameter pairs for FindText, lets the replace
 * commands act on the matches, and keeps undo and redo logs of the replacements. The
 * category/parameter control's Apply sets the pairs and empties the results. Find and Find All
 * rebuild the match list through FindMatches, which turns FindText into a regex, asks
 * ParameterService for the matches of each category, then filters them by parameter name and
 * search scope. The replace commands take this object as their arguments and report back through
 * events. Each non-empty replacement pushes a log onto the undo stack, empties the redo stack and
 * searches again. The undo and redo commands work on the same two stacks and only signal a change,
 * which also triggers a new search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Models.FindAndReplace;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.OtherTools.FindAndReplace.Commands;

namespace SyvoVex.Views.Models.OtherTools.FindAndReplace
{
    /// <summary>
    /// Find &amp; Replace: finds the text in the values of the applied categories' parameters (within the
    /// search scope), replaces one match or all, and undoes or redoes the replacements.
    /// </summary>
    public class FindAndReplaceViewModel : IReplaceCommandArgs, IUndoRedoCommandArgs
    {
        /// <summary>
        /// A pair holding this value lets matches of any parameter of its category through the name
        /// filter in FindMatches.
        /// </summary>
        private const string AllParameters = "All parameters";

        /// <summary>
        /// The pairs from the last Apply. CanFind stays false while this list is empty, so nothing
        /// can be searched before an Apply.
        /// </summary>
        private List<CategoryParameterPair> _appliedPairs = new List<CategoryParameterPair>();
        private List<ParameterValueMatch> _matches = new List<ParameterValueMatch>();
        private ParameterValueMatch _selectedMatch;
        private string _findText;
        private string _replaceText;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler CloseRequested;

        public FindAndReplaceViewModel(Document doc)
        {
            Doc = doc;
            // Find All fills the list with every match and leaves the selection as it is. Find
            // goes through FindNext, which also moves the selection.
            FindAllCommand = new FindCommand(() => Matches = FindMatches().ToList(), CanFind);
            FindCommand = new FindCommand(FindNext, CanFind);
            ReplaceCommand = new ReplaceCommand { Args = this };
            ReplaceAllCommand = new ReplaceAllCommand { Args = this };
            UndoCommand = new UndoCommand { Args = this };
            RedoCommand = new RedoCommand { Args = this };
            // Replacements are logged only when the commands report them back. The single match is
            // wrapped in an array so both commands share OnReplaced.
            ReplaceCommand.MatchReplaced += (_, match) => OnReplaced(new[] { match });
            ReplaceAllCommand.MatchesReplaced += (_, matches) => OnReplaced(matches);
            // The undo and redo commands change the stacks themselves. Here they only cause a new
            // search.
            UndoCommand.MatchesChanged += (_, _) => Refresh();
            RedoCommand.MatchesChanged += (_, _) => Refresh();
            CloseCommand = new Command(_ => CloseRequested?.Invoke(this, EventArgs.Empty));
        }

        public Document Doc { get; }
        public FindCommand FindCommand { get; }
        public FindCommand FindAllCommand { get; }
        public ReplaceCommand ReplaceCommand { get; }
        public ReplaceAllCommand ReplaceAllCommand { get; }
        public UndoCommand UndoCommand { get; }
        public RedoCommand RedoCommand { get; }
        public ICommand CloseCommand { get; }

        public CategoryParameterControlViewModel CategoryParameterControlModel { get; set; }

        public Stack<ReplaceCommandLog> UndoReplaceCommandLogs { get; } = new Stack<ReplaceCommandLog>();
        public Stack<ReplaceCommandLog> RedoReplaceCommandLogs { get; } = new Stack<ReplaceCommandLog>();

        /// <summary>Set when the user closes discarding the changes: the command rolls them back.</summary>
        public bool NeedUndo { get; set; }

        public bool ForceUppercase { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public SearchScope SearchScope { get; set; } = SearchScope.Project;

        /// <summary>The elements selected in Revit, searched in the Selection scope.</summary>
        public ICollection<ElementId> SelectedElementIds { get; set; } = new List<ElementId>();

        public string FindText
        {
            get => _findText;
            // CanFind depends on FindText, so both Find buttons are told to check it again on
            // every change.
            set { _findText = value; OnPropertyChanged(nameof(FindText)); FindCommand.RaiseCanExecuteChanged(); FindAllCommand.RaiseCanExecuteChanged(); }
        }

        public string ReplaceText
        {
            get => _replaceText;
            set { _replaceText = value; OnPropertyChanged(nameof(ReplaceText)); }
        }

        public IEnumerable<ParameterValueMatch> Matches
        {
            get => _matches;
            // The value is stored as a list so that FindNext can index and search it. A lazy query
            // given here runs once, at this point.
            private set { _matches = value.ToList(); OnPropertyChanged(nameof(Matches)); }
        }

        public ParameterValueMatch SelectedMatch
        {
            get => _selectedMatch;
            set { _selectedMatch = value; OnPropertyChanged(nameof(SelectedMatch)); }
        }

        /// <summary>The category/parameter control's Apply: search in the pairs it holds.</summary>
        public void CategoriesAppliedHandler()
        {
            // Results found for the previous pairs are emptied, since they may belong to pairs
            // that are no longer applied.
            _appliedPairs = CategoryParameterControlModel.GetCategoryParameterPairs();
            Clear();
        }

        /// <summary>The category/parameter control's Clear All.</summary>
        public void RemoveAppliedHandler()
        {
            _appliedPairs = new List<CategoryParameterPair>();
            Clear();
        }

        private bool CanFind() => !string.IsNullOrEmpty(FindText) && _appliedPairs.Any();

        /// <summary>Finds the matches and selects the one after the selected match (from the first again at the end).</summary>
        private IEnumerable<ParameterValueMatch> FindNext()
        {
            var comparer = new ParameterValueMatchComparer();
            Matches = FindMatches();
            // The list was just rebuilt with new objects, so the selected match is looked up by
            // the comparer rather than by reference. The index is -1 when nothing is selected or
            // the match is gone.
            int index = _selectedMatch == null ? -1 : _matches.FindIndex(m => comparer.Equals(m, _selectedMatch));
            // With 3 matches and the selection at index 2, (2 + 1) % 3 = 0 wraps around to the
            // first match. With index -1 the first match is picked.
            SelectedMatch = _matches.Count == 0 ? null : _matches[(index + 1) % _matches.Count];
            return SelectedMatch == null ? Enumerable.Empty<ParameterValueMatch>() : new[] { SelectedMatch };
        }

        /// <summary>The matches of FindText (case, whole word) in the applied parameters of the applied categories, within the scope.</summary>
        public IEnumerable<ParameterValueMatch> FindMatches()
        {
            if (!CanFind()) return Enumerable.Empty<ParameterValueMatch>();

            // Escaping makes characters such as "." or "*" in FindText match literally.
            string pattern = Regex.Escape(FindText);
            // Lookarounds are used instead of \b so that texts ending in a non-word character
            // still work. For example, "A-1" is found in "Room A-1" but not in "A-12", because the
            // "2" after it is a word character.
            if (MatchWholeWord) pattern = $@"(?<!\w){pattern}(?!\w)";
            // The inline (?i) option makes the whole pattern case-insensitive.
            if (!MatchCase) pattern = "(?i)" + pattern;

            // With no active view the id is -1, and that is what each match's view id is compared
            // against in the View scope.
            int activeViewId = Doc.ActiveView == null ? -1 : RevitApiHelper.GetIntValue(Doc.ActiveView.Id);
            // The ids are converted to integers once, into a set, so the Selection-scope test is a
            // hash lookup per match.
            var selected = new HashSet<int>(SelectedElementIds.Select(id => RevitApiHelper.GetIntValue(id)));

            var result = new List<ParameterValueMatch>();
            // Grouping by category queries ParameterService once per category, even when several
            // of its parameters were applied. The group's parameter names then filter that
            // category's matches.
            foreach (var category in _appliedPairs.GroupBy(p => p.SelectedCategory.Id))
            {
                var parameters = category.Select(p => p.SelectedParameter).ToList();
                result.AddRange(ParameterService.FindParameterValueMatches(Doc, category.Key, pattern).Where(m =>
                    (parameters.Contains(AllParameters) || parameters.Contains(ParameterName(m)))
                    && (SearchScope == SearchScope.Project
                        || SearchScope == SearchScope.View && m.ViewIdIntegerValue == activeViewId
                        || SearchScope == SearchScope.Selection && selected.Contains(m.ElementIdIntegerValue))));
            }
            return result;
        }

        private string ParameterName(ParameterValueMatch match)
        {
            // The parameter name is found by matching the integer id against the element's
            // parameters. The result is null when none matches, and null passes the filter only
            // through AllParameters.
            return ParameterService.GetAllParameters(Doc, match.ElementIdIntegerValue)
                .FirstOrDefault(p => RevitApiHelper.GetIntValue(p.Id) == match.ParameterIdIntegerValue)?.Definition.Name;
        }

        private void OnReplaced(IEnumerable<ParameterValueMatch> matches)
        {
            // An empty replacement leaves both stacks untouched, so Undo never receives an empty
            // log.
            if (!matches.Any()) return;
            // The log keeps the ReplaceText in use and a copy of the matches that were replaced.
            UndoReplaceCommandLogs.Push(new ReplaceCommandLog { Doc = Doc, ReplaceText = ReplaceText, Matches = matches.ToList() });
            // Any earlier redo history no longer fits the new values, so it is dropped.
            RedoReplaceCommandLogs.Clear();
            Refresh();
        }

        /// <summary>The values changed: find again.</summary>
        private void Refresh()
        {
            // The old selection may no longer be among the matches, so it is cleared.
            Matches = FindMatches();
            SelectedMatch = null;
            // The stacks change in place, without a setter, so these notifications make anything
            // bound to them read them again.
            OnPropertyChanged(nameof(UndoReplaceCommandLogs));
            OnPropertyChanged(nameof(RedoReplaceCommandLogs));
        }

        private void Clear()
        {
            Matches = Enumerable.Empty<ParameterValueMatch>();
            SelectedMatch = null;
            // The applied pairs may have changed, so both Find buttons check CanFind again.
            FindCommand.RaiseCanExecuteChanged();
            FindAllCommand.RaiseCanExecuteChanged();
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
