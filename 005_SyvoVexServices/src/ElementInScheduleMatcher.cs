using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Autodesk.Revit.DB;
using SyvoVex.Services.Common;
using SyvoVex.Services.Parameters;
using SyvoVex.Services.Send;

namespace SyvoVex.Services
{
    /// <summary>
    /// This class uses hash algorithm to match element with the most similar row in schedule
    /// If element has field that are not in schedule that those fields are ignored
    /// If schedule has fields that are not in element we just leave blank space
    /// </summary>
    public class ElementInScheduleMatcher
    {
        private const int HashGenerationCancellationCheckInterval = 50;

        /// <summary>
        /// Hash type to use when generating row hashes.
        /// BasedOnExistingFields: uses only visible schedule fields.
        /// BasedOnAllFields: uses all schedule fields including hidden.
        /// </summary>
        public enum HashType
        {
            None,
            BasedOnExistingFields,
            BasedOnAllFields
        }

        /// <summary>
        /// Maps ElementId to cell values of the schedule fields
        /// </summary>
        private Dictionary<ElementId, string[]> ScheduleElementsData { get; set; }

        /// <summary>
        /// Contains indexes of fields that are not empty for all rows in schedule
        /// </summary>
        private HashSet<int> NotEmptyFields { get; set; }

        /// <summary>
        /// Contains indexes of hidden fields in schedule
        /// </summary>
        private HashSet<int> HiddenFields { get; set; }

        /// <summary>
        /// Map row of schedule to hash
        /// </summary>
        private Dictionary<string, int> ScheduleRowsHashMap { get; set; }

        /// <summary>
        /// The phase of host document
        /// </summary>
        public Phase HostPhase { get; set; }

        /// <summary>
        /// Dictionary of unique id of link instance and involved phases for this id
        /// </summary>
        public Dictionary<string, Phase> InstancePhases { get; set; } = new Dictionary<string, Phase>();

        /// <summary>
        /// Internal hash type to manage hash generation logic
        /// </summary>
        private HashType InternalHashType { get; set; }

        /// <summary>
        /// Checking for the use of meters instead of inches in the schedule
        /// </summary>
        /// <param name="field">the checked field of schedule</param>
        /// <returns>Does the value need to be converted into meters or not</returns>
        public static bool IsLength(ScheduleField field)
        {
            Type scheduleField = typeof(ScheduleField);
            Type forgeTypeId = scheduleField.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");
            if (ParameterService.UseObsoleteParameterLogic())
            {
                return (UnitType)scheduleField.GetProperty("UnitType").GetValue(field) == UnitType.UT_Length;
            }

            Type specType = scheduleField.Assembly.GetType("Autodesk.Revit.DB.SpecTypeId");
            return (bool)forgeTypeId.GetMethod("op_Equality").Invoke(null, new object[] {
                scheduleField.GetMethod("GetSpecTypeId").Invoke(field, null), 
                specType.GetProperty("Length").GetValue(null) 
            });
        }

