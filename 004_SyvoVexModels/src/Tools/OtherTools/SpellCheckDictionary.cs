/*
 * The words Spell Check accepts: the en_US Hunspell dictionary shipped beside the assembly
 * (Dictionaries/en_US.aff, en_US.dic.gz) and the user's custom dictionary, a text file of one word a line.
 * It stands where WPF's spell checker and its custom dictionaries stand on Windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using WeCantSpell.Hunspell;

namespace SyvoVex.Models.Tools.OtherTools
{
    public class SpellCheckDictionary
    {
        private static WordList _english;
        private readonly HashSet<string> _customWords;

        public SpellCheckDictionary(string customDictionaryPath)
        {
            CustomDictionaryPath = customDictionaryPath;
            _customWords = new HashSet<string>(File.Exists(customDictionaryPath) ? File.ReadAllLines(customDictionaryPath) : new string[0], StringComparer.OrdinalIgnoreCase);
            if (_english == null)
            {
                var folder = Path.Combine(Path.GetDirectoryName(typeof(SpellCheckDictionary).Assembly.Location), "Dictionaries");
                using var dic = new GZipStream(File.OpenRead(Path.Combine(folder, "en_US.dic.gz")), CompressionMode.Decompress);
                using var aff = File.OpenRead(Path.Combine(folder, "en_US.aff"));
                _english = WordList.CreateFromStreams(dic, aff);
            }
        }

        public string CustomDictionaryPath { get; }

        public bool Check(string word) => _customWords.Contains(word) || _english.Check(word);

        public IEnumerable<string> Suggest(string word) => _english.Suggest(word);

        /// <summary>Adds a word to the custom dictionary and its file.</summary>
        public void AddWord(string word)
        {
            if (_customWords.Add(word))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(CustomDictionaryPath)));
                File.AppendAllLines(CustomDictionaryPath, new[] { word });
            }
        }
    }
}
