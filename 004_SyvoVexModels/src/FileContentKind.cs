/*
 * Five values; None is zero and so is the default.
 */
namespace SyvoVex.Models;

public enum FileContentKind
{
    None,
    Sheets,
    Schedules,
    Sheet,
    BimData
}