        /// <summary>
        /// A collection of built-in parameters that we cannot retrieve value using API.
        /// </summary>
        private HashSet<int> brokenBuiltInParameters = new HashSet<int>
        {
            -1001362,
            -1001361
        };
        /// <summary>
        /// Allowed field types in hardware set.
        /// </summary>
        private HashSet<ScheduleFieldType> fieldTypes = new HashSet<ScheduleFieldType>
        {
            ScheduleFieldType.Instance,
            ScheduleFieldType.ElementType,
            ScheduleFieldType.FromRoom,
            ScheduleFieldType.ToRoom,
            ScheduleFieldType.ProjectInfo,
            ScheduleFieldType.RevitLinkInstance,
            ScheduleFieldType.RevitLinkType
        };
        /// <summary>
        /// Schedules should be prepared outside to lunch UI in correct Domain
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="instances"></param>
        /// <param name="eles"></param>
        public ElementInScheduleMatcher(ViewSchedule schedule,
            IList<RevitLinkInstance> instances, IList<FamilyInstance> eles, CancellationToken cancellationToken = default, IFailuresPreprocessor pp = null)
        {
            InitializeHostPhase(schedule);

            HiddenFields = new HashSet<int>();
            CheсkFields(schedule);

            bool wasCancelled = false;
            using (Transaction transaction = new Transaction(schedule.Document, "Temporary unhide fields to retrieve data"))
            {
                ParameterService.ConfigureFailureHandling(transaction, pp);
                transaction.Start();
                try
                {
                    schedule.Definition.IsItemized = true;

                    /* Changing unit formatting from inches into meters for fields measuring length
                     * Since we are using ScheduleFields for cell values (.GetCellText) they are displayed as inches
                     * Our ParameterService can handle converting values to meters since it was made to work with parameters retrieved from elements,
                     * but not view/schedule.
                     */
                    AdjustLengthFieldFormats(schedule);

                    // First process combined parameter fields, which add hidden fields
                    // Second unhide all hidden fields and map to retrieve their values which are NotComputed in schedule
                    ProcessCombinedParameterFields(schedule);

                    UnhideAllFields(schedule);
                    ScheduleRowsHashMap = GetRowMap(schedule);
                    ScheduleElementsData = new Dictionary<ElementId, string[]>();

                    wasCancelled = !GenerateElementHashes(schedule, instances, eles, cancellationToken);
                }
                finally
                {
                    transaction.RollBack();
                }
            }

            if (wasCancelled)
            {
                throw new OperationCanceledException(cancellationToken);
            }
        }

        /// <summary>
        /// Store phase of host document
        /// </summary>
        /// <param name="schedule">Schedule with link</param>
        private void InitializeHostPhase(ViewSchedule schedule)
        {
            string phaseName = schedule.get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsValueString();
            HostPhase = null;
            foreach (Phase phase in schedule.Document.Phases)
            {
                if (phase.Name == phaseName)
                {
                    HostPhase = phase;
                    break;
                }
            }
        }

        /// <summary>
        /// Adjusts the format options for length fields to use meters instead of inches
        /// </summary>
        /// <param name="schedule">The schedule containing the fields to adjust</param>
        private void AdjustLengthFieldFormats(ViewSchedule schedule)
        {
            for (int i = 0; i < schedule.Definition.GetFieldCount(); i++)
            {
                ScheduleField field = schedule.Definition.GetField(i);
                if (IsLength(field))
                {
                    FormatOptions formatOptionsAdjusted = GetAdjustedFormatOptions(field, schedule.Document);
                    field.SetFormatOptions(formatOptionsAdjusted);
                }
            }
        }

        /// <summary>
        /// Gets adjusted format options for fields, using default formatting if field options are null or use default
        /// </summary>
        /// <param name="field">The schedule field</param>
        /// <param name="document">The Revit document</param>
        /// <returns>Adjusted format options</returns>
        private FormatOptions GetAdjustedFormatOptions(ScheduleField field, Document document)
        {
            FormatOptions options = field.GetFormatOptions();
            if (options != null && !options.UseDefault)
            {
                return ParameterService.AdjustUnitsFormat(options);
            }
            else
            {
                return ParameterService.AdjustedDefaultFormat(document);
            }
        }

        /// <summary>
        /// Processes combined parameter fields and adds hidden schedulable fields if needed
        /// </summary>
        /// <param name="schedule">The schedule being processed</param>
        private void ProcessCombinedParameterFields(ViewSchedule schedule)
        {
            if (InternalHashType == HashType.BasedOnAllFields)
            {
                Dictionary<ElementId, HashSet<ScheduleFieldType>> parameterFieldTypes = BuildParameterFieldTypesMap(schedule);
                AddHiddenSchedulableFields(schedule, parameterFieldTypes);
            }
        }

