/*
 * Keeps the ordered door-numbering rules behind a read-only view and provides the editing
 * operations: add, remove, reorder and select in bulk. The Active flag on each rule acts as the
 * selection, so the move checks, the moves and RemoveActive all find their targets by scanning for
 * active rules. IsValid judges whether the set is complete, and ProcessAbsentParameters drops
 * rules flagged ShowDefaultValue.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SyvoVex.Models
{
    public class RulesConfigModel : INotifyPropertyChanged
    {
        private ObservableCollection<RuleModel> _rules = new ObservableCollection<RuleModel>();

        public event PropertyChangedEventHandler PropertyChanged;

        public ReadOnlyObservableCollection<RuleModel> Rules;

        public RulesConfigModel()
        {
            _rules = new ObservableCollection<RuleModel>();
            Rules = new ReadOnlyObservableCollection<RuleModel>(_rules);
        }

        public void AddRule(RuleModel rule)
        {
            _rules.Add(rule);
            // A later property change on any rule added here is reported as a change to Rules, so
            // a binding on Rules refreshes.
            rule.PropertyChanged += (sender, args) =>
            {
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Rules")); }
            };
        }

        public void RemoveRule(int index)
        {
            // Out-of-range indexes, including -1, are ignored.
            if (index >= 0 && index < _rules.Count)
            {
                _rules.RemoveAt(index);
            }
        }

        public void Load(IList<RuleModel> ruleModels)
        {
            _rules.Clear();
            foreach (RuleModel rule in ruleModels)
            {
                AddRule(rule);
            }
        }

        public bool CanMoveRuleUp()
        {
            // With no active rule, FirstOrDefault gives null, IndexOf returns -1 and the range
            // check fails.
            int activeIndex = _rules.IndexOf(_rules.Where(r => r.Active).FirstOrDefault());
            // Needs exactly one active rule that is not first: [A, B*, C] gives index 1 and true,
            // while two active rules give false.
            return _rules.Where(r => r.Active).ToList().Count == 1 && activeIndex >= 1 && activeIndex < _rules.Count;
        }

        public void MoveRuleUp()
        {
            // Moves the first active rule only; CanMoveRuleUp is what ensures there is just one.
            int activeIndex = _rules.IndexOf(_rules.Where(r => r.Active).FirstOrDefault());
            if (activeIndex >= 1 && activeIndex < _rules.Count)
            {
                RuleModel tmp = _rules[activeIndex];
                _rules[activeIndex] = _rules[activeIndex - 1];
                _rules[activeIndex - 1] = tmp;

                _rules[activeIndex].UpdateViewDefaultValue();
                _rules[activeIndex - 1].UpdateViewDefaultValue();
            }
        }

        public bool CanMoveRuleDown()
        {
            int activeIndex = _rules.IndexOf(_rules.Where(r => r.Active).FirstOrDefault());
            // Same as moving up, except the rule must not be last: in [A, B, C*] index 2 equals
            // Count - 1, so the result is false.
            return _rules.Where(r => r.Active).ToList().Count == 1 && activeIndex >= 0 && activeIndex < _rules.Count - 1;
        }

        public void MoveRuleDown()
        {
            int activeIndex = _rules.IndexOf(_rules.Where(r => r.Active).FirstOrDefault());
            if (activeIndex >= 0 && activeIndex < _rules.Count - 1)
            {
                RuleModel tmp = _rules[activeIndex];
                _rules[activeIndex] = _rules[activeIndex + 1];
                _rules[activeIndex + 1] = tmp;

                _rules[activeIndex].UpdateViewDefaultValue();
                _rules[activeIndex + 1].UpdateViewDefaultValue();
            }
        }

        public bool CanRemove()
        {
            return _rules.Any(r => r.Active);
        }

        public void SelectAll(bool active)
        {
            foreach (RuleModel rule in _rules)
            {
                rule.Active = active;
            }
        }

        public void RemoveActive()
        {
            // Walks backwards so each removal leaves the indexes still to visit unchanged.
            for (var i = _rules.Count - 1; i >= 0; i--)
            {
                var rule = _rules[i];
                if (rule.Active)
                {
                    _rules.RemoveAt(i);
                }
            }
        }

        public void RemoveAll()
        {
            _rules.Clear();
        }

        public bool IsValid()
        {
            var parameterFieldTypes = new List<FieldType>()
            {
                FieldType.DoorParameter,
                FieldType.ProjectParameter,
                FieldType.RoomParameter
            };

            // Valid only if no rule shows a default value and there is at least one door, project
            // or room parameter rule, one incrementer and one delimiter; a parameter rule plus an
            // incrementer with no delimiter is invalid.
            var isValid = _rules.All(r => r.ShowDefaultValue == false);
            isValid = isValid && (_rules.Where(r => parameterFieldTypes.Contains(r.Type)).ToList().Count >= 1);
            isValid = isValid && (_rules.Where(r => r.Type == FieldType.Incrementer).ToList().Count >= 1);
            isValid = isValid && (_rules.Where(r => r.Type == FieldType.Delimiter).ToList().Count >= 1);

            return isValid;
        }

        public bool IsAllSelected()
        {
            // An empty list returns false, so a select-all box stays clear when there are no
            // rules.
            if (_rules.Count > 0)
            {
                var count = _rules.Count(r => (r.Active == false));
                return count == 0;
            }
            return false;
        }

        public void ProcessAbsentParameters()
        {
            // Removes flagged indexes highest first: with flags at 1 and 3, index 3 goes first, so
            // removing it cannot shift index 1.
            foreach (var i in Enumerable.Range(0, Rules.Count)
                                        .Where(i => Rules[i].ShowDefaultValue)
                                        .OrderByDescending(i => i)
                                        .ToList())
            {
                RemoveRule(i);
            }
        }
    }
}
