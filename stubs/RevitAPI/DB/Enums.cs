// Stand-in for Revit's API (Autodesk.Revit.DB enumerations): only the values the add-in names.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Doors = -2000023,
        OST_DoorTags = -2000460,
        OST_Rooms = -2000160,
        OST_RoomTags = -2000480,
        OST_Furniture = -2000080,
        OST_CurtainWallPanels = -2000170,
        OST_TitleBlocks = -2000280,
        OST_RvtLinks = -2001352,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_MARK = -1001203,
        DOOR_NUMBER = -1001204,
        DOOR_HEIGHT = -1001300,
        DOOR_WIDTH = -1001301,
        FAMILY_HEIGHT_PARAM = -1001302,
        FAMILY_WIDTH_PARAM = -1001303,
        FIRE_RATING = -1001304,
        FUNCTION_PARAM = -1001305,
        WALL_ATTR_WIDTH_PARAM = -1001306,
        ELEM_FAMILY_AND_TYPE_PARAM = -1002052,
        ELEM_FAMILY_PARAM = -1002053,
        PHASE_CREATED = -1012101,
        PHASE_DEMOLISHED = -1012102,
        REF_TABLE_ELEM_NAME = -1012103,
        ROOM_AREA = -1006902,
        ROOM_NAME = -1006903,
        ROOM_NUMBER = -1006904,
        ROOM_DEPARTMENT = -1006905,
        ROOM_OCCUPANCY = -1006906,
        ROOM_PHASE = -1006907,
        SCHEDULE_LEVEL_PARAM = -1006908,
        VIEW_PHASE = -1012110,
        VIEW_PHASE_FILTER = -1012111,
    }

    public enum StorageType { None, Integer, Double, String, ElementId }
}