        /// <summary>
        /// Builds a map of parameter IDs to their associated field types from combined parameter fields
        /// </summary>
        /// <param name="schedule">The schedule containing the fields</param>
        /// <returns>Dictionary mapping parameter IDs to sets of field types</returns>
        private Dictionary<ElementId, HashSet<ScheduleFieldType>> BuildParameterFieldTypesMap(ViewSchedule schedule)
        {
            Dictionary<ElementId, HashSet<ScheduleFieldType>> parameterFieldTypes = new Dictionary<ElementId, HashSet<ScheduleFieldType>>();

            // Map each combined parameter parameter to the field types associated with it
            foreach (ScheduleFieldId fieldId in schedule.Definition.GetFieldOrder())
            {
                ScheduleField scheduleField = schedule.Definition.GetField(fieldId);
                if (scheduleField.IsCombinedParameterField)
                {
                    ProcessCombinedParameterField(scheduleField, parameterFieldTypes);
                }
            }

            return parameterFieldTypes;
        }

        /// <summary>
        /// Processes a single combined parameter field and updates the parameter field types map
        /// </summary>
        /// <param name="scheduleField">The combined parameter field to process</param>
        /// <param name="parameterFieldTypes">The map to update with parameter-field type associations</param>
        private void ProcessCombinedParameterField(ScheduleField scheduleField, Dictionary<ElementId, HashSet<ScheduleFieldType>> parameterFieldTypes)
        {
            foreach (TableCellCombinedParameterData cellParameterData in scheduleField.GetCombinedParameters())
            {
                if (!parameterFieldTypes.ContainsKey(cellParameterData.ParamId))
                {
                    parameterFieldTypes[cellParameterData.ParamId] = new HashSet<ScheduleFieldType>();
                }
                parameterFieldTypes[cellParameterData.ParamId].Add(scheduleField.FieldType);
            }
        }

        /// <summary>
        /// Adds hidden schedulable fields that match the parameter-field type associations
        /// </summary>
        /// <param name="schedule">The schedule to add fields to</param>
        /// <param name="parameterFieldTypes">Map of parameter IDs to field types</param>
        private void AddHiddenSchedulableFields(ViewSchedule schedule, Dictionary<ElementId, HashSet<ScheduleFieldType>> parameterFieldTypes)
        {
            foreach (SchedulableField schedulableField in schedule.Definition.GetSchedulableFields())
            {
                TryAddHiddenField(schedule, schedulableField, parameterFieldTypes);
            }
        }

        /// <summary>
        /// Attempts to add a hidden field if it matches the parameter-field type association
        /// </summary>
        /// <param name="schedule">The schedule to add the field to</param>
        /// <param name="schedulableField">The schedulable field to potentially add</param>
        /// <param name="parameterFieldTypes">Map of parameter IDs to field types</param>
        private void TryAddHiddenField(ViewSchedule schedule, SchedulableField schedulableField, Dictionary<ElementId, HashSet<ScheduleFieldType>> parameterFieldTypes)
        {
            try
            {
                if (parameterFieldTypes.ContainsKey(schedulableField.ParameterId) &&
                    parameterFieldTypes[schedulableField.ParameterId].Contains(schedulableField.FieldType))
                {
                    schedule.Definition.AddField(schedulableField).IsHidden = true;
                }
            }
            catch (Exception e)
            {
                LoggerService.LogInfo(e.Message);
            }
        }

        /// <summary>
        /// Unhides all hidden fields in the schedule, unhiding them so they can be accessed for value retrieval
        /// </summary>
        /// <param name="schedule">The schedule whose fields should be unhidden</param>
        private void UnhideAllFields(ViewSchedule schedule)
        {
            for (int i = 0; i < schedule.Definition.GetFieldCount(); i++)
            {
                ScheduleField field = schedule.Definition.GetField(i);
                if (field.IsHidden)
                {
                    HiddenFields.Add(i);
                    field.IsHidden = false;
                }
            }
        }

