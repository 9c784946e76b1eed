/*
 * Spell-checks the writable, non-blank string parameter values of the elements (not types) of the
 * given categories. Each value becomes one result, at its first word that is neither known nor
 * ignored, and the user is walked through the results. Ignore, Add and Change check the rest of
 * each affected value again and insert any new result right after the current one. MoveNext then
 * picks the next result still open, wrapping around to the start. Each value is written in its own
 * Revit transaction. A successful Change pushes a log onto the undo stack and clears the redo
 * stack. Undo restores the previous texts and removes the results built on them; Redo writes the
 * edits again and puts those results back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using SyvoVex.Models.SpellCheck;
using SyvoVex.Models.Tools.OtherTools;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.OtherTools.SpellCheck;

namespace SyvoVex.Views.Models.OtherTools.SpellChecker;

/// <summary>
/// Spell Check: checks the words of the text parameter values of the chosen categories' elements, one
/// result a value, and lets the user ignore a word, add it to the custom dictionary, or correct the value
/// (one or all values with the same word), with undo and redo of the corrections.
/// </summary>
public class SpellCheckViewModel : INotifyPropertyChanged
{
    private readonly Document _doc;
    private readonly IEnumerable<int> _categoryIds;
    private readonly SpellCheckDictionary _dictionary;
    private readonly SpellCheckSurface _surface;
    /// <summary>
    /// The comparison ignores case, so ignoring "Colour" also skips "colour".
    /// </summary>
    private readonly HashSet<string> _ignoredWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    private readonly Stack<SpellCheckChangeLog> _undo = new Stack<SpellCheckChangeLog>();
    private readonly Stack<SpellCheckChangeLog> _redo = new Stack<SpellCheckChangeLog>();
    private SpellCheckResultItem _currentSpellCheckItem;
    private string _selectedSuggestion;

    public event PropertyChangedEventHandler PropertyChanged;

    public SpellCheckViewModel(Document doc, IEnumerable<int> categoryIds, SpellCheckDictionary dictionary)
    {
        _doc = doc;
        _categoryIds = categoryIds.ToList();
        _dictionary = dictionary;
        // The surface checks against the same dictionary that Add writes to.
        _surface = new SpellCheckSurface(dictionary);
        RunCommand = new Command(_ => Run());
        // Ignore skips only the current result. Ignore All and Add record the word so that Check
        // skips it in every value.
        IgnoreCommand = new Command(_ => Ignore(new List<SpellCheckResultItem> { CurrentSpellCheckItem }), _ => CurrentSpellCheckItem != null);
        IgnoreAllCommand = new Command(_ => IgnoreWord(CurrentSpellCheckItem.SpellErrorWord.Word), _ => CurrentSpellCheckItem != null);
        AddCommand = new Command(_ =>
        {
            // The word is also ignored for this session, so results already found for it are
            // settled without a new Run.
            _dictionary.AddWord(CurrentSpellCheckItem.SpellErrorWord.Word);
            IgnoreWord(CurrentSpellCheckItem.SpellErrorWord.Word);
        }, _ => CurrentSpellCheckItem != null);
        ChangeCommand = new Command(_ => Change(false), _ => CurrentSpellCheckItem != null);
        ChangeAllCommand = new Command(_ => Change(true), _ => CurrentSpellCheckItem != null);
        UndoCommand = new Command(_ => Undo(), _ => _undo.Count > 0);
        RedoCommand = new Command(_ => Redo(), _ => _redo.Count > 0);
        EditDictionaryCommand = new Command(_ =>
        {
            // An empty file is created first, so the process always has a file to open.
            if (!File.Exists(_dictionary.CustomDictionaryPath)) File.WriteAllText(_dictionary.CustomDictionaryPath, string.Empty);
            ProcessHelper.StartProcess(_dictionary.CustomDictionaryPath);
        });
        // IsCancelled tells the caller to discard the changes; Done only closes the window.
        CancelCommand = new Command(_ => { IsCancelled = true; CurrentWindow?.Close(); });
        DoneCommand = new Command(_ => CurrentWindow?.Close());
    }

    public Dispatcher WindowDispatcher { get; set; }
    public Window CurrentWindow { get; set; }
    public bool ForceUppercase { get; set; }

    /// <summary>Set by Cancel: the command discards the corrections.</summary>
    public bool IsCancelled { get; private set; }

    public List<SpellCheckResultItem> SpellCheckItems { get; private set; } = new List<SpellCheckResultItem>();

    public SpellCheckResultItem CurrentSpellCheckItem
    {
        get => _currentSpellCheckItem;
        // A suggestion picked for the previous result is not carried over to the new one.
        set { _currentSpellCheckItem = value; _selectedSuggestion = null; OnPropertyChanged(nameof(CurrentSpellCheckItem)); OnPropertyChanged(nameof(Suggestions)); }
    }

    /// <summary>The suggestions for the current result's misspelled word.</summary>
    public List<string> Suggestions => CurrentSpellCheckItem == null ? new List<string>()
        : new SpellCheckResultItem(_surface) { Text = CurrentSpellCheckItem.SpellErrorWord.Word, IgnoreUpperCase = true }.Suggestions;

    /// <summary>A suggestion picked: the value with the misspelled word replaced by it becomes the text to change to.</summary>
    public string SelectedSuggestion
    {
        get => _selectedSuggestion;
        set
        {
            _selectedSuggestion = value;
            // For "Concret wall" with the error at index 0, length 7, the suggestion "Concrete"
            // gives the EditedText "Concrete wall".
            if (value != null && CurrentSpellCheckItem != null)
                CurrentSpellCheckItem.EditedText = ReplaceWord(CurrentSpellCheckItem, value);
            OnPropertyChanged(nameof(SelectedSuggestion));
        }
    }

    public ICommand RunCommand { get; }
    public ICommand IgnoreCommand { get; }
    public ICommand IgnoreAllCommand { get; }
    public ICommand AddCommand { get; }
    public ICommand ChangeCommand { get; }
    public ICommand ChangeAllCommand { get; }
    public ICommand UndoCommand { get; }
    public ICommand RedoCommand { get; }
    public ICommand EditDictionaryCommand { get; }
    public ICommand CancelCommand { get; }
    public ICommand DoneCommand { get; }

    /// <summary>Checks the text values of the elements of the categories.</summary>
    public void Run()
    {
        var items = new List<SpellCheckResultItem>();
        foreach (var categoryId in _categoryIds)
        {
            foreach (var element in new FilteredElementCollector(_doc).OfCategoryId(new ElementId(categoryId)).WhereElementIsNotElementType())
            {
                foreach (Parameter parameter in element.Parameters)
                {
                    // Read-only values cannot be corrected and blank ones have no words, so both
                    // are skipped.
                    if (parameter.StorageType == StorageType.String && !parameter.IsReadOnly && !string.IsNullOrWhiteSpace(parameter.AsString()))
                    {
                        var item = Check(parameter, parameter.AsString());
                        if (item != null) items.Add(item);
                    }
                }
            }
        }
        LoggerService.LogInfo($"SpellCheck: {items.Count} value(s) with spelling errors");
        // Earlier results are replaced. Ignored words are kept across runs, because _ignoredWords
        // is never emptied.
        SpellCheckItems = items;
        OnPropertyChanged(nameof(SpellCheckItems));
        // This is null when no value has an error, which disables every command that needs a
        // current result.
        CurrentSpellCheckItem = items.FirstOrDefault();
    }

    /// <summary>A result for the value when it holds a word neither known nor ignored (from index from on), else null.</summary>
    private SpellCheckResultItem Check(Parameter parameter, string text, int from = 0)
    {
        // Text, TextToCheck and EditedText all start as the value, so ReplaceWord and later edits
        // work on the stored value.
        var item = new SpellCheckResultItem(_surface) { Text = text, TextToCheck = text, EditedText = text, ParameterToEdit = parameter, IgnoreUpperCase = true };
        // The item is dropped when it reports neither suggestions nor errors.
        if (!item.Suggestions.Any() && !item.HasSpellingErrors) return null;
        // This finds the first error starting at or after from whose word is not ignored. For "teh
        // cat teh", after Ignore on the first error (start 0, length 3), from = 3 finds the second
        // "teh" at 8. With no such error the default tuple has a null word.
        var (word, start, length) = item.SpellingErrors.FirstOrDefault(e => e.Item2 >= from && !_ignoredWords.Contains(e.Item1));
        if (word == null) return null;
        // The word is cut from the text by start and length, so it keeps the casing the value has.
        item.SpellErrorWord = item.Error = new SpellErrorWord { Word = text.Substring(start, length), StartIndex = start, Length = length };
        return item;
    }

    private static string ReplaceWord(SpellCheckResultItem item, string replacement)
    {
        // The text before the error, then the replacement, then the text after it. The positions
        // must come from this same Text.
        return item.Text.Substring(0, item.SpellErrorWord.StartIndex) + replacement + item.Text.Substring(item.SpellErrorWord.StartIndex + item.SpellErrorWord.Length);
    }

    private void IgnoreWord(string word)
    {
        _ignoredWords.Add(word);
        // Every open result with the same word, compared without case, is ignored at once.
        Ignore(SpellCheckItems.Where(i => i.IsChangeEnabled && string.Equals(i.SpellErrorWord.Word, word, StringComparison.OrdinalIgnoreCase)).ToList());
    }

    /// <summary>Ignores the results' words; the rest of each value is checked next.</summary>
    private void Ignore(List<SpellCheckResultItem> items)
    {
        items.ForEach(i => i.Ignored = true);
        // Each value is checked again past the ignored word, so a later misspelling in it gets its
        // own result.
        CheckNext(items.Select(i => Check(i.ParameterToEdit, i.Text, i.SpellErrorWord.StartIndex + i.SpellErrorWord.Length)));
    }

    /// <summary>Values dealt with may still hold other misspelled words: they are checked next.</summary>
    private void CheckNext(IEnumerable<SpellCheckResultItem> results)
    {
        // New results go right after the current one, so they are dealt with next. Values with
        // nothing left give null and are dropped. If the current result is not in the list,
        // IndexOf gives -1 and they are inserted at the start.
        SpellCheckItems.InsertRange(SpellCheckItems.IndexOf(CurrentSpellCheckItem) + 1, results.Where(i => i != null).ToList());
        MoveNext();
    }

    /// <summary>Writes the text to change to into the value (and, for all, the same correction into every value with the same word).</summary>
    private void Change(bool all)
    {
        var current = CurrentSpellCheckItem;
        var changes = new List<SpellCheckResultItem> { current };
        // Without a picked suggestion, Change All writes only the current value, just like Change.
        if (all && SelectedSuggestion != null)
        {
            // Here the word is compared with case, unlike in IgnoreWord.
            foreach (var item in SpellCheckItems.Where(i => i != current && i.IsChangeEnabled && i.SpellErrorWord.Word == current.SpellErrorWord.Word))
            {
                item.EditedText = ReplaceWord(item, SelectedSuggestion);
                changes.Add(item);
            }
        }
        // Values that failed to write are dropped. When none succeeded, nothing is logged and the
        // selection stays.
        changes = changes.Where(i => SetValue(i, i.EditedText)).ToList();
        if (changes.Count == 0) return;
        foreach (var item in changes)
        {
            // PreviousText keeps the value from before the change, for Undo.
            item.PreviousText = item.Text;
            item.Changed = true;
        }
        // The position of the current result is kept so that Undo can return to it and Redo can
        // re-insert after it.
        _undo.Push(new SpellCheckChangeLog { ElementIndex = SpellCheckItems.IndexOf(current), Changes = changes });
        _redo.Clear();
        // Changed values are checked again from the start, against their new text.
        CheckNext(changes.Select(i => Check(i.ParameterToEdit, i.EditedText)));
    }

    private void Undo()
    {
        var log = _undo.Pop();
        // Only values written back successfully are marked unchanged.
        foreach (var item in log.Changes.Where(i => SetValue(i, i.PreviousText)))
            item.Changed = false;
        // The results built on the undone values are taken out until Redo.
        log.FollowUps = SpellCheckItems.Where(i => !log.Changes.Contains(i) && log.Changes.Any(c => c.ParameterToEdit == i.ParameterToEdit && c.EditedText == i.Text)).ToList();
        SpellCheckItems.RemoveAll(log.FollowUps.Contains);
        _redo.Push(log);
        // This goes back to the result that was current at the Change. It relies on the positions
        // up to that index being the same as when the log was made.
        CurrentSpellCheckItem = SpellCheckItems[log.ElementIndex];
    }

    private void Redo()
    {
        var log = _redo.Pop();
        foreach (var item in log.Changes.Where(i => SetValue(i, i.EditedText)))
            item.Changed = true;
        _undo.Push(log);
        // The removed results return right after the logged position, before the move to the next
        // open result.
        SpellCheckItems.InsertRange(log.ElementIndex + 1, log.FollowUps);
        MoveNext();
    }

    private bool SetValue(SpellCheckResultItem item, string value)
    {
        // A Revit parameter can only be set inside a transaction. One transaction per value lets a
        // failure roll back that value alone.
        using (var transaction = new Transaction(_doc, "Spell check change"))
        {
            try
            {
                transaction.Start();
                item.ParameterToEdit.Set(value);
                transaction.Commit();
                return true;
            }
            catch (Exception e)
            {
                LoggerService.LogException(e);
                transaction.RollBack();
                return false;
            }
        }
    }

    /// <summary>The next result still to be dealt with, from the current one on (null when none is left).</summary>
    private void MoveNext()
    {
        // Max(0, …) makes a current result that is null or no longer in the list start the search
        // at the beginning.
        var index = Math.Max(0, SpellCheckItems.IndexOf(CurrentSpellCheckItem));
        // The list is rotated to start at the current result. With 5 results and the current one
        // at index 3, the order is 3, 4, 0, 1, 2. The first open result is picked, or null when
        // none is left.
        CurrentSpellCheckItem = SpellCheckItems.Skip(index).Concat(SpellCheckItems.Take(index)).FirstOrDefault(i => i.IsChangeEnabled);
    }

    private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
