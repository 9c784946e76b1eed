namespace SyvoVex.Services;

/// <summary>
/// Base class for any Plugin API object to be sent into DWFX file
/// </summary>
internal class DWFXInstance
{
    public string UniqueId { get; set; }
}

/// <summary>
/// Plugin API object which can be sent as DoorTag
/// </summary>
internal class DWFXDoorTag : DWFXInstance
{
}

/// <summary>
/// Plugin API object which can be sent as RoomTag
/// </summary>
internal class DWFXRoomTag : DWFXInstance
{
}

/// <summary>
/// Plugin API object which can be sent as Room
/// </summary>
internal class DWFXRoom : DWFXInstance
{
    public string Number { get; set; }

    public string Name { get; set; }
}

/// <summary>
/// Plugin API object which can be sent as Door
/// </summary>
internal class DWFXDoor : DWFXInstance
{
    public string Mark { get; set; }

    public string ExportId { get; set; }
}

/// <summary>
/// Plugin API object which can be sent as Viewport
/// </summary>
internal class DWFXViewport : DWFXInstance
{
    public string SheetName { get; set; }

    public string SheetNumber { get; set; }
    public string ViewName { get; set; }
}

/// <summary>
/// Plugin API object which can be sent as ViewSheet
/// </summary>
internal class DWFXSheet : DWFXInstance
{
    public string SheetName { get; set; }
    public string SheetNumber { get; set; }
}