        /// <summary>
        /// Generate hashes for each element in the provided list based on the schedule and instances
        /// </summary>
        /// <param name="schedule">The schedule to use for generating hashes</param>
        /// <param name="instances">The list of RevitLinkInstance objects</param>
        /// <param name="eles">The list of FamilyInstance objects</param>
        private bool GenerateElementHashes(ViewSchedule schedule, IList<RevitLinkInstance> instances, IList<FamilyInstance> eles,
            CancellationToken cancellationToken)
        {
            if (InternalHashType == HashType.None)
            {
                return true;
            }

            for (int i = 0; i < eles.Count; i++)
            {
                if (i % HashGenerationCancellationCheckInterval == 0 && cancellationToken.IsCancellationRequested)
                {
                    SendCancellationLog.Observed($"element matcher: hashing element {i} of {eles.Count}");
                    return false;
                }

                FamilyInstance ele = eles[i];
                RevitLinkInstance instance = instances.FirstOrDefault(inst => object.Equals(inst.GetLinkDocument(), ele.Document));
                GetElementString(schedule, instance, ele);
            }

            return true;
        }

        /// <summary>
        /// Return schedule value of field for element with specific ID
        /// </summary>
        /// <param name="element">ID number of element</param>
        /// <param name="field">The index of the element field in the schedule to get the value for</param>
        /// <returns></returns>
        public string GetElementFieldScheduleValue(ElementId element, int field)
        {
            string val = "[INVALID]";
            try
            {
                val = ScheduleElementsData[element][field];
            }
            catch (Exception e)
            {
                LoggerService.LogException(e);
            }
            return val;
        }

        /// <summary>
        /// Check if we need to take into account hidden fields in element which are not in schedule.
        /// </summary>
        /// <param name="schedule">Schedule view to check</param>
        private void CheсkFields(ViewSchedule schedule)
        {
            InternalHashType = HashType.None;
            for (int i = 0; i < schedule.Definition.GetFieldCount(); i++)
            {
                ScheduleFieldType type = schedule.Definition.GetField(i).FieldType;
                if (type == ScheduleFieldType.Count)
                {
                    InternalHashType = HashType.BasedOnAllFields;
                    return;
                }
                else if (!fieldTypes.Contains(type))
                {
                    InternalHashType = HashType.BasedOnExistingFields;
                }
            }
        }

        /// <summary>
        /// Map all rows of schedule with corresponding hash
        /// </summary>
        /// <param name="schedule">Schedule to map</param>
        /// <returns>Dictionary hash->row index</returns>
        private Dictionary<string, int> GetRowMap(ViewSchedule schedule)
        {
            var dict = new Dictionary<string, int>();
            NotEmptyFields = new HashSet<int>(schedule.Definition.GetFieldCount());
            TableSectionData sectionData = schedule.GetTableData().GetSectionData(SectionType.Body);
            int rows = sectionData.NumberOfRows;
            int cols = sectionData.NumberOfColumns;

            for (int i = 0; i < rows; ++i)
            {
                if (ShouldSkipRow(sectionData, i)) continue;

                List<string> rowStringList = BuildRowStringList(schedule, sectionData, i, cols);
                string hashKey = GetHash(ConcatElementsString(rowStringList));

                if (!dict.ContainsKey(hashKey))
                {
                    dict.Add(hashKey, i);
                }
            }

            return dict;
        }

        /// <summary>
        /// Determines if a row should be skipped during hash generation
        /// </summary>
        /// <param name="sectionData">Table section data</param>
        /// <param name="rowIndex">Row index to check</param>
        /// <returns>True if row should be skipped</returns>
        private bool ShouldSkipRow(TableSectionData sectionData, int rowIndex)
        {
            return sectionData.GetCellType(rowIndex, 0) == CellType.Blank;
        }

