/*
 * Contract for a predicate that decides whether a text value passes a filter.
 */
namespace SyvoVex.Services.Classes
{
    public interface IZenvatroTextFilter
    {
        bool Passes(string value);
    }
}
