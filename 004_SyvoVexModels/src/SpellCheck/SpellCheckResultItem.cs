/*
 * Holds one spell-check result and uses a checking surface (SpellCheckSurface, in place of WPF's TextBox) as its engine: text is written into
 * the box, spell checking is switched on, and every character index is asked for a SpellingError.
 * GetSuggestionsList drives this by preparing the text, loading it into the box and collecting
 * suggestions, while HasSpellingErrors and SpellingErrors read the box as it then stands. With
 * IgnoreUpperCase set, all-capital words are lowered before checking and the suggestions are
 * raised back to capitals. Results are recomputed on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;

namespace SyvoVex.Models.SpellCheck
{
    public class SpellCheckResultItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared checking surface; every suggestions read overwrites its Text, so the box holds
        /// whatever text was prepared last.
        /// </summary>
        private SpellCheckSurface _textBox;
        private string _editedText;
        private string _suggestionsText;
        private string _textToCheck;
        private string _addWordToDictionary;
        private string _text;

        public event PropertyChangedEventHandler PropertyChanged;

        public SpellErrorWord Error { get; set; }

        public SpellCheckResultItem(SpellCheckSurface textBox)
        {
            _textBox = textBox;
        }

        public SpellErrorWord SpellErrorWord { get; set; }

        public string TextToCheck { get; set; }

        public string EditedText
        {
            get => _editedText;
            set
            {
                _editedText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EditedText"));
            }
        }

        public string PreviousText { get; set; }

        public bool Changed { get; set; }
        public bool Ignored { get; set; }

        public bool IgnoreUpperCase { get; set; }

        /// <summary>
        /// A result can be changed only while it has been neither changed nor ignored.
        /// </summary>
        public bool IsChangeEnabled => !Changed && !Ignored;

        public bool HasSpellingErrors
        {
            get
            {
                // The scan stops at the first character inside a misspelled word.
                for (var i = 0; i < _textBox.Text.Length; i++)
                {
                    if (_textBox.GetSpellingError(i) != null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public IEnumerable<(string, int, int)> SpellingErrors
        {
            get
            {
                var errors = new List<(string, int, int)>();
                // Every index inside a misspelled word reports the same word, start and length, so
                // "teh cat" yields ("teh", 0, 3) three times, and value-tuple equality lets
                // Distinct collapse them to one. This getter does not switch spell checking on, so
                // it relies on an earlier HasSpellingErrors or suggestions read.
                for (var i = 0; i < _textBox.Text.Length; i++)
                {
                    if (_textBox.GetSpellingError(i) != null)
                    {
                        var text = _textBox.Text.Substring(_textBox.GetSpellingErrorStart(i), _textBox.GetSpellingErrorLength(i));
                        errors.Add((text, _textBox.GetSpellingErrorStart(i), _textBox.GetSpellingErrorLength(i)));
                    }
                }
                return errors.Distinct();
            }
        }

        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public string AddWordToDictionary
        {
            get => _addWordToDictionary;
            set => _addWordToDictionary = value;
        }

        public string SuggestionsText
        {
            get
            {
                // Recomputed on each read and joined with "; ", so a value stored through the
                // setter is replaced on the next read.
                var suggestions = GetSuggestionsList();
                _suggestionsText = string.Join("; ", suggestions.ToArray());
                return _suggestionsText;
            }
            set => _suggestionsText = value;
        }

        public List<string> Suggestions => GetSuggestionsList();

        public Parameter ParameterToEdit { get; set; }

        public string ContainingViewName { get; set; }

        public string ContainingViewTypeName { get; set; }

        private List<string> GetSuggestionsList()
        {
            var textToProcess = PrepareTextForSuggestions();
            // Loading the prepared text replaces the box's contents, which the error scans below
            // then read.
            _textBox.Text = textToProcess;

            if (!HasSpellingErrors)
                return new List<string>();

            var treatAsLower = ShouldTreatAsLowerCase();
            return CollectSpellingSuggestions(treatAsLower);
        }

        private string PrepareTextForSuggestions()
        {
            return ShouldTreatAsLowerCase() ? LowerCaseUpperWords(_text) : _text;
        }

        private bool ShouldTreatAsLowerCase()
        {
            // Lowering applies only when IgnoreUpperCase is set, the text is non-empty and at
            // least one word is entirely capitals.
            return IgnoreUpperCase && !string.IsNullOrEmpty(_text) && HasAnyUpperCaseWord(_text);
        }

        private static bool HasAnyUpperCaseWord(string text)
        {
            var i = -1;
            // Runs one index past the end so a word that ends the text is still closed and tested.
            // A word is a run of letters, so "DOOR 12a" finds "DOOR" in all capitals and returns
            // true, while "Door" alone returns false.
            for (var idx = 0; idx <= text.Length; idx++)
            {
                bool isLetter = idx < text.Length && char.IsLetter(text[idx]);
                if (isLetter && i < 0)
                {
                    i = idx;
                }
                else if (!isLetter && i >= 0)
                {
                    bool wordIsAllUpper = true;
                    for (int j = i; j < idx; j++)
                    {
                        if (!char.IsUpper(text[j]))
                        {
                            wordIsAllUpper = false;
                            break;
                        }
                    }
                    if (wordIsAllUpper)
                        return true;
                    i = -1;
                }
            }
            return false;
        }

        private List<string> CollectSpellingSuggestions(bool treatAsLower)
        {
            var suggestions = new List<string>();
            for (var i = 0; i < _textBox.Text.Length; i++)
            {
                var spellingError = _textBox.GetSpellingError(i);
                if (spellingError != null)
                {
                    AddSuggestionsFromError(spellingError, treatAsLower, suggestions);
                }
            }
            // Indexes within one misspelled word return the same suggestions, so Distinct removes
            // the repeats.
            return suggestions.Distinct().ToList();
        }

        private void AddSuggestionsFromError(SpellingError spellingError, bool treatAsLower, List<string> suggestions)
        {
            foreach (var suggestion in spellingError.Suggestions)
            {
                // Raising suggestions to capitals restores the original casing: "RECIEVE" is
                // checked as "recieve", and a suggestion "receive" comes back as "RECEIVE". Every
                // suggestion is raised when the flag is set, even those from mixed-case words.
                suggestions.Add(treatAsLower
                    ? suggestion.ToUpper(System.Globalization.CultureInfo.CurrentCulture)
                    : suggestion);
            }
        }

        private static string LowerCaseUpperWords(string text)
        {
            // Lowers only words made wholly of capitals, so "FIRE Door" becomes "fire Door";
            // mixed-case words and non-letters are kept.
            var chars = text.ToCharArray();
            var wordStart = -1;
            for (int pos = 0; pos <= chars.Length; pos++)
            {
                bool isLetter = pos < chars.Length && char.IsLetter(chars[pos]);
                if (isLetter && wordStart < 0)
                {
                    wordStart = pos;
                }
                else if (!isLetter && wordStart >= 0)
                {
                    bool wordIsAllUpper = true;
                    for (int i = wordStart; i < pos; i++)
                    {
                        if (!char.IsUpper(chars[i]))
                        {
                            wordIsAllUpper = false;
                            break;
                        }
                    }
                    if (wordIsAllUpper)
                    {
                        for (int i = wordStart; i < pos; i++)
                        {
                            chars[i] = char.ToLower(chars[i]);
                        }
                    }
                    wordStart = -1;
                }
            }
            return new string(chars);
        }
    }
}