        /// <summary>
        /// Builds a list of string values for a schedule row
        /// </summary>
        /// <param name="schedule">Schedule containing the fields</param>
        /// <param name="sectionData">Table section data</param>
        /// <param name="rowIndex">Row index to process</param>
        /// <param name="cols">Number of columns in the row</param>
        /// <returns>List of string representations of cell values</returns>
        private List<string> BuildRowStringList(ViewSchedule schedule, TableSectionData sectionData, int rowIndex, int cols)
        {
            List<string> rowStringList = new List<string>();

            for (int j = 0; j < cols; j++)
            {
                ScheduleField field = schedule.Definition.GetField(j);
                string cellValue = GetCellValueForHash(schedule, sectionData, rowIndex, j, field);
                rowStringList.Add(cellValue);
            }

            return rowStringList;
        }

        /// <summary>
        /// Gets the cell value for hash generation, handling field validity
        /// </summary>
        /// <param name="schedule">Schedule containing the fields</param>
        /// <param name="sectionData">Table section data</param>
        /// <param name="rowIndex">Row index</param>
        /// <param name="colIndex">Column index</param>
        /// <param name="field">Schedule field</param>
        /// <returns>Cell value as string or [INVALID] for invalid fields</returns>
        private string GetCellValueForHash(ViewSchedule schedule, TableSectionData sectionData, int rowIndex, int colIndex, ScheduleField field)
        {
            if (IsValidFieldForHash(field))
            {
                return GetValidCellText(schedule, sectionData, rowIndex, colIndex);
            }
            else
            {
                NotEmptyFields.Add(colIndex);
                return "[INVALID]";
            }
        }

        /// <summary>
        /// Checks if a field is valid for hash generation
        /// </summary>
        /// <param name="field">Schedule field to check</param>
        /// <returns>True if field is valid for hash generation</returns>
        private bool IsValidFieldForHash(ScheduleField field)
        {
            return fieldTypes.Contains(field.FieldType) && !brokenBuiltInParameters.Contains(RevitApiHelper.GetIntValue(field.ParameterId));
        }

        /// <summary>
        /// Gets the cell text and updates NotEmptyFields if valid
        /// </summary>
        /// <param name="schedule">Schedule containing the cell</param>
        /// <param name="sectionData">Table section data</param>
        /// <param name="rowIndex">Row index</param>
        /// <param name="colIndex">Column index</param>
        /// <returns>Cell text value</returns>
        private string GetValidCellText(ViewSchedule schedule, TableSectionData sectionData, int rowIndex, int colIndex)
        {
            string text = schedule.GetCellText(SectionType.Body, rowIndex, colIndex);

            if (text == "Not Computed")
            {
                text = "";
            }

            if (!string.IsNullOrEmpty(text) && !NotEmptyFields.Contains(colIndex))
            {
                NotEmptyFields.Add(colIndex);
            }

            return text;
        }

        /// <summary>
        /// Store field values in element cash
        /// </summary>
        /// <param name="schedule">Schedule to get specification from</param>
        /// <param name="instance">Current revit link</param>
        /// <param name="element">Element to store</param>
        private void GetElementString(ViewSchedule schedule, RevitLinkInstance instance, FamilyInstance element)
        {
            Document document = schedule.Document;
            ElementId linkTypeId = instance?.GetTypeId();
            RevitLinkType revitLinkType = null;
            if (linkTypeId != null)
            {
                revitLinkType = document.GetElement(linkTypeId) as RevitLinkType;
            }

            Phase elementPhase = revitLinkType == null ? HostPhase : GetLinkInstancePhaseForSchedule(instance, schedule);
            var invalidFields = new List<int>();
            var str = new List<string>();
            ParameterCollection elementParameters =
                new ParameterCollection(element.Parameters, element.Symbol.Parameters);

            BuildFieldValuesList(schedule, document, element, instance, revitLinkType, elementPhase, elementParameters, str, invalidFields);
            string key = GetHash(ConcatElementsString(str));
            FillInvalidFieldsFromSchedule(schedule, key, invalidFields, str);

            if (!ScheduleElementsData.ContainsKey(element.Id))
            {
                ScheduleElementsData.Add(element.Id, str.ToArray());
            }
        }

