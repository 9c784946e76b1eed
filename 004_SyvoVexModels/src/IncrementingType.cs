/*
 * Two styles; Alphabetic is zero and so is the default.
 */
namespace SyvoVex.Models;

public enum IncrementingType
{
    Alphabetic,
    Numeric
}
