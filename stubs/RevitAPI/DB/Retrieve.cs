// Stand-in for Revit's API (transaction groups, schedule cell styles, parameter labels): what the Retrieve wizard calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Groups transactions: their changes are kept together (Commit, Assimilate) or undone together (RollBack).</summary>
    public partial class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document) : this(document, null) { }
        public TransactionGroup(Document document, string name) { _document = document ?? throw new ArgumentNullException(nameof(document)); Name = name; }

        public string Name { get; private set; }
        public bool HasStarted() => _status == TransactionStatus.Started;
        public TransactionStatus GetStatus() => _status;

        public TransactionStatus Start(string name) { Name = name; return Start(); }

        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction group has already been started.");
            if (_document.IsModifiable) throw new Exceptions.InvalidOperationException("A transaction group cannot start while a transaction is open.");
            _document.OpenScope();
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(true);
        /// <summary>
        /// This does exactly what Commit does here; in Revit, Assimilate also merges the group's
        /// transactions into one undo item named after the group.
        /// </summary>
        public TransactionStatus Assimilate() => End(true);
        public TransactionStatus RollBack() => End(false);

        private TransactionStatus End(bool keep)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction group has not been started.");
            if (_document.IsModifiable) throw new Exceptions.InvalidOperationException("A transaction of the group is still open.");
            _document.CloseScope(keep);
            return _status = keep ? TransactionStatus.Committed : TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    public partial class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public partial class TableCellStyleOverrideOptions
    {
        public bool BackgroundColor { get; set; }
        public bool FontColor { get; set; }
        public bool Bold { get; set; }
        public bool Italics { get; set; }
        public void SetAllOverrides(bool value) { BackgroundColor = FontColor = Bold = Italics = value; }
    }

    public partial class TableCellStyle
    {
        private TableCellStyleOverrideOptions _overrides = new TableCellStyleOverrideOptions();

        public TableCellStyle() { }
        public TableCellStyle(TableCellStyle other) { BackgroundColor = other.BackgroundColor; TextColor = other.TextColor; _overrides = other._overrides; }

        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public Color TextColor { get; set; } = new Color(0, 0, 0);
        public TableCellStyleOverrideOptions GetCellStyleOverrideOptions() => _overrides;
        public void SetCellStyleOverrideOptions(TableCellStyleOverrideOptions options) { _overrides = options; }
    }

    public partial class ScheduleField
    {
        private TableCellStyle _style = new TableCellStyle();

        public ViewSchedule Schedule => Owner.Schedule;

        public TableCellStyle GetStyle() => new TableCellStyle(_style);

        public void SetStyle(TableCellStyle style)
        {
            var old = _style;
            Owner.Schedule.Document?.Record(() => _style = old);
            _style = new TableCellStyle(style);
        }
    }

    public partial class ScheduleDefinition
    {
        /// <summary>Puts the fields in the given order; every field of the schedule must be named once.</summary>
        public void SetFieldOrder(IList<ScheduleFieldId> fieldIds)
        {
            if (fieldIds.Count != _fields.Count || _fields.Any(f => !fieldIds.Contains(f.FieldId)))
                throw new Exceptions.ArgumentException("The field order must name every field of the schedule once.");
            Change();
            var reordered = fieldIds.Select(id => _fields.First(f => f.FieldId.Equals(id))).ToList();
            _fields.Clear();
            _fields.AddRange(reordered);
        }
    }

    public static partial class LabelUtils
    {
        /// <summary>The user-visible name of a built-in parameter: its words in title case ("ALL_MODEL_MARK" gives "All Model Mark").</summary>
        public static string GetLabelFor(BuiltInParameter parameter)
        {
            // The label here is built from the enum name, split at underscores, with each word
            // title-cased. Revit instead returns the localized name shown in its interface, which
            // often differs from the enum's words.
            if (!Enum.IsDefined(typeof(BuiltInParameter), parameter) || parameter == BuiltInParameter.INVALID)
                throw new Exceptions.ArgumentException("The parameter is not a built-in parameter.");
            var words = new List<string>();
            foreach (var word in parameter.ToString().Split('_', StringSplitOptions.RemoveEmptyEntries))
                words.Add(word.Substring(0, 1) + word.Substring(1).ToLowerInvariant());
            return string.Join(" ", words);
        }
    }
}
