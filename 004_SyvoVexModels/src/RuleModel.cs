/*
 * Backs one editable segment of a renumbering rule in a WPF view: a field type, a value and an
 * active flag, each raising PropertyChanged so bindings refresh. AllowedValues is recomputed on
 * every read, from the door, room or project-information parameters of the document, or from fixed
 * delimiter and counter lists. Changing Type replaces a value that the new type does not allow
 * with a placeholder prompt. ShowDefaultValue and ShowDefaultTextValue tell the view when the
 * value is still such a prompt, or is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using WpfApplication = System.Windows.Application;

namespace SyvoVex.Models
{
    public class RuleModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Equals "Value", the property name used in Value change notifications.
        /// </summary>
        public const string ValueDefaultString = nameof(Value);
        public const string IncrementerTypeAlphabetical = "Alphabetical";
        public const string IncrementerTypeNumerical = "Numerical";
        public const string DelimiterTypeHyphen = "- (Hyphen)";
        public const string DelimiterTypePeriod = ". (Period)";
        public const string DelimiterTypeSlash = "/ (Slash)";
        public const string DelimiterTypeUnderscore = "_ (Underscore)";

        private Document _document;
        private FieldType _type;
        private string _value;
        private bool _active;

        /// <summary>
        /// Built once for all instances from every FieldType member except NoType, so the view
        /// never offers NoType.
        /// </summary>
        private static readonly IReadOnlyList<FieldType> _fieldTypes = [.. ((FieldType[])Enum.GetValues(typeof(FieldType))).Except([FieldType.NoType])];
        public static IReadOnlyList<FieldType> GetFieldTypes()
        {
            return _fieldTypes;
        }
        public IReadOnlyList<FieldType> FieldTypes => _fieldTypes;

        public RuleModel(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// With no document, parameter types yield no allowed values because the lookup throws and
        /// is caught; the delimiter and counter lists still work.
        /// </summary>
        public RuleModel()
        {

        }

        public bool CanEditText => _type == FieldType.Text;
        public bool NeedSelectFromValues => _type != FieldType.Text;

        /// <summary>
        /// Recomputed on each read, so every binding to it, every read of ShowDefaultValue and
        /// every Type change queries the document again.
        /// </summary>
        public IReadOnlyList<string> AllowedValues => GetAllowedValues(_document, _type);

        private static IReadOnlyList<string> GetAllowedValues(Document document, FieldType fieldType)
        {
            List<string> allowedValues;
            // Any exception, such as one from a null document, yields an empty list instead of
            // reaching the binding.
            try
            {
                switch (fieldType)
                {
                    case FieldType.DoorParameter:
                        allowedValues = GetDoorParameters(document);
                        break;
                    case FieldType.ProjectParameter:
                        allowedValues = [.. document.ProjectInformation.GetOrderedParameters().Select(p => p.Definition.Name)];
                        break;
                    case FieldType.RoomParameter:
                        allowedValues = GetRoomParameters(document);
                        break;
                    case FieldType.Delimiter:
                        allowedValues = [
                            DelimiterTypeHyphen, DelimiterTypePeriod, DelimiterTypeSlash, DelimiterTypeUnderscore];
                        break;
                    case FieldType.Incrementer:
                        allowedValues = [
                            IncrementerTypeAlphabetical,
                            IncrementerTypeNumerical
                        ];
                        break;
                    default:
                        allowedValues = [];
                        break;
                }
                // Sorting uses the default string comparer; for the counter list this puts
                // Alphabetical before Numerical.
                allowedValues.Sort();
            }
            catch
            {
                allowedValues = [];
            }

            return allowedValues;
        }

        private static List<string> GetDoorParameters(Document document)
        {
            var doorFamilyInstances = GetDoorFamilyInstances(document);

            // The set drops names shared by instance and type parameters, or by several door
            // families.
            HashSet<string> parameterNames = [];
            foreach (var instance in doorFamilyInstances)
            {
                parameterNames.UnionWith(instance.Value?.GetOrderedParameters().Select(p => p.Definition.Name));
                parameterNames.UnionWith(instance.Value?.Symbol.GetOrderedParameters().Select(p => p.Definition.Name));
            }

            return [.. parameterNames];
        }

        private static Dictionary<string, FamilyInstance> GetDoorFamilyInstances(Document document)
        {
            // Keeps one instance per family name, the first found, so each door family contributes
            // its parameter names once.
            var families = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_Doors)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .GroupBy(fi => fi.Symbol.FamilyName)
                .ToDictionary(g => g.Key, g => g.FirstOrDefault());

            // Doors in linked models are searched only when the host model has none.
            if (families.Count > 0)
            {
                return families;
            }

            return GetDoorFamilyInstancesFromLinks(document);
        }

        private static Dictionary<string, FamilyInstance> GetDoorFamilyInstancesFromLinks(Document document)
        {
            // Links whose document is not loaded return null here and are skipped.
            var links = new FilteredElementCollector(document)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>()
                .Where(instance => instance.GetLinkDocument() != null)
                .ToList();

            foreach (var linkInstance in links)
            {
                var linkDocument = linkInstance.GetLinkDocument();

                var linkFamilies = new FilteredElementCollector(linkDocument)
                    .OfCategory(BuiltInCategory.OST_Doors)
                    .OfClass(typeof(FamilyInstance))
                    .Cast<FamilyInstance>()
                    .GroupBy(fi => fi.Symbol.FamilyName)
                    .ToDictionary(g => g.Key, g => g.FirstOrDefault());

                // The first link with any doors wins; later links are not searched.
                if (linkFamilies.Count > 0)
                {
                    return linkFamilies;
                }
            }

            return [];
        }

        private static List<string> GetRoomParameters(Document document)
        {
            // SpatialElement also covers non-room elements, so the exact Room type test picks the
            // first room, and its parameter names stand for all rooms.
            var room = new FilteredElementCollector(document)
                .OfClass(typeof(SpatialElement))
                .WhereElementIsNotElementType()
                .FirstOrDefault(room => room.GetType() == typeof(Room));

            if (room == null)
            {
                return [];
            }

            return [.. room.GetOrderedParameters().Select(p => p.Definition.Name)];
        }

        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged(nameof(Document));
            }
        }

        public FieldType Type
        {
            get => _type;
            set
            {
                _type = value;

                // ShowDefaultValue is read after the new type is stored, so it checks the old
                // value against the new type's list. For example, switching from Text with value
                // "A" to Delimiter finds "A" missing from the four delimiters and sets "Select a
                // character". For Text it is always false, so switching to Text keeps the old
                // value.
                if (ShowDefaultValue)
                {
                    switch (_type)
                    {
                        case FieldType.DoorParameter:
                        case FieldType.ProjectParameter:
                        case FieldType.RoomParameter:
                            // Placeholders are written straight to the field and appear in no
                            // allowed list, so ShowDefaultValue stays true until a real value is
                            // picked.
                            _value = "Select Parameter";
                            break;
                        case FieldType.Text:
                            _value = "";
                            break;
                        case FieldType.Delimiter:
                            _value = "Select a character";
                            break;
                        default:
                            _value = "Format Type";
                            break;
                    }
                }

                OnPropertyChanged(nameof(Type));
                // The value and its derived flags are announced by hand because the field was
                // changed directly, bypassing the Value setter.
                OnPropertyChanged(ValueDefaultString);
                OnPropertyChanged(nameof(AllowedValues));
                OnPropertyChanged(nameof(CanEditText));
                OnPropertyChanged(nameof(NeedSelectFromValues));
                OnPropertyChanged(nameof(ShowDefaultValue));
                OnPropertyChanged(nameof(ShowDefaultTextValue));
            }
        }

        /// <summary>
        /// A null value is never in the list, so an unset select-type rule also counts as showing
        /// the default.
        /// </summary>
        public bool ShowDefaultValue => NeedSelectFromValues && !AllowedValues.Contains(Value);
        public bool ShowDefaultTextValue => CanEditText && string.IsNullOrEmpty(Value);
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(ValueDefaultString);
                OnPropertyChanged(nameof(ShowDefaultValue));
                OnPropertyChanged(nameof(ShowDefaultTextValue));
            }
        }

        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        public void UpdateViewDefaultValue()
        {
            // the UI needs to check allowed values again - force refresh
            string value = _value;
            // Going through the setter raises the Value and default-flag notifications twice, and
            // the value ends where it started.
            Value = null;
            Value = value;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
