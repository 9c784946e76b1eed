/*
 * Reads and writes the plain-text configuration files of the room/door renumbering tool and turns
 * loaded rules into door number parts. Rule files hold "<type>;<value>" lines, exclusion files
 * hold "<expression>;<include|exclude>" lines, and the room-name file holds one name per line.
 * Every loader skips empty lines and lines starting with '#', cuts off trailing '#' comments and
 * trims what is left. GetDefaultRules uses the rule file when it is valid and otherwise
 * regenerates it from built-in lines. GetRuleValueFor builds one value per rule for a door,
 * relying on the incrementer helpers, which GetIncrementerIndex inverts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Models;

namespace SyvoVex.Services
{
    public static class PlanToolService
    {
        const char ruleValuesDelimiter = ';';
        const char commentsChar = '#';

        /// <summary>
        /// Maps delimiter display labels to the single character written to file. ValueToStoreValue
        /// is applied on save and StoreValueToValue on load for delimiter rules only, so "-
        /// (Hyphen)" is saved as "-" and read back as "- (Hyphen)"; unknown values pass through
        /// unchanged in both directions.
        /// </summary>
        static readonly Dictionary<string, string> StoreValues = new Dictionary<string, string>
        {
            { "- (Hyphen)", "-" },
            { ". (Period)", "." },
            { "/ (Slash)", "/" },
            { "_ (Underscore)", "_" }
        };

        private static string ValueToStoreValue(string value)
        {
            if (!StoreValues.Keys.Contains(value))
                return value;
            else
                return StoreValues[value];
        }

        private static string StoreValueToValue(string value)
        {
            if (!StoreValues.Values.Contains(value))
                return value;
            else
                return StoreValues.First(pair => pair.Value == value).Key;
        }

        /// <summary>
        /// Format string with {0} for the plugin version and {1} for the release date; every header
        /// line starts with '#', so the loaders skip it when the file is read back.
        /// </summary>
        const string rulesDescriptionText =
@"#------------------------------------------------------------------------------------------------------------
# Configuration file for the Braledor Addin for Revit Room/Door Renumbering tool.
# Version: {0}
# Release Date: {1}
#
#   Formatting
#   <Rule type>;<Rule format value>
#
# Valid Rule Types:
#   0 = NoType
#   1 = DoorParameter
#   2 = ProjectParameter
#   3 = RoomParameter
#   4 = Delimiter
#   5 = Incrementer
#   6 = Text
#
# Valid Delimiter Values:
#   . (period)
#   - (Hyphen)
#   / (backslash)
#   _ (underscore)
#
# Valid Incrementer Values:
#   Alphabetical
#   Numerical
#
#   # Comment lines
#-----------------------------------------------------------------------------------------------------
#3;Number       # Sample for using the Room Number parameter.
#4;-            # Sample showing the hyphen as the delimiter
#5;Alphabetical # Sample showing the Alphabetical incrementing.
";
        /// <summary>
        /// Lines without '#' (Corr, Corridor, Hall, Vestibule) are real entries, so a freshly
        /// created file yields these four names on the next read.
        /// </summary>
        const string rdrRoomNamesDescriptionText =
@"#--------------------------------------------------------------
#	Braledor Room to Door Renumbering tool
#	
#---------------------------------------------------------------
#	Add room names that should not control Door Numbering.
#
Corr
Corridor
Hall
Vestibule
";
        /// <summary>
        /// Has no placeholders, so the version and date arguments passed with it in
        /// SaveRoomsExpressionsToExclude are ignored.
        /// </summary>
        const string roomExcludeByExpressionDescriptionText =
@"#--------------------------------------------------------------
#	Braledor Room to Door Renumbering tool
#	
#---------------------------------------------------------------
#	Add room ids that should exclude from Door Numbering.
#
#---------------------------------------------------------------
#
#   Formatting
#   <Expression>;<Condition>
#
#---------------------------------------------------------------
#
";

        public static void SaveRules(RulesConfigModel rulesModel, string filePath)
        {
            LoggerService.LogInfo($"Saving rules to {filePath}");
            // FileMode.Create replaces any existing file, so the whole file is rewritten from the
            // model each time.
            using (var outputFile = new StreamWriter(new FileStream(filePath, FileMode.Create)))
            {
                outputFile.WriteLine(string.Format(rulesDescriptionText, ServiceManager.ZenvatroPluginVersion, ServiceManager.ReleaseDate.ToString("MM/dd/yyyy")));
                foreach (var rule in ToRuleLines(rulesModel))
                {
                    outputFile.WriteLine(rule);
                }
            }
        }

        /// <summary>
        /// Produces one line per rule from the enum's integer value and the stored form of the
        /// value, e.g. a delimiter rule with "- (Hyphen)" becomes "&lt;delimiter type
        /// number&gt;;-".
        /// </summary>
        public static string[] ToRuleLines(RulesConfigModel rulesModel)
        {
            var ruleLines = new string[rulesModel.Rules.Count];
            for (var i = 0; i < ruleLines.Length; i++)
            {
                var rule = rulesModel.Rules[i];
                var leftText = Convert.ToString((int)rule.Type);
                var rightText = ValueToStoreValue(rule.Value);
                ruleLines[i] = string.Format("{0}{1}{2}", leftText, ruleValuesDelimiter, rightText);
            }
            return ruleLines;
        }

        public static void SaveRoomsExpressionsToExclude(ExcludeRoomsConfigModel excludeRoomsConfig, string filePath)
        {
            LoggerService.LogInfo($"Saving rules to {filePath}");
            using (var outputFile = new StreamWriter(new FileStream(filePath, FileMode.Create)))
            {
                outputFile.WriteLine(string.Format(roomExcludeByExpressionDescriptionText, ServiceManager.ZenvatroPluginVersion, ServiceManager.ReleaseDate.ToString("MM/dd/yyyy")));
                foreach (var rule in ToRoomsToExcludeExpressionLines(excludeRoomsConfig))
                {
                    outputFile.WriteLine(rule);
                }
            }
        }

        public static string[] ToRoomsToExcludeExpressionLines(ExcludeRoomsConfigModel rulesModel)
        {
            var ruleLines = new string[rulesModel.ExcludedRoomViewModels.Count];
            for (var i = 0; i < ruleLines.Length; i++)
            {
                var rule = rulesModel.ExcludedRoomViewModels[i];
                var leftText = rule.RoomName;
                // Writes the boolean as the words that IsValidAction accepts on load.
                var rightText = rule.IsExcluded ? "exclude" : "include";
                ruleLines[i] = string.Format("{0}{1}{2}", leftText, ruleValuesDelimiter, rightText);
            }
            return ruleLines;
        }

        /// <summary>
        /// Returns null when there is no path or file, but an empty model when the file exists and
        /// fails to parse, so callers can tell the two apart.
        /// </summary>
        public static RulesConfigModel LoadRules(string filePath, Document document)
        {
            if (filePath == null) return null;
            if (!File.Exists(filePath)) return null;

            try
            {
                return LoadRules(File.ReadAllLines(filePath), document);
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo("Loading rules Failed.");
                LoggerService.LogException(ex);
                return new RulesConfigModel();
            }
        }
        public static RulesConfigModel LoadRules(string[] lines, Document document)
        {
            var rulesConfigModel = new RulesConfigModel();

            foreach (var line in lines)
            {
                // The empty check must come before line[0], which would throw on an empty string.
                if (line == string.Empty || line[0] == commentsChar) continue;

                //Removing comments for each line.
                var ruleString = line.Split(commentsChar)[0].Trim();
                if (ruleString == string.Empty) continue;

                (string leftString, string rightString) = ReadTuple(ruleString);
                // A non-numeric type throws FormatException; with undefined numbers also rejected
                // below, a single bad line fails the whole file.
                var typeValue = Convert.ToInt32(leftString);

                if (!System.Enum.IsDefined(typeof(FieldType), typeValue))
                    throw new Exception("Invalid rule FieldType setting.");

                rulesConfigModel.AddRule(new RuleModel(document)
                {
                    Type = (FieldType)typeValue,
                    Value = (FieldType)typeValue == FieldType.Delimiter ? StoreValueToValue(rightString) : rightString,
                });

            }
            return rulesConfigModel;
        }

        /// <summary>
        /// Unlike LoadRules, any parse failure here returns null, the same result as a missing
        /// file.
        /// </summary>
        public static Dictionary<string, bool> LoadRoomsExpressionsToExclude(string filePath)
        {
            if (filePath == null) return null;
            if (!File.Exists(filePath)) return null;

            try
            {
                return LoadRoomsExpressionToExclude(File.ReadAllLines(filePath));
            }
            catch
            {
                LoggerService.LogInfo("Loading rooms Failed.");
                return null;
            }
        }

        public static Dictionary<string, bool> LoadRoomsExpressionToExclude(string[] lines)
        {
            var retVal = new Dictionary<string, bool>();

            foreach (var line in lines)
            {
                if (!TryParseRuleString(line, out var ruleString))
                    continue;

                (var expression, var action) = ReadTuple(ruleString);
                // Only the action is case-insensitive; the expression keeps its case and is used
                // as the dictionary key as written.
                var lowerAction = action.ToLowerInvariant();

                if (!IsValidAction(lowerAction))
                    throw new Exception("Invalid room include/exclude option.");

                UpdateExpressionDictionary(retVal, expression, lowerAction);
            }

            return retVal;
        }

        private static bool TryParseRuleString(string line, out string ruleString)
        {
            ruleString = string.Empty;

            if (line == string.Empty || line[0] == commentsChar)
                return false;

            ruleString = line.Split(commentsChar)[0].Trim();
            return ruleString != string.Empty;
        }

        private static bool IsValidAction(string action)
        {
            return action == "exclude" || action == "include";
        }

        /// <summary>
        /// Merges duplicate expressions so that exclude wins: "Lobby;include" then "Lobby;exclude"
        /// gives true, and the reverse order also stays true because an existing true is never
        /// overwritten.
        /// </summary>
        private static void UpdateExpressionDictionary(Dictionary<string, bool> expressions, string expression, string action)
        {
            var shouldExclude = action == "exclude";

            if (expressions.TryGetValue(expression, out bool currentValue))
            {
                if (!currentValue && shouldExclude)
                {
                    expressions[expression] = true;
                }
            }
            else
            {
                expressions.Add(expression, shouldExclude);
            }
        }

        /// <summary>
        /// When the rule file is missing, unreadable or not valid, the three built-in lines (room
        /// Number, '.' delimiter, alphabetical incrementer) are parsed and saved over the file
        /// before being returned.
        /// </summary>
        public static RulesConfigModel GetDefaultRules(Document document)
        {
            var configFile = Constants.RenumberingRulesDefaultConfig;
            var rules = LoadRules(configFile, document);
            if (rules != null && rules.IsValid()) return rules;

            var defaultRuleLines = new string[] { "3;Number", "4;.", "5;Alphabetical" };
            rules = LoadRules(defaultRuleLines, document);
            SaveRules(rules, configFile);
            return rules;
        }

        /// <summary>
        /// When the file does not exist, it is created with the default text, but this call still
        /// returns an empty list; the defaults appear on the next call. Read or write errors are
        /// logged and the names read so far are returned.
        /// </summary>
        public static List<string> GetRDRRoomNames()
        {
            var result = new List<string>();
            try
            {
                if (File.Exists(Constants.RDRRoomNamesConfig))
                {
                    var lines = File.ReadAllLines(Constants.RDRRoomNamesConfig);
                    foreach (var line in lines)
                    {
                        if (line == string.Empty || line[0] == commentsChar) continue;

                        //Removing comments for each line.
                        var roomName = line.Split(commentsChar)[0].Trim();
                        if (roomName == string.Empty) continue;

                        result.Add(roomName);
                    }
                }
                else
                {
                    LoggerService.LogInfo("Creating RDRRoomNames.txt file.");
                    using (var outputFile = new StreamWriter(new FileStream(Constants.RDRRoomNamesConfig, FileMode.Create)))
                    {
                        outputFile.WriteLine(string.Format(rdrRoomNamesDescriptionText));
                    }
                }
            }
            catch
            {
                LoggerService.LogInfo("Loading RDRRoomNames Failed.");
            }

            return result;
        }

        /// <summary>
        /// Requires exactly one ';' in the rule; any other count throws, which aborts the calling
        /// loader.
        /// </summary>
        private static Tuple<string, string> ReadTuple(string ruleString)
        {
            var nameValueStrings = ruleString.Split(ruleValuesDelimiter);
            if (nameValueStrings.Length != 2)
                throw new Exception("Invalid rule setting.");

            return Tuple.Create(nameValueStrings[0], nameValueStrings[1]);
        }

        /// <summary>
        /// Extension that turns one rule into its text for a door. Door parameters are looked up on
        /// the instance first and then on its type; project and room parameters are matched by
        /// definition name. A missing parameter or a null room gives an empty string, and Text or
        /// any other type returns the stored value as is.
        /// </summary>
        public static string GetRuleValueFor(this RuleModel rule, FamilyInstance door, int incrementIndex, Element room = null)
        {
            Document doc = door.Document;
            string retVal = string.Empty;
            switch (rule.Type)
            {
                case FieldType.DoorParameter:
                    var parameter = door.GetParameters(rule.Value).FirstOrDefault() ?? door.Symbol.GetParameters(rule.Value).FirstOrDefault();
                    retVal = parameter != null ? ParameterService.GetFamilyInstanceParameterValue(doc, door, parameter.Id, null, true) : string.Empty;
                    break;
                case FieldType.ProjectParameter:
                    Element projectInfo = doc.ProjectInformation;
                    var projectParameter = projectInfo.GetOrderedParameters().FirstOrDefault(p => p.Definition.Name == rule.Value);
                    retVal = projectParameter != null ? ParameterService.GetElementParameterValue(doc, projectInfo, projectParameter.Id, null, true) : string.Empty;
                    break;
                case FieldType.RoomParameter:
                    var roomParameter = room?.GetOrderedParameters().FirstOrDefault(p => p.Definition.Name == rule.Value);
                    if (roomParameter != null) retVal = ParameterService.GetElementParameterValue(doc, room, roomParameter.Id, null, true);
                    break;
                case FieldType.Incrementer:
                    retVal = GetIncrementerValue(rule.Value, incrementIndex);
                    break;
                case FieldType.Delimiter:
                    // Keeps only the first space-separated token, so the loaded display value "-
                    // (Hyphen)" yields "-".
                    retVal = rule.Value.Split(' ')[0];
                    break;
                default:
                    retVal = rule.Value;
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Takes a zero-based index. Numerical returns index + 1; Alphabetical builds up to three
        /// letters: 0 gives "A", 25 gives "Z", 26 gives "AA" (26 % 26 = 0 → 'A', then 26 / 26 = 1 →
        /// (1 - 1) % 26 = 0 → 'A'), 701 gives "ZZ" and 702 gives "AAA". Higher letters are not
        /// produced, and a negative index or an unknown type returns empty.
        /// </summary>
        static string GetIncrementerValue(string incrementorType, int incrementIndex)
        {
            if (incrementIndex < 0) return string.Empty;
            if (incrementorType == "Numerical")
            {
                return Convert.ToString(incrementIndex + 1);
            }
            else if (incrementorType == "Alphabetical")
            {
                string result = string.Empty;
                var letterRange = 26;
                var oneCharInt = (int)(incrementIndex % letterRange);
                result = result + (char)(oneCharInt + 65);
                incrementIndex /= letterRange;
                if (incrementIndex == 0) return result;
                var twoCharInt = (int)((incrementIndex - 1) % letterRange);
                result = (char)(twoCharInt + 65) + result;
                incrementIndex = (incrementIndex - 1) / letterRange;
                if (incrementIndex == 0) return result;
                var threeCharInt = (int)((incrementIndex - 1) % letterRange);
                result = (char)(threeCharInt + 65) + result;
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes a one-based index and shifts it to zero-based, so 1 gives "A" or "1"; any type
        /// other than Alphabetic is treated as Numerical.
        /// </summary>
        public static string GetIncrementerValue(IncrementingType incrementingType, int incrementIndex)
        {
            var incrementerValue = incrementingType == IncrementingType.Alphabetic ? "Alphabetical" : "Numerical";
            return GetIncrementerValue(incrementerValue, incrementIndex - 1);
        }

        /// <summary>
        /// Inverts the one-based incrementer text: digits are parsed directly, and one to three
        /// uppercase letters are read as base 26 with A = 1, e.g. "AA" → 1*26 + 1 = 27 and "ZZ" →
        /// 26*26 + 26 = 702. Lowercase letters, longer strings or empty input return -1.
        /// </summary>
        public static int GetIncrementerIndex(string incrementerValue)
        {
            var incrementingType = -1;

            if (int.TryParse(incrementerValue, out int parsedValue))
            {
                incrementingType = parsedValue;
            }
            else if (!string.IsNullOrEmpty(incrementerValue) && incrementerValue.Count() <= 3)
            {
                if (incrementerValue.All(c => c <= 'Z' && c >= 'A'))
                {
                    parsedValue = 0;
                    var letterRange = 26;
                    for (var i = 0; i < incrementerValue.Count(); i++)
                    {
                        parsedValue += ((incrementerValue[i] - 64) * (int)Math.Pow(letterRange, (incrementerValue.Count() - i - 1)));
                    }
                    incrementingType = parsedValue;
                }
            }

            return incrementingType;
        }
    }
}
