namespace SyvoVex.Services.Classes
{
    public interface IOvtTextFilter
    {
        bool Passes(string value);
    }
}