        /// <summary>
        /// Builds the list of field values for an element
        /// </summary>
        /// <param name="schedule">Schedule containing the fields</param>
        /// <param name="document">Document context</param>
        /// <param name="element">Element to process</param>
        /// <param name="instance">Revit link instance</param>
        /// <param name="revitLinkType">Revit link type</param>
        /// <param name="elementPhase">Element phase</param>
        /// <param name="elementParameters">Element parameters collection</param>
        /// <param name="str">List to populate with field values</param>
        /// <param name="invalidFields">List to populate with invalid field indexes</param>
        private void BuildFieldValuesList(ViewSchedule schedule, Document document, FamilyInstance element,
            RevitLinkInstance instance, RevitLinkType revitLinkType, Phase elementPhase,
            ParameterCollection elementParameters, List<string> str, List<int> invalidFields)
        {
            for (int i = 0; i < schedule.Definition.GetFieldCount(); i++)
            {
                var field = schedule.Definition.GetField(i);
                string val = GetFieldValueForElement(document, element, instance, revitLinkType, elementPhase, elementParameters, field, i, invalidFields);
                str.Add(val);
            }
        }

        /// <summary>
        /// Gets the field value for an element based on field type
        /// </summary>
        /// <param name="document">Document context</param>
        /// <param name="element">Element to get value from</param>
        /// <param name="instance">Revit link instance</param>
        /// <param name="revitLinkType">Revit link type</param>
        /// <param name="elementPhase">Element phase</param>
        /// <param name="elementParameters">Element parameters collection</param>
        /// <param name="field">Schedule field</param>
        /// <param name="fieldIndex">Field index</param>
        /// <param name="invalidFields">List to populate with invalid field indexes</param>
        /// <returns>Field value as string</returns>
        private string GetFieldValueForElement(Document document, FamilyInstance element, RevitLinkInstance instance,
            RevitLinkType revitLinkType, Phase elementPhase, ParameterCollection elementParameters,
            ScheduleField field, int fieldIndex, List<int> invalidFields)
        {
            string val = GetValueByFieldType(document, element, instance, revitLinkType, elementPhase, elementParameters, field, fieldIndex, invalidFields);

            if (IsBrokenBuiltInParameter(field, fieldIndex, invalidFields))
            {
                val = "[INVALID]";
            }

            if (!NotEmptyFields.Contains(fieldIndex))
            {
                val = "";
            }

            return val;
        }

        /// <summary>
        /// Gets the field value based on the field type
        /// </summary>
        /// <param name="document">Document context</param>
        /// <param name="element">Element to get value from</param>
        /// <param name="instance">Revit link instance</param>
        /// <param name="revitLinkType">Revit link type</param>
        /// <param name="elementPhase">Element phase</param>
        /// <param name="elementParameters">Element parameters collection</param>
        /// <param name="field">Schedule field</param>
        /// <param name="fieldIndex">Field index</param>
        /// <param name="invalidFields">List to populate with invalid field indexes</param>
        /// <returns>Field value as string</returns>
        private string GetValueByFieldType(Document document, FamilyInstance element, RevitLinkInstance instance,
            RevitLinkType revitLinkType, Phase elementPhase, ParameterCollection elementParameters,
            ScheduleField field, int fieldIndex, List<int> invalidFields)
        {
            switch (field.FieldType)
            {
                case ScheduleFieldType.Instance:
                case ScheduleFieldType.ElementType:
                    return ParameterService.GetFamilyInstanceParameterValue(document, element, field.ParameterId, elementParameters, field.GetFormatOptions(), false);
                case ScheduleFieldType.ToRoom:
                    return ParameterService.GetElementParameterValue(document, element.ToRoom(elementPhase), field.ParameterId, elementParameters, field.GetFormatOptions(), false);
                case ScheduleFieldType.FromRoom:
                    return ParameterService.GetElementParameterValue(document, element.FromRoom(elementPhase), field.ParameterId, elementParameters, field.GetFormatOptions(), false);
                case ScheduleFieldType.ProjectInfo:
                    return ParameterService.GetElementParameterValue(document, element.Document.ProjectInformation, field.ParameterId, elementParameters, field.GetFormatOptions(), false);
                case ScheduleFieldType.RevitLinkInstance:
                    return ParameterService.GetElementParameterValue(document, instance, field.ParameterId, elementParameters, field.GetFormatOptions(), false);
                case ScheduleFieldType.RevitLinkType:
                    return ParameterService.GetElementParameterValue(document, revitLinkType, field.ParameterId, elementParameters, field.GetFormatOptions(), false);
                default:
                    if (!HiddenFields.Contains(fieldIndex))
                    {
                        invalidFields.Add(fieldIndex);
                    }
                    return "[INVALID]";
            }
        }

