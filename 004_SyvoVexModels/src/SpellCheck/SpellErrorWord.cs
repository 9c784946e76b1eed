/*
 * Records a misspelled word with its start index and length.
 */
namespace SyvoVex.Models.SpellCheck
{
    public class SpellErrorWord
    {
        public string Word { get; set; }
        public int StartIndex { get; set; }
        public int Length { get; set; }
    }
}
