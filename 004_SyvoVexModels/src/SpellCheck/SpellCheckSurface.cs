/*
 * The checking surface of SpellCheckResultItem, with the members of WPF's spell-checking TextBox that
 * the item calls: text goes in, and each character index inside a misspelled word (a run of letters
 * the dictionary does not know) reports that word's error, start and length.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SyvoVex.Models.Tools.OtherTools;

namespace SyvoVex.Models.SpellCheck
{
    public class SpellCheckSurface
    {
        private readonly SpellCheckDictionary _dictionary;
        private string _text = string.Empty;
        private List<SpellingError> _errors;

        public SpellCheckSurface(SpellCheckDictionary dictionary)
        {
            _dictionary = dictionary;
        }

        public string Text
        {
            get => _text;
            set { _text = value ?? string.Empty; _errors = null; }
        }

        public SpellingError GetSpellingError(int index) => ErrorAt(index);
        public int GetSpellingErrorStart(int index) => ErrorAt(index)?.Start ?? -1;
        public int GetSpellingErrorLength(int index) => ErrorAt(index)?.Length ?? 0;

        private SpellingError ErrorAt(int index)
        {
            _errors ??= Regex.Matches(_text, @"\p{L}+(?:'\p{L}+)*").Cast<Match>()
                .Where(m => !_dictionary.Check(m.Value))
                .Select(m => new SpellingError(_dictionary, m.Value, m.Index))
                .ToList();
            return _errors.FirstOrDefault(e => index >= e.Start && index < e.Start + e.Length);
        }
    }

    public class SpellingError
    {
        private readonly SpellCheckDictionary _dictionary;
        private readonly string _word;
        private List<string> _suggestions;

        internal SpellingError(SpellCheckDictionary dictionary, string word, int start)
        {
            _dictionary = dictionary;
            _word = word;
            Start = start;
        }

        internal int Start { get; }
        internal int Length => _word.Length;
        public IEnumerable<string> Suggestions => _suggestions ??= _dictionary.Suggest(_word).ToList();
    }
}
