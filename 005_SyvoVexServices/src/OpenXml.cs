/*
 * Defines shared enums and a delegate: length display units, parameter kinds, a processing event
 * handler signature, and local or remote run mode.
 */
namespace SyvoVex.Services;

public enum DisplayUnitType
{
    /// <summary>
    /// Values are explicit and non-contiguous, so casts from stored integers rely on these exact
    /// numbers.
    /// </summary>
    DUT_METERS = 0,
    DUT_CENTIMETERS = 1,
    DUT_MILLIMETERS = 2,
    DUT_DECIMAL_FEET = 3,
    DUT_FEET_FRACTIONAL_INCHES = 4,
    DUT_FRACTIONAL_INCHES = 5,
    DUT_DECIMAL_INCHES = 6,
    DUT_METERS_CENTIMETERS = 9,
    DUT_DECIMETERS = 236,
    DUT_DECIMAL_US_SURVEY_FEET = 605
}

internal enum UnitType
{
    UT_Length,
}

internal enum ParameterType
{
    Invalid,
    Text,
    Integer,
    Number,
    Length,
    Area,
    Volume,
    Angle,
    URL,
    Material,
    YesNo,
}

public enum UnitSymbolType
{
    UST_NONE,
}

public delegate void ProcessingHandler(object sender, ProcessingEventArgs e);

public enum RuntimeEnvironment
{
    Local,
    Remote,
}