        /// <summary>
        /// Checks if a field is a broken built-in parameter and handles it appropriately
        /// </summary>
        /// <param name="field">Schedule field</param>
        /// <param name="fieldIndex">Field index</param>
        /// <param name="invalidFields">List to populate with invalid field indexes</param>
        /// <returns>True if field is a broken built-in parameter</returns>
        private bool IsBrokenBuiltInParameter(ScheduleField field, int fieldIndex, List<int> invalidFields)
        {
            bool isBroken = brokenBuiltInParameters.Contains(RevitApiHelper.GetIntValue(field.ParameterId));
            if (isBroken && !HiddenFields.Contains(fieldIndex))
            {
                invalidFields.Add(fieldIndex);
            }
            return isBroken;
        }

        /// <summary>
        /// Fills invalid fields from the schedule data
        /// </summary>
        /// <param name="schedule">Schedule to get data from</param>
        /// <param name="hash">Element hash</param>
        /// <param name="invalidFields">List of invalid field indexes</param>
        /// <param name="str">List of field values to update</param>
        private void FillInvalidFieldsFromSchedule(ViewSchedule schedule, string hash, List<int> invalidFields, List<string> str)
        {
            foreach (int i in invalidFields)
            {
                if (ScheduleRowsHashMap.ContainsKey(hash))
                {
                    int row = ScheduleRowsHashMap[hash];
                    try
                    {
                        str[i] = schedule.GetCellText(SectionType.Body, row, i);
                    }
                    catch (Exception e)
                    {
                        LoggerService.LogException(e);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the phase of a RevitLinkInstance based on the schedule
        /// If we encounter linkInstance we know in advance we calculate its phase and store it in dictionary
        /// </summary>
        /// <param name="instance">The RevitLinkInstance</param>
        /// <param name="schedule">The ViewSchedule containing the instance</param>
        /// <returns>The phase of the RevitLinkInstance</returns>
        public Phase GetLinkInstancePhaseForSchedule(RevitLinkInstance instance, ViewSchedule schedule)
        {
            if (InstancePhases.ContainsKey(instance.UniqueId))
            {
                return InstancePhases[instance.UniqueId];
            }
            Phase phase = ElementFilter.GetLinkInstancePhaseForView(instance, schedule);
            InstancePhases.Add(instance.UniqueId, phase);
            return phase;
        }

        /// <summary>
        /// Generates a hash string for the input string using SHA256
        /// </summary>
        /// <param name="input">The input string to generate the hash for</param>
        /// <returns>The generated hash string</returns>
        private static string GetHash(string input)
        {
            byte[] hashBytes;
            using (SHA256 sha256 = SHA256.Create())
            {
                hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Concatenates a list of strings into a single string
        /// </summary>
        /// <param name="str">The list of strings to concatenate</param>
        /// <returns>The concatenated string</returns>
        private static string ConcatElementsString(List<string> str)
        {
            return string.Join(((char)127).ToString(), str);
        }

    }

}
