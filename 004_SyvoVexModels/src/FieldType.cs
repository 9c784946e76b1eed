/*
 * Seven values numbered 0 to 6; NoType is the zero default.
 */
namespace SyvoVex.Models;

public enum FieldType
{
    NoType,
    DoorParameter,
    ProjectParameter,
    RoomParameter,
    Delimiter,
    Incrementer,
    Text
}
