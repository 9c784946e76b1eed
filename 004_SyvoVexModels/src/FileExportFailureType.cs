/*
 * Three failure kinds; UndefinedError is zero and so is the default.
 */
namespace SyvoVex.Models;

public enum FileExportFailureType
{
    UndefinedError,
    InvalidFileType,
    Blocked,
}
