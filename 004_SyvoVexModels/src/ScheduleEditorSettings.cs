/*
 * Holds the schedule editor's user options, plus per-schedule column settings and filters kept in
 * two dictionaries keyed by an int id. CopySettingValues assigns every property from source to
 * target, and Clone fills a fresh instance that way. Booleans are copied by value, but the two
 * dictionaries are assigned by reference. A clone and its source therefore share them, and a
 * change to one's dictionary contents shows in the other.
 */
using System;
using System.Collections.Generic;

namespace SyvoVex.Models
{
    public class ScheduleEditorSettings
    {
        public bool EditRowEditingMultipleColumns { get; set; } = true;
        public bool ForceCAPSlock { get; set; } = true;
        public bool ShowTypeParameters { get; set; } = true;
        public bool AutoShowMark { get; set; }
        public bool FreezeMark { get; set; } = true;
        public bool ShowLinkedModelData { get; set; } = true;
        public bool ShowIntroduction { get; set; } = true;
        public bool SearchCaseSensitivity { get; set; }
        public Dictionary<int, ScheduleEditorScheduleSettingInfo> ScheduleSettingInfos { get; set; } = new Dictionary<int, ScheduleEditorScheduleSettingInfo>();
        public Dictionary<int, List<Tuple<string,bool>>> Filters { get; set; } = new Dictionary<int, List<Tuple<string,bool>>>();
        public bool DoNotShowAssistanceGuidanceAgain { get; set; }

        public static void CopySettingValues(ScheduleEditorSettings source, ScheduleEditorSettings target)
        {
            target.ForceCAPSlock = source.ForceCAPSlock;
            target.ShowTypeParameters = source.ShowTypeParameters;
            target.AutoShowMark = source.AutoShowMark;
            target.FreezeMark = source.FreezeMark;
            target.ShowLinkedModelData = source.ShowLinkedModelData;
            target.ShowIntroduction = source.ShowIntroduction;
            target.SearchCaseSensitivity = source.SearchCaseSensitivity;
            target.Filters = source.Filters;
            target.ScheduleSettingInfos = source.ScheduleSettingInfos;
            target.EditRowEditingMultipleColumns = source.EditRowEditingMultipleColumns;
            target.DoNotShowAssistanceGuidanceAgain = source.DoNotShowAssistanceGuidanceAgain;
        }

        public ScheduleEditorSettings Clone()
        {
            var clone = new ScheduleEditorSettings();
            CopySettingValues(this, clone);
            return clone;
        }
    }

    /// <summary>
    /// Filter expression for one schedule field, tagged with whether that field is scheduled.
    /// </summary>
    public class ScheduleEditorFilterInfo
    {
        public int FieldId { get; set; }

        public bool IsScheduled { get; set; }

        public string FilterExpression { get; set; }
    }

    /// <summary>
    /// Column state for one schedule: checked fields, frozen fields and per-field filters. Each
    /// list starts empty so entries can be added without null checks.
    /// </summary>
    public class ScheduleEditorScheduleSettingInfo
    {
        public IList<ScheduleEditorSettingFieldInfo> CheckedFieldIds { get; set; } = new List<ScheduleEditorSettingFieldInfo>();

        public IList<ScheduleEditorSettingFieldInfo> FrozenFieldIds { get; set; } = new List<ScheduleEditorSettingFieldInfo>();

        public IList<ScheduleEditorFilterInfo> FilterSettings { get; set; } = new List<ScheduleEditorFilterInfo>();
    }
}
