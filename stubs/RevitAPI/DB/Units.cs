// Stand-in for Revit's API (units: ForgeTypeId, SpecTypeId, UnitTypeId, GroupTypeId, Units, FormatOptions,
// UnitUtils). Lengths are held in feet, as in Revit; a value string is converted into the display unit.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Empty() => TypeId == "";
        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static partial class String { public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0"); }
        public static partial class Boolean { public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0"); }
        public static partial class Int { public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64-2.0.0"); }
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.parameter.group:text-1.0.0");
        public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data-1.0.0");
    }

    public static partial class UnitTypeId
    {
        private static readonly Dictionary<string, double> PerFoot = new Dictionary<string, double>();
        private static ForgeTypeId U(string name, double perFoot) { var id = new ForgeTypeId("autodesk.unit.unit:" + name + "-1.0.1"); PerFoot[id.TypeId] = perFoot; return id; }
        public static ForgeTypeId Feet { get; } = U("feet", 1);
        /// <summary>
        /// Feet-fractional-inch and fractional-inch lengths are formatted as plain decimal feet and
        /// inches in this stub, whereas Revit prints them as feet-and-inch fractions.
        /// </summary>
        public static ForgeTypeId FeetFractionalInches { get; } = U("feetFractionalInches", 1);
        public static ForgeTypeId Inches { get; } = U("inches", 12);
        public static ForgeTypeId FractionalInches { get; } = U("fractionalInches", 12);
        public static ForgeTypeId UsSurveyFeet { get; } = U("usSurveyFeet", 1 / 1.000002);
        public static ForgeTypeId Meters { get; } = U("meters", 0.3048);
        public static ForgeTypeId MetersCentimeters { get; } = U("metersCentimeters", 0.3048);
        public static ForgeTypeId Decimeters { get; } = U("decimeters", 3.048);
        public static ForgeTypeId Centimeters { get; } = U("centimeters", 30.48);
        public static ForgeTypeId Millimeters { get; } = U("millimeters", 304.8);
        internal static double Factor(ForgeTypeId unit) => unit != null && PerFoot.TryGetValue(unit.TypeId, out var f) ? f : 1;
    }

    public enum RoundingMethod { Nearest, Up, Down }

    public partial class FormatOptions
    {
        private ForgeTypeId _unit = UnitTypeId.Feet;
        public FormatOptions() { }
        public FormatOptions(ForgeTypeId unitTypeId) { _unit = unitTypeId; UseDefault = false; }
        public bool UseDefault { get; set; } = true;
        public double Accuracy { get; set; } = 0.01;
        public RoundingMethod RoundingMethod { get; set; }
        public bool SuppressTrailingZeros { get; set; }
        public bool UsePlusPrefix { get; set; }
        public bool UseDigitGrouping { get; set; }
        public ForgeTypeId GetUnitTypeId() => _unit;
        public void SetUnitTypeId(ForgeTypeId unitTypeId) => _unit = unitTypeId;
        public ForgeTypeId GetSymbolTypeId() => Symbol;
        public void SetSymbolTypeId(ForgeTypeId symbolTypeId) => Symbol = symbolTypeId;
        private ForgeTypeId Symbol { get; set; } = new ForgeTypeId();

        /// <summary>A length in feet, in this unit, rounded to the accuracy.</summary>
        internal string Format(double feet)
        {
            double v = feet * UnitTypeId.Factor(_unit), steps = v / Accuracy;
            steps = RoundingMethod == RoundingMethod.Up ? Math.Ceiling(steps) : RoundingMethod == RoundingMethod.Down ? Math.Floor(steps) : Math.Round(steps, MidpointRounding.AwayFromZero);
            int decimals = Math.Max(0, (int)Math.Ceiling(-Math.Log10(Accuracy) - 1e-9));
            string text = (steps * Accuracy).ToString((UseDigitGrouping ? "N" : "F") + decimals, CultureInfo.InvariantCulture);
            if (SuppressTrailingZeros && text.Contains('.')) text = text.TrimEnd('0').TrimEnd('.');
            return (UsePlusPrefix && v > 0 ? "+" : "") + text;
        }
    }

    /// <summary>The document's units: the format of each spec (lengths in feet unless set).</summary>
    public partial class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> _formats = new Dictionary<ForgeTypeId, FormatOptions>();
        /// <summary>
        /// A spec with no format set gives a new feet format in this stub, even when the spec is
        /// not measurable, whereas Revit throws an ArgumentException for a spec that is not
        /// measurable.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => _formats.TryGetValue(specTypeId, out var f) ? f : new FormatOptions(UnitTypeId.Feet);
        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => _formats[specTypeId] = options;
    }

    public static partial class UnitUtils
    {
        /// <summary>
        /// Only Length and Number count as measurable in this stub, whereas Revit also counts many
        /// other specs, such as area, volume and angle.
        /// </summary>
        public static bool IsMeasurableSpec(ForgeTypeId specTypeId) => specTypeId == SpecTypeId.Length || specTypeId == SpecTypeId.Number;
    }

    public partial class Document
    {
        private readonly Units _units = new Units();
        public Units GetUnits() => _units;
    }

    public abstract partial class Definition
    {
        /// <summary>Stand-in only: the parameter's data type (text unless set).</summary>
        public ForgeTypeId DataType { get; set; } = SpecTypeId.String.Text;
        public ForgeTypeId GetDataType() => DataType;
    }

    public partial class Parameter
    {
        /// <summary>The value as text in the given format (lengths converted from feet).</summary>
        public string AsValueString(FormatOptions options)
            => StorageType == StorageType.Double && _value is double d && options != null && Definition.GetDataType() == SpecTypeId.Length ? options.Format(d) : AsValueString();

        /// <summary>Sets the value from text, parsed for the storage type.</summary>
        public bool SetValueString(string text) => StorageType switch
        {
            StorageType.String => Set(text),
            StorageType.Integer => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) && Set(i),
            StorageType.Double => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && Set(d),
            _ => false,
        };
    }
}
