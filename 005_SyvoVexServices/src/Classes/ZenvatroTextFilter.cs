namespace SyvoVex.Services.Classes
{
    /// <summary>
    /// Passes values containing the filter expression (an empty expression passes every value), matching case.
    /// </summary>
    public class ZenvatroTextFilter : IZenvatroTextFilter
    {
        protected readonly string _expression;

        public ZenvatroTextFilter(string expression)
        {
            _expression = expression ?? string.Empty;
        }

        public virtual bool Passes(string value)
        {
            return (value ?? string.Empty).Contains(_expression, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Passes values containing the filter expression, ignoring case.
    /// </summary>
    public class ZenvatroTextFilterNotCaseSensitive : ZenvatroTextFilter
    {
        public ZenvatroTextFilterNotCaseSensitive(string expression) : base(expression)
        {
        }

        public override bool Passes(string value)
        {
            return (value ?? string.Empty).Contains(_expression, StringComparison.OrdinalIgnoreCase);
        }
    }
}
