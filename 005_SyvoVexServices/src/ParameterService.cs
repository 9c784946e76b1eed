using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SyvoVex.Models;
using SyvoVex.Models.FindAndReplace;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common;
using SyvoVex.Services.Parameters;
using IFailuresPreprocessor = Autodesk.Revit.DB.IFailuresPreprocessor;
using Wall = Autodesk.Revit.DB.Wall;

namespace SyvoVex.Services;

/// <summary>
///  Static service class.
///  Contains operations for managing parameters.
/// </summary>
public static class ParameterService
{
    private const string ElementIdParameterDefinitionName = "Instance_BraledorPluginElementId";
    public const string OVTHardwareSet = "OVT Hardware Set";
    public const string OVTHardwareNotes = "OVT Hardware Notes";
    public const string OVTHardwareProducts = "OVT Hardware Products";
    public const string OVTHardwareElec = "OVT Hardware Elec";
    public const string invalidValuesString = "[INVALID]";
    public const string emptyValuesString = "Blank";      

    private const string sharedParametersFileContent = 
        "\r\n# This is a Revit shared parameter file.\r\n# Do not edit manually.\r\n*META\tVERSION\tMINVERSION\r\nMETA\t2\t1\r\n*GROUP\tID\tNAME\r\nGROUP\t1\tDOORS\r\n*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE\r\nPARAM\te1975802-f0a8-45bc-981e-5f1c2e98682d\tOVT Hardware Products\tTEXT\t\t1\t1\tSydero auto-generated Instance-based Text parameter.  Intended for use in a door schedule.  Sydero can auto-populate door hardware-specific product information.\t1\t0\r\nPARAM\t0d6b661d-1b88-4ebc-b39e-26850720982a\tOVT Hardware Notes\tTEXT\t\t1\t1\tSydero auto-generated Instance-based Text parameter.  Intended for use in a door schedule.  Sydero can auto-populate door hardware-specific notes and operational descriptions.\t1\t0\r\nPARAM\t65c7be28-8276-42f6-9811-9618921ca61e\tOVT Hardware Elec\tYESNO\t\t1\t1\tSydero auto-generated Instance-based Yes/No parameter.  Intended for use in a door schedule.  Sydero can auto-populate door hardware-specific electrical requirements.  (Y - Various electrical types, could be AC or DC powered)\t1\t0\r\nPARAM\t8c898fd5-be8b-465a-a135-6cacce99113c\tOVT Hardware Set\tTEXT\t\t1\t1\tSydero generated Instance based Text parameter.  Intended for use in a door schedule; use the Braledor plugin for Revit to retrieve hardware sets from Braledor and populate the schedule.  See braledor.example for more information.\t1\t0\r\n";
      
    public static string BraledorParametersConfig { get; set; } = Constants.BraledorParametersConfig;  

    private static bool WidthAndHeightDetected { get; set; } 

    public static ElementMulticategoryFilter CategoryFilter =>
        new ElementMulticategoryFilter(new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Doors,
            BuiltInCategory.OST_CurtainWallPanels
        });

    public static void DetectWidthAndHeight(ViewSchedule doorSchedule)
    {
        var fields = doorSchedule.Definition.GetFieldOrder()
            .Select(fieldId => doorSchedule.Definition.GetField(fieldId)).ToList();

        var detectWidth = fields.Any(field =>
            RevitApiHelper.GetIntValue(field.ParameterId) == RevitApiHelper.GetIntValue(new ElementId(BuiltInParameter.DOOR_WIDTH)));
        var detectHeight = fields.Any(field =>
            RevitApiHelper.GetIntValue(field.ParameterId) == RevitApiHelper.GetIntValue(new ElementId(BuiltInParameter.DOOR_HEIGHT)));

        WidthAndHeightDetected = detectWidth && detectHeight;
    }

    public static void RemoveElementIdParameter(Document document)
    {
        try
        {
            var elementIdParameters = new FilteredElementCollector(document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>()
                .Where(x => x.Name == ElementIdParameterDefinitionName).ToList();
            if (elementIdParameters.Any())
            {
                using var trx = new Transaction(document, $"Delete the '{ElementIdParameterDefinitionName}' Parameter");
                trx.Start();
                foreach (var element in elementIdParameters)
                    document.Delete(element.Id);

                trx.Commit();
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }

    public static ElementId ElementIdParameterId { get; set; }

    public static Guid ElementIdParameterGUID { get; set; }


    public static bool CheckOvtParameterExists(Document document, IFailuresPreprocessor pp = null)
    {
        var retVal = false;
        var currentApplication = document.Application;
        var originSharedPFile = document.Application.SharedParametersFilename;
        try
        {      

            currentApplication.SharedParametersFilename = BraledorParametersConfig;
            foreach (DefinitionGroup group in currentApplication.OpenSharedParameterFile().Groups)
            {
                using var trx = new Transaction(document);
                try
                { 
                    if (pp != null)
                    {
                        var options = trx.GetFailureHandlingOptions();
                        options.SetFailuresPreprocessor(pp);
                        trx.SetFailureHandlingOptions(options);
                    }

                    trx.Start("Adding Braledor Parameters");

                    Definition definition = group.Definitions.Last();
                    try
                    {
                        if (document.ParameterBindings.Contains(definition))
                        {
                            retVal = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerService.LogException(ex);
                    }

                    trx.Commit();
                }
                catch
                {
                    trx.RollBack();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
        finally
        {
            currentApplication.SharedParametersFilename = originSharedPFile;
        }
        return retVal;
    }

    public static SharedParameterElement CreateParameters(Document document, IFailuresPreprocessor pp = null)
    {
        SharedParameterElement parameter = null;
        var currentApplication = document.Application;
        var originSharedPFile = currentApplication.SharedParametersFilename;

        try
        {
            var file = LoadSharedParametersFile(currentApplication);

            var category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            var modelCatergorySet = currentApplication.Create.NewCategorySet();
            modelCatergorySet.Insert(category);

            foreach (DefinitionGroup group in file.Groups)
            {
                using var trx = new Transaction(document);
                try
                {
                    if (pp != null)
                    {
                        var options = trx.GetFailureHandlingOptions();
                        options.SetFailuresPreprocessor(pp);
                        trx.SetFailureHandlingOptions(options);
                    }

                    trx.Start("Adding Braledor Parameters");
                    foreach (Definition definition in group.Definitions)
                    {
                        try
                        {
                            var binding = currentApplication.Create.NewInstanceBinding(modelCatergorySet);
                            if (!document.ParameterBindings.Contains(definition))
                            {
                                document.ParameterBindings.Insert(definition, binding, GroupTypeId.Text);
                            }

                            parameter = SharedParameterElement.Lookup(document, ((ExternalDefinition)definition).GUID);
                            parameter.GetDefinition().SetAllowVaryBetweenGroups(document, true);
                        }
                        catch (Exception ex)
                        {
                            LoggerService.LogException(ex);
                        }
                    }

                    trx.Commit();
                }
                catch
                {
                    trx.RollBack();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
        finally
        {
            currentApplication.SharedParametersFilename = originSharedPFile;
        }

        return parameter;
    }

    public static Parameter? GetElementParameter(Document document, Element element, ElementId parameterId)
    {
        if (element == null || parameterId == null) return null;

        var parameterVar = document.GetElement(parameterId);
        Parameter? parameter = null;

        if (RevitApiHelper.GetIntValue(parameterId) < RevitApiHelper.GetIntValue(ElementId.InvalidElementId))
            parameter = element.get_Parameter((BuiltInParameter)RevitApiHelper.GetIntValue(parameterId));
        else if (RevitApiHelper.GetIntValue(parameterId) > RevitApiHelper.GetIntValue(ElementId.InvalidElementId))
        {
            if (parameterVar.GetType() == typeof(SharedParameterElement))
                parameter = element.GetParameterByDefintion(((ParameterElement)parameterVar).GetDefinition(),
                    ((SharedParameterElement)parameterVar).GuidValue);
            else
                parameter = element.GetParameterByDefintion(((ParameterElement)parameterVar).GetDefinition(),
                    Guid.Empty);
        }

        return parameter == null ||
               !parameter.HasValue 
               || parameterVar is SharedParameterElement && !parameter.IsShared
            ? null
            : parameter;
    }


    public static IList<SharedParameterElement> CreateHWParameters(Document document, IFailuresPreprocessor? failuresPreprocessor = null)
    {
        var parameterElements = new List<SharedParameterElement>();
        var currentApplication = document.Application;
        var originSharedPFile = currentApplication.SharedParametersFilename;

        try
        {
            var file = LoadSharedParametersFile(currentApplication);

            var category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            var modelCatergorySet = currentApplication.Create.NewCategorySet();
            modelCatergorySet.Insert(category);

            foreach (DefinitionGroup definitionGroup in file.Groups)
            {
                ProcessDefinitionGroupForHWParameters(document, definitionGroup, currentApplication, modelCatergorySet,
                    parameterElements, failuresPreprocessor);
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
        finally
        {
            currentApplication.SharedParametersFilename = originSharedPFile;
        }

        return parameterElements;
    }

    private static void ProcessDefinitionGroupForHWParameters(Document document, DefinitionGroup definitionGroup, 
        Autodesk.Revit.ApplicationServices.Application application, CategorySet categorySet, 
        List<SharedParameterElement> parameterElements, IFailuresPreprocessor? failuresPreprocessor)
    {
        using var trx = new Transaction(document);
        try
        {
            ConfigureFailureHandling(trx, failuresPreprocessor);
            trx.Start("Adding Braledor Parameters");

            foreach (Definition definition in definitionGroup.Definitions)
            {
                ProcessDefinitionForHWParameters(document, definition, application, categorySet, parameterElements);
            }

            trx.Commit();
        }
        catch
        {
            trx.RollBack();
        }
    }

    private static void ProcessDefinitionForHWParameters(Document document, Definition definition, 
        Autodesk.Revit.ApplicationServices.Application application, CategorySet categorySet, 
        List<SharedParameterElement> parameterElements)
    {
        try
        {
            var binding = application.Create.NewInstanceBinding(categorySet);
            if (!document.ParameterBindings.Contains(definition))
            {
                document.ParameterBindings.Insert(definition, binding, GroupTypeId.Text);
            }

            var param = SharedParameterElement.Lookup(document, ((ExternalDefinition)definition).GUID);
            TrySetAllowVaryBetweenGroups(param, document);

            parameterElements.Add(param);
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }

    private static void TrySetAllowVaryBetweenGroups(SharedParameterElement param, Document document)
    {
        try
        {
            param.GetDefinition().SetAllowVaryBetweenGroups(document, true);
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }

    internal static void ConfigureFailureHandling(Transaction tx, IFailuresPreprocessor? failuresPreprocessor)
    {
        if (failuresPreprocessor != null)
        {
            var options = tx.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(failuresPreprocessor);
            tx.SetFailureHandlingOptions(options);
        }
    }

    public static IList<SharedParameterElement> GetDocumentHWParameters(Document document, IFailuresPreprocessor? failuresPreprocessor = null)
    {
        var parameters = new List<SharedParameterElement>();
        var currentApplication = document.Application;
        var originSharedPFile = currentApplication.SharedParametersFilename;
        try
        {
            IList<Guid> parameterGuids = new List<Guid>();

            var file = LoadSharedParametersFile(currentApplication);

            foreach (DefinitionGroup definitionGroup in file.Groups)
            {
                foreach (Definition definition in definitionGroup.Definitions)
                {
                    parameterGuids.Add((definition as ExternalDefinition)!.GUID);
                }
            }

            foreach (var parameterGuid in parameterGuids)
            {
                var param = SharedParameterElement.Lookup(document, parameterGuid);
                if (param is not null)
                {
                    parameters.Add(param);
                }
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
        finally
        {
            currentApplication.SharedParametersFilename = originSharedPFile;
        }
           
        return parameters;        
    }
    
    public static List<SharedParameterElement> CreateAdvParameters(Document document, out int countOfParametersCreated, IFailuresPreprocessor pp = null)
    {
        var parameterss = new List<SharedParameterElement>();
        countOfParametersCreated = 0;
        var currentApplication = document.Application;
        var originSharedPFile = currentApplication.SharedParametersFilename;

        try
        {
            var file = LoadSharedParametersFile(currentApplication);

            var category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            var modelCatergorySet = currentApplication.Create.NewCategorySet();
            modelCatergorySet.Insert(category);

            foreach (DefinitionGroup definitionGroup in file.Groups)
            {
                ProcessDefinitionGroupForAdvParameters(document, definitionGroup, currentApplication, modelCatergorySet, 
                    parameterss, ref countOfParametersCreated, pp);
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
        finally
        {
            currentApplication.SharedParametersFilename = originSharedPFile;
        }
        return parameterss;
    }

    private static void ProcessDefinitionGroupForAdvParameters(Document document, DefinitionGroup definitionGroup, 
        Autodesk.Revit.ApplicationServices.Application application, CategorySet categorySet, 
        List<SharedParameterElement> parameterss, ref int countOfParametersCreated, IFailuresPreprocessor pp)
    {
        using var trx = new Transaction(document);
        try
        {
            ConfigureFailureHandling(trx, pp);
            trx.Start("Adding Braledor Parameters");

            foreach (Definition definition in definitionGroup.Definitions)
            {
                ProcessDefinitionForAdvParameters(document, definition, application, categorySet, 
                    parameterss, ref countOfParametersCreated);
            }

            trx.Commit();
        }
        catch
        {
            trx.RollBack();
        }
    }

    private static void ProcessDefinitionForAdvParameters(Document document, Definition definition, 
        Autodesk.Revit.ApplicationServices.Application application, CategorySet categorySet, 
        List<SharedParameterElement> parameterss, ref int countOfParametersCreated)
    {
        try
        {
            var binding = application.Create.NewInstanceBinding(categorySet);
            if (!document.ParameterBindings.Contains(definition))
            {
                document.ParameterBindings.Insert(definition, binding, GroupTypeId.Text);
                countOfParametersCreated++;
            }

            var param = SharedParameterElement.Lookup(document, ((ExternalDefinition)definition).GUID);
            if (param.GetDefinition().Name != ParameterService.OVTHardwareElec)
            {
                param.GetDefinition().SetAllowVaryBetweenGroups(document, true);
            }

            parameterss.Add(param);
        }
        catch
        {
            // ignored
        }
    }

    public static DefinitionFile LoadSharedParametersFile(Application application)
    {
        application.SharedParametersFilename = BraledorParametersConfig;
        
        if (!File.Exists(application.SharedParametersFilename))
        {
            application.SharedParametersFilename = BraledorParametersConfig;
            using var sw = new StreamWriter(new FileStream(application.SharedParametersFilename, FileMode.Create));
            sw.Write(sharedParametersFileContent);
        }
        return application.OpenSharedParameterFile();
    }

    public static string GetDocumentTitle(Document document)
    {
        if (document is null)
        {
            return null;
        }
        
        var documentName = string.Empty;
        if (!string.IsNullOrEmpty(document.PathName))
        {
            documentName = Path.GetFileNameWithoutExtension(document.PathName);
        }

        if (documentName == string.Empty)
        {
            documentName = document.Title;
        }

        return documentName;
    }

    public static List<string> GetElementParameterValues(Document document, ViewSchedule schedule, 
        RevitLinkInstance instance, FamilyInstance element, ElementInScheduleMatcher matcher, string braledorModelId)
    {
        var elType = instance?.GetTypeId();
        RevitLinkType linkType = null;
        if (elType is not null)
        {
            linkType = document.GetElement(elType) as RevitLinkType;
        }

        var parameters = new ParameterCollection(element!.Parameters, element.Symbol.Parameters);
        var result = new List<string>
        {
            $"{braledorModelId}:{element.UniqueId}",
            braledorModelId,
            element.Document?.Title,
            schedule.Name,
            GetFamilyInstanceParameterValue(document, element, new ElementId(BuiltInParameter.SCHEDULE_LEVEL_PARAM), parameters)
        };

        var hostPhase = linkType is null
            ? matcher.HostPhase
            : matcher.GetLinkInstancePhaseForSchedule(instance, schedule);

        var fromRoom = Extensions.FromRoom(element, hostPhase);
        var toRoom = Extensions.ToRoom(element, hostPhase);
        var doorRoom = Extensions.Room(element);

        for (var i = 0; i < schedule.Definition.GetFieldCount(); i++)
        {
            var field = schedule.Definition.GetField(i);
            if (field.IsHidden)
            {
                continue;
            }
                
            switch (field.FieldType)
            {
                case ScheduleFieldType.Instance:
                case ScheduleFieldType.ElementType:
                    result.Add(GetFamilyInstanceParameterValue(document, element, field.ParameterId, parameters,   
                        field.GetFormatOptions()));
                    break;
                case ScheduleFieldType.FromRoom:
                    result.Add(GetElementParameterValue(document, fromRoom, field.ParameterId, parameters,
                        field.GetFormatOptions()));
                    break;
                case ScheduleFieldType.ToRoom:
                    result.Add(GetElementParameterValue(document, toRoom, field.ParameterId, parameters,  
                        field.GetFormatOptions()));
                    break;
                case ScheduleFieldType.ProjectInfo:
                    result.Add(GetElementParameterValue(document, element.Document.ProjectInformation, field.ParameterId, 
                        parameters, field.GetFormatOptions()));
                    break;
                case ScheduleFieldType.RevitLinkInstance:
                    result.Add(GetElementParameterValue(document, instance, field.ParameterId, parameters, 
                        field.GetFormatOptions()));
                    break;
                case ScheduleFieldType.RevitLinkType:
                    result.Add(GetElementParameterValue(document, linkType, field.ParameterId, parameters,  
                        field.GetFormatOptions()));
                    break;
                default:
                    result.Add(matcher.GetElementFieldScheduleValue(element.Id, i));
                    break;
            }
        }

        if (!WidthAndHeightDetected)
        {
            result.Add(GetFamilyInstanceParameterValue(document, element, new ElementId(BuiltInParameter.DOOR_WIDTH), parameters));
            result.Add(GetFamilyInstanceParameterValue(document, element, new ElementId(BuiltInParameter.DOOR_HEIGHT), parameters));                
        }
            
        result.Add(GetFamilyInstanceParameterValue(document, element, new ElementId(BuiltInParameter.ELEM_FAMILY_PARAM), parameters));
        result.Add(GetFamilyInstanceParameterValue(document, element, new ElementId(BuiltInParameter.PHASE_CREATED), parameters));
        result.Add(GetFamilyInstanceParameterValue(document, element, new ElementId(BuiltInParameter.FUNCTION_PARAM), parameters));

        result.Add(GetElementParameterValue(document, toRoom, new ElementId(BuiltInParameter.ROOM_NAME), parameters));
        result.Add(GetElementParameterValue(document, fromRoom, new ElementId(BuiltInParameter.ROOM_NAME), parameters));

        result.Add(GetElementParameterValue(document, toRoom, new ElementId(BuiltInParameter.ROOM_NUMBER), parameters));
        result.Add(GetElementParameterValue(document, fromRoom, new ElementId(BuiltInParameter.ROOM_NUMBER), parameters));

        result.Add(GetElementParameterValue(document, doorRoom, new ElementId(BuiltInParameter.ROOM_AREA), parameters));
        result.Add(GetElementParameterValue(document, doorRoom, new ElementId(BuiltInParameter.ROOM_OCCUPANCY), 
            parameters));
        result.Add(GetElementParameterValue(document, doorRoom, new ElementId(BuiltInParameter.ROOM_DEPARTMENT), 
            parameters));

        if (element.Host is Wall wall)
        {
            result.Add(GetElementParameterValue(document, wall.WallType, new ElementId(BuiltInParameter.FIRE_RATING),
                parameters));
            result.Add(GetElementParameterValue(document, wall.WallType, new ElementId(BuiltInParameter.WALL_ATTR_WIDTH_PARAM), 
                parameters));
            result.Add(wall.WallType.Name);
        }
        else
        {
            result.Add("");
            result.Add("");
            result.Add("");
        }
            
        return result;
    }

    public static bool IsValidParameter(Parameter parameter)
    {
        var parameterType = typeof(Definition);
        var forgeTypeId = parameterType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");
            
        return UseObsoleteParameterLogic()
            ? (ParameterType)parameterType.GetProperty("ParameterType").GetValue(parameter.Definition) ==
              ParameterType.Text
              && ((InternalDefinition)parameter.Definition).VariesAcrossGroups
            : (bool)forgeTypeId.GetMethod("op_Equality").Invoke(null, new object[]
            {
                parameterType.GetMethod("GetDataType").Invoke(parameter.Definition, null),
                parameterType.Assembly.GetType("Autodesk.Revit.DB.SpecTypeId+String").GetProperty("Text").GetValue(null)
            }) && ((InternalDefinition)parameter.Definition).VariesAcrossGroups;
    }

    public static bool IsTextParameter(Definition definition)
    {
        var parameterType = typeof(Definition);
        var forgeTypeId = parameterType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");

        return UseObsoleteParameterLogic()
            ? (ParameterType)parameterType.GetProperty("ParameterType").GetValue(definition) == ParameterType.Text
            : (bool)forgeTypeId.GetMethod("op_Equality").Invoke(null, new object[]
            {
                parameterType.GetMethod("GetDataType").Invoke(definition, null), parameterType.Assembly
                    .GetType("Autodesk.Revit.DB.SpecTypeId+String").GetProperty("Text").GetValue(null)
            });
    }

    public static bool IsYesNoParameter(Definition definition)
    {
        var parameterType = typeof(Definition);
        var forgeTypeId = parameterType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");

        return UseObsoleteParameterLogic()            
            ? (ParameterType)parameterType.GetProperty("ParameterType").GetValue(definition) == ParameterType.YesNo
            : (bool)forgeTypeId.GetMethod("op_Equality").Invoke(null, new object[]
            {
                parameterType.GetMethod("GetDataType").Invoke(definition, null), 
                parameterType.Assembly.GetType("Autodesk.Revit.DB.SpecTypeId+Boolean").GetProperty("YesNo").GetValue(null)
            });
    }

    public static bool FixParameter(Parameter parameter, IFailuresPreprocessor pp = null)
    {
        using var trx = new Transaction(parameter.Element.Document);
        try
        {
            if (pp != null)
            {
                var options = trx.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(pp);
                trx.SetFailureHandlingOptions(options);
            }

            trx.Start("Fixing parameter.");
            (parameter.Definition as InternalDefinition).SetAllowVaryBetweenGroups(parameter.Element.Document, true);
            trx.Commit();
        }
        catch
        {
            trx.RollBack();
        }

        return trx.GetStatus() == TransactionStatus.Committed;
    }

    public static ZenvatroTableData GroupElementsAndAddHeaders(ViewSchedule schedule, List<List<string>> values)
    {
        const int overtutPlaginValuesCount = 13;

        var valuesGroupedById = GroupValuesByBraledorId(values, overtutPlaginValuesCount);

        var headers = BuildHeaderList(schedule);
        valuesGroupedById.Insert(0, headers);

        var outputValues = ConvertToArray(valuesGroupedById);

        return new ZenvatroTableData { Data = outputValues };
    }

    private static List<List<string>> GroupValuesByBraledorId(List<List<string>> values, int countOfAdditionalOvtParameters)
    {
        var valuesGroupedById = new List<List<string>>();

        var valuesGroupedByBraledorId = values.GroupBy(val => val.FirstOrDefault());
        foreach (var groupedValue in valuesGroupedByBraledorId)
        {
            var groupedRevitValue = AddQuantityToGroupedValue(groupedValue, countOfAdditionalOvtParameters);
            valuesGroupedById.Add(groupedRevitValue);
        }

        return valuesGroupedById;
    }

    private static List<string> AddQuantityToGroupedValue(IGrouping<string, List<string>> groupedValue, int countOfAdditionalOvtParameters)
    {
        var groupedRevitValue = groupedValue.First();
        var takeOnly = groupedRevitValue.Count - (countOfAdditionalOvtParameters + (WidthAndHeightDetected ? 0 : 2));                

        var valuesBefore = groupedRevitValue.Take(takeOnly).ToList();
        var valuesAfter = groupedRevitValue.Skip(takeOnly);
        valuesBefore.Add($"{groupedValue.Count()}");
        groupedRevitValue = valuesBefore;
        groupedRevitValue.AddRange(valuesAfter);

        return groupedRevitValue;
    }

    private static List<string> BuildHeaderList(ViewSchedule schedule)
    {
        var headers = new List<string> { "braledorId", "braledorModel", "OVT Revit Model Name", "OVT Schedule Name", "Level" };
        var tempHeaders = new List<string>(headers);
        AddScheduleFieldHeaders(schedule, headers, tempHeaders);
        AddQuantityHeader(headers, tempHeaders);
        AddWidthHeightHeadersIfNeeded(headers);
        AddFixedHeaders(headers);

        return headers;
    }

    private static void AddScheduleFieldHeaders(ViewSchedule schedule, List<string> headers, List<string> tempHeaders)
    {
        for (var i = 0; i < schedule.Definition.GetFieldCount(); i++)
        {
            var field = schedule.Definition.GetField(i);
            if (field.IsHidden)
            {
                continue;
            }
                
            AddHeaderForField(field.ColumnHeading, headers, tempHeaders);
        }
    }

    private static void AddHeaderForField(string columnHeading, List<string> headers, List<string> tempHeaders)
    {
        if (string.IsNullOrEmpty(columnHeading))
        {
            headers.Add($"[{emptyValuesString}({tempHeaders.Count(header => header == emptyValuesString) + 1})]");
            tempHeaders.Add(emptyValuesString);
            return;
        }

        var count = tempHeaders.Count(header => header.Equals(columnHeading, StringComparison.CurrentCultureIgnoreCase));
        var columnName = count == 0 ? columnHeading.ToUpper(CultureInfo.InvariantCulture) : 
            $"{columnHeading.ToUpper(CultureInfo.InvariantCulture)} ({count})";
          
        headers.Add(columnName);
        tempHeaders.Add(columnHeading.ToUpper());
    }

    private static void AddQuantityHeader(List<string> headers, List<string> tempHeaders)
    {
        var count = tempHeaders.Count(header => header.Equals("QUANTITY", StringComparison.CurrentCultureIgnoreCase));
        headers.Add(count == 0 ? "QUANTITY" : $"QUANTITY ({count})");                            
    }

    private static void AddWidthHeightHeadersIfNeeded(List<string> headers)
    {
        if (!WidthAndHeightDetected)
        {
            headers.AddRange(new List<string> { "RVT Width", "RVT Height" });
        }
    }

    private static void AddFixedHeaders(List<string> headers)
    {
        headers.AddRange(new List<string> { "OVT Mode", "Phase", "OVT Door Function" });
        headers.AddRange(new List<string> { "Room A Name", "Room B Name", "Room A Number", "Room B Number", 
            "OVT Room Area", "OVT Room Occ", "OVT Room Dept", "OVT Wall Rating", "OVT Wall Thk", "OVT Wall Type" });
                    
    }

    private static string[,] ConvertToArray(List<List<string>> outputValues)
    {
        var gRows = outputValues.Count;
        var gColumns = outputValues.FirstOrDefault().Count;

        var result = new string[gRows, gColumns];

        for (var i = 0; i < gRows; i++)
        {
            for (var j = 0; j < gColumns; j++)
            {
                result[i, j] = outputValues[i][j];
            }
        }

        return result;
    }

    private static bool? IsObsolete;
    public static bool UseObsoleteParameterLogic()
    {
        IsObsolete ??= typeof(Parameter).Assembly.GetName().Version < Version.Parse("22.0.0.0");

        return IsObsolete.Value;
    }

    public static bool IsLength(Definition definition)
    {
        var parameterType = typeof(Definition);
        var forgeTypeId = parameterType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");

        return UseObsoleteParameterLogic()
            ? (UnitType)parameterType.GetProperty("UnitType").GetValue(definition) == UnitType.UT_Length
            : (bool)forgeTypeId.GetMethod("op_Equality").Invoke(null, new object[]
            {
                parameterType.GetMethod("GetDataType").Invoke(definition, null), 
                parameterType.Assembly.GetType("Autodesk.Revit.DB.SpecTypeId").GetProperty("Length").GetValue(null)
            });
    }

    public static FormatOptions AdjustedDefaultFormat(Document document)
    {
        var unitsType = typeof(Units);
        var options = UseObsoleteParameterLogic()
            ? unitsType.GetMethod("GetFormatOptions", new []
            {
                unitsType.Assembly.GetType("Autodesk.Revit.DB.UnitType")
            }).Invoke(document.GetUnits(), new object[] { UnitType.UT_Length }) as FormatOptions
            : unitsType.GetMethod("GetFormatOptions").Invoke(document.GetUnits(), new object[]
                {
                    unitsType.Assembly.GetType("Autodesk.Revit.DB.SpecTypeId").GetProperty("Length").GetValue(null)
                }) as FormatOptions;

        return AdjustUnitsFormat(options);
    }

    public static string GetFamilyInstanceParameterValue(Document document, FamilyInstance element, ElementId parameterId, FormatOptions? options = null, bool useBraledorFormat = true)
    {
        if (element == null || parameterId == null)
        {
            return string.Empty;
        }

        var parameterElement = document.GetElement(parameterId);
        var parameter = GetParameterFromFamilyInstanceOrSymbol(element, parameterId, parameterElement);

        if (parameter == null || !parameter.HasValue 
                              || parameterElement is SharedParameterElement && !parameter.IsShared)
        {
            return string.Empty;
        }

        options = AdjustFormatOptions(document, parameter, options, useBraledorFormat);
        return parameter?.AsString() ?? (options == null ? parameter?.AsValueString() : parameter?.AsValueString(options)) ??
               string.Empty;
    }
        
    public static string GetFamilyInstanceParameterValue(Document document, FamilyInstance element, ElementId parameterId, 
        ParameterCollection elementParameters, FormatOptions? options = null, bool useBraledorFormat = true)
    {
        if (element == null || parameterId == null)
        {
            return string.Empty;
        }

        var parameterElement = document.GetElement(parameterId);
        var parameter = GetParameterFromFamilyInstanceOrSymbol(element, parameterId, parameterElement, elementParameters);

        if (parameter == null || !parameter.HasValue 
                              || parameterElement is SharedParameterElement && !parameter.IsShared)
        {
            return string.Empty;
        }

        options = AdjustFormatOptions(document, parameter, options, useBraledorFormat);
        return parameter.AsString() ?? (options == null ? parameter.AsValueString() : parameter.AsValueString(options)) ??
               string.Empty;
    }
        
    private static Parameter? GetParameterFromFamilyInstanceOrSymbol(FamilyInstance element, ElementId parameterId, Element parameterElement, ParameterCollection elementParameters = null)
    {
        var parameter = GetParameterFromFamilyInstanceInternal(element, parameterId, parameterElement, elementParameters);
        if (parameter == null || !parameter.HasValue)
        {
            parameter = GetParameterFromSymbolInternal(element.Symbol, parameterId, parameterElement, elementParameters);
        }

        return parameter;
    }

    private static Parameter? GetParameterFromFamilyInstanceInternal(FamilyInstance element, ElementId parameterId, Element parameterElement, ParameterCollection elementParameters)
    {
        if (RevitApiHelper.GetIntValue(parameterId) > -1)
        {
            var guid = parameterElement.GetType() == typeof(SharedParameterElement)
                ? ((SharedParameterElement)parameterElement).GuidValue
                : Guid.Empty;

            return elementParameters == null
                ? ((Element)element).GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(), guid)
                : ((Element)element).GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(), 
                guid, elementParameters);
        }

        return RevitApiHelper.GetIntValue(parameterId) < -1
            ? ((Element)element).get_Parameter((BuiltInParameter)RevitApiHelper.GetIntValue(parameterId))
            : null;
    }

    private static Parameter? GetParameterFromSymbolInternal(FamilySymbol symbol, ElementId parameterId, Element parameterElement, ParameterCollection elementParameters)
    {
        if (RevitApiHelper.GetIntValue(parameterId) > -1)
        {
            var guid = parameterElement.GetType() == typeof(SharedParameterElement)
                ? ((SharedParameterElement)parameterElement).GuidValue
                : Guid.Empty;

            return elementParameters == null
                ? symbol.GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(), guid)
                : ((Element)symbol).GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(),
                    guid, elementParameters);
        }

        return RevitApiHelper.GetIntValue(parameterId) < -1
            ? ((Element)symbol).get_Parameter((BuiltInParameter)RevitApiHelper.GetIntValue(parameterId))
            : null;
    }

    private static FormatOptions AdjustFormatOptions(Document document, Parameter parameter, FormatOptions options, bool useBraledorFormat)
    {
        if (!useBraledorFormat)
        {
            return AdjustFormatOptionsForNonBraledorFormat(document, parameter, options);
        }

        if (IsLength(parameter.Definition))
        {
            return AdjustFormatOptionsForLength(document, options);
        }

        return options;
    }

    private static FormatOptions AdjustFormatOptionsForNonBraledorFormat(Document document, Parameter parameter, FormatOptions options)
    {
        var parameterType = typeof(Definition);
        var unitsType = typeof(Units);

        if (UseObsoleteParameterLogic())
        {
            if (options.UseDefault)
            {
                var unitType = parameterType.GetProperty("UnitType").GetValue(parameter.Definition);
                options = unitsType.GetMethod("GetFormatOptions", new[] { unitsType.Assembly.GetType("Autodesk.Revit.DB.UnitType") })
                    .Invoke(document.GetUnits(), new[] { unitType }) as FormatOptions;
            }
        }
        else
        {
            var dataType = parameterType.GetMethod("GetDataType").Invoke(parameter.Definition, null);
            if (options.UseDefault && (bool)typeof(UnitUtils).GetMethod("IsMeasurableSpec").Invoke(null, new[] { dataType }))
            {
                options = unitsType.GetMethod("GetFormatOptions").Invoke(document.GetUnits(), new[] { dataType }) 
                    as FormatOptions;
            }
        }
        return options;
    }

    private static FormatOptions AdjustFormatOptionsForLength(Document document, FormatOptions options)
    {
        if (options is null || options.UseDefault)
        {
            return AdjustedDefaultFormat(document);
        }
        return AdjustUnitsFormat(options);
    }

    public static Parameter? GetFamilyInstanceParameter(Document document, FamilyInstance element, ElementId parameterId, 
        FormatOptions? options = null, bool useBraledorFormat = true)
    {
        if (element == null || parameterId == null)
        {
            return null;
        }

        var parameterElement = document.GetElement(parameterId);
        var parameter = GetParameterFromFamilyInstanceOrSymbol(element, parameterId, parameterElement);

        if (parameter == null || !parameter.HasValue || parameterElement is SharedParameterElement && !parameter.IsShared)
        {
            return null;
        }

        return parameter;
    }

    public static ParameterSet? GetFamilyInstanceParameters(FamilyInstance element)
    {
        return element?.Symbol.Parameters;
    }

    public static string GetElementParameterValue(Document document, Element element, ElementId parameterId, FormatOptions? options = null, bool useBraledorFormat = true)
    {
        if (element == null || parameterId == null)
        {
            return string.Empty;
        }

        var parameterElement = document.GetElement(parameterId);
        var parameter = GetParameterFromElement(element, parameterId, parameterElement, null);

        if (parameter == null || !parameter.HasValue || parameterElement is SharedParameterElement && !parameter.IsShared)
        {
            return string.Empty;
        }

        options = AdjustFormatOptions(document, parameter, options, useBraledorFormat);
        return parameter?.AsString() ?? (options == null ? parameter?.AsValueString() : parameter?.AsValueString(options)) ??
               string.Empty;
    }

    public static string GetElementParameterValue(Document document, Element element, ElementId parameterId, ParameterCollection? elementParameters, FormatOptions? options = null, bool useBraledorFormat = true)
    {
        if (element == null || parameterId == null)
        {
            return string.Empty;
        }

        var parameterElement = document.GetElement(parameterId);
        var parameter = GetParameterFromElement(element, parameterId, parameterElement, elementParameters);

        if (parameter == null || !parameter.HasValue || parameterElement is SharedParameterElement && !parameter.IsShared)
        {
            return string.Empty;
        }

        options = AdjustFormatOptions(document, parameter, options, useBraledorFormat);
        return parameter.AsString()
               ?? (options == null ? parameter.AsValueString() : parameter.AsValueString(options)) ?? string.Empty;
    }

    private static Parameter? GetParameterFromElement(Element element, ElementId parameterId, Element parameterElement, ParameterCollection elementParameters) 
    {
        if (RevitApiHelper.GetIntValue(parameterId) > -1)
        {
            var guid = parameterElement.GetType() == typeof(SharedParameterElement)
                ? ((SharedParameterElement)parameterElement).GuidValue
                : Guid.Empty;

            return elementParameters == null
                ? element.GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(), guid)
                : element.GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(),
                    guid, elementParameters);
        }

        return RevitApiHelper.GetIntValue(parameterId) < -1
            ? element.get_Parameter((BuiltInParameter)RevitApiHelper.GetIntValue(parameterId))
            : null;
    }

    public static string GetElementMarkParameterValue(Document document, Element element, FormatOptions options = null, bool useBraledorFormat = true)
    {
        var markParameter = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
        return markParameter == null ? null :
            GetElementParameterValue(document, element, markParameter.Id, options, useBraledorFormat);
    }

    private static FormatOptions GetOvtLengthFormatOptions(DisplayUnit displayUnit)
    {
        FormatOptions options;
        var formatOptionsType = typeof(FormatOptions);

        if (displayUnit == DisplayUnit.IMPERIAL)
        {
            options = UseObsoleteParameterLogic()
                ? formatOptionsType.GetConstructor(new[]
                    { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.DisplayUnitType") })
                    .Invoke(new object[] { DisplayUnitType.DUT_DECIMAL_INCHES }) as FormatOptions
                : formatOptionsType.GetConstructor(new[]
                        { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId") })
                    .Invoke(new[] { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.UnitTypeId")
                        .GetProperty("Inches").GetValue(null) }) as FormatOptions;

            if (UseObsoleteParameterLogic())
            {
                formatOptionsType.GetProperty("UnitSymbol").SetValue(options, UnitSymbolType.UST_NONE);
            }
            else
            {
                formatOptionsType.GetMethod("SetSymbolTypeId").Invoke(options, 
                    new[] { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId").GetConstructor(Type.EmptyTypes).Invoke(null) });
            }

            options.UseDefault = false;
            options.RoundingMethod = RoundingMethod.Nearest;
            options.Accuracy = 0.001;
            options.SuppressTrailingZeros = false;
            options.UsePlusPrefix = false;
            options.UseDigitGrouping = false;
        }
        else
        {
            options = UseObsoleteParameterLogic()
                ? formatOptionsType.GetConstructor(new[]
                    { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.DisplayUnitType") })
                    .Invoke(new object[] { DisplayUnitType.DUT_MILLIMETERS }) as FormatOptions
                : formatOptionsType.GetConstructor(new[]
                        { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId") })
                    .Invoke(new[] { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.UnitTypeId")
                        .GetProperty("Millimeters").GetValue(null) }) as FormatOptions;

            if (UseObsoleteParameterLogic())
            {
                formatOptionsType.GetProperty("UnitSymbol").SetValue(options, UnitSymbolType.UST_NONE);
            }
            else
            {
                formatOptionsType.GetMethod("SetSymbolTypeId").Invoke(options, 
                    new[] { formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId").GetConstructor(Type.EmptyTypes).Invoke(null) });
            }

            options.UseDefault = false;
            options.RoundingMethod = RoundingMethod.Nearest;
            options.Accuracy = 1;
            options.SuppressTrailingZeros = false;
            options.UsePlusPrefix = false;
            options.UseDigitGrouping = false;
        }

        return options;
    }

    public static FormatOptions AdjustUnitsFormat(FormatOptions options)
    {
        if (options is null)
        {
            return null;
        }

        if (IsImperial(options))
        {
            return GetOvtLengthFormatOptions(DisplayUnit.IMPERIAL);
        }

        if (IsMetric(options))
        {
            return GetOvtLengthFormatOptions(DisplayUnit.METRIC);
        }

        return options;
    }

    public static bool IsMetric(FormatOptions options)
    {
        var formatOptionsType = typeof(FormatOptions);
        if (UseObsoleteParameterLogic())
        {
            var displayUnit = (DisplayUnitType)formatOptionsType.GetProperty("DisplayUnits").GetValue(options);

            switch (displayUnit)
            {
                case DisplayUnitType.DUT_METERS:
                case DisplayUnitType.DUT_DECIMETERS:
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                case DisplayUnitType.DUT_CENTIMETERS: 
                case DisplayUnitType.DUT_MILLIMETERS:
                    return true;
            }

            return false;
        }
            
        var unitTypeId = formatOptionsType.GetMethod("GetUnitTypeId").Invoke(options, null);
        var unitTypeIdType = formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.UnitTypeId");
        var forgeTypeIdType = formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");

        return (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
            unitTypeId, unitTypeIdType.GetProperty("Meters").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("Decimeters").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("Centimeters").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("Millimeters").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("MetersCentimeters").GetValue(null) });
    }
        
    public static bool IsImperial(FormatOptions options)
    {
        var formatOptionsType = typeof(FormatOptions);
        if (UseObsoleteParameterLogic())
        {
            var displayUnit = (DisplayUnitType)formatOptionsType.GetProperty("DisplayUnits").GetValue(options);

            switch (displayUnit)
            {
                case DisplayUnitType.DUT_DECIMAL_FEET:
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES: 
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                case DisplayUnitType.DUT_FRACTIONAL_INCHES: 
                case DisplayUnitType.DUT_DECIMAL_US_SURVEY_FEET:
                    return true;
            }

            return false;
        }
            
        var unitTypeId = formatOptionsType.GetMethod("GetUnitTypeId").Invoke(options, null);
        var unitTypeIdType = formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.UnitTypeId");
        var forgeTypeIdType = formatOptionsType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");

        return (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
            unitTypeId, unitTypeIdType.GetProperty("Feet").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("FeetFractionalInches").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("Inches").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("FractionalInches").GetValue(null) }) ||
               (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new[] {
                unitTypeId, unitTypeIdType.GetProperty("UsSurveyFeet").GetValue(null) });
    }

    public static ExternalDefinition CreateElementIdParameter(Document document, Category category = null, IFailuresPreprocessor? pp = null)
    {
        ExternalDefinition definition = null;

        var originSharedPFile = document.Application.SharedParametersFilename;
        var tmpSharedPFile = Path.Combine(RegistryService.UserDataFolderPath, "BraledorParameters temporary File.txt");
        File.Copy(BraledorParametersConfig, tmpSharedPFile, true);

        var currentApplication = document.Application;
        currentApplication.SharedParametersFilename = tmpSharedPFile;
        LoggerService.LogInfo("ScheduleEditor: Temporary assign the '" + tmpSharedPFile + "' as shared parameter file for application instance.");

        try
        {
            var file = currentApplication.OpenSharedParameterFile();

            if (category is null)
            {
                category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            }

            var doorCatergorySet = currentApplication.Create.NewCategorySet();
            doorCatergorySet.Insert(category);

            using var trans = new Transaction(document);
            try
            {
                if (pp != null)
                {
                    var options = trans.GetFailureHandlingOptions();
                    options.SetFailuresPreprocessor(pp);
                    trans.SetFailureHandlingOptions(options);
                }

                trans.Start("Adding temporary Braledor Parameters");

                definition = SetNewParameterToInstancesOfCategory(document, file, category);

                trans.Commit();
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                trans.RollBack();
            }

            if (definition is not null && definition.IsValidObject)
            {
                ElementIdParameterGUID = definition.GUID;
            }            
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
        finally
        {
            LoggerService.LogInfo("ScheduleEditor: Rollback the '" + originSharedPFile + "' as shared parameter file for application instance.");
            currentApplication.SharedParametersFilename = originSharedPFile;
            File.Delete(tmpSharedPFile);
            LoggerService.LogInfo("ScheduleEditor: Completed: Rollback the '" + originSharedPFile + "'.");
        }
        return definition;
    }

    public static ExternalDefinition SetNewParameterToInstancesOfCategory(Document document, DefinitionFile definitionFile, Category myCategory)
    {
        var definitionType = typeof(Definition);
        var forgeTypeId = definitionType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");
        var parameterType = definitionType.Assembly.GetType("Autodesk.Revit.DB.ParameterType");

        var defGroups = definitionFile.Groups.Create("BraledorParameters");

        var extDefCreationOptionsType = typeof(ExternalDefinitionCreationOptions);

        var defValue = UseObsoleteParameterLogic()
            ? extDefCreationOptionsType.GetConstructor(new[] { typeof(string), parameterType })
                .Invoke(new object[] { ElementIdParameterDefinitionName, ParameterType.Text }) as
                ExternalDefinitionCreationOptions
            : extDefCreationOptionsType.GetConstructor(new[] { typeof(string), forgeTypeId })
                .Invoke(new[]
                {
                    ElementIdParameterDefinitionName,
                    definitionType.Assembly.GetType("Autodesk.Revit.DB.SpecTypeId+String").GetProperty("Text")
                        .GetValue(null)
                }) as ExternalDefinitionCreationOptions;


        defValue.UserModifiable = false;            
        defValue.Description = "ElementId";

        LoggerService.LogInfo("ScheduleEditor: Creating " + ElementIdParameterDefinitionName + " parameter.");
        var myDefinition = defGroups.Definitions.Create(defValue) as ExternalDefinition;
        var myCategorySet = document.Application.Create.NewCategorySet();
        myCategorySet.Insert(myCategory);

        var bind = document.Application.Create.NewInstanceBinding(myCategorySet);
        var result = document.ParameterBindings.Insert(myDefinition, bind, GroupTypeId.Text);
        LoggerService.LogInfo("ScheduleEditor: The " + ElementIdParameterDefinitionName + 
                              " parameter added to BindingMap. Is parameter object valid: " + myDefinition.IsValidObject + 
                              ". Is it inserted: " + result);

        return myDefinition;
    }

    public static ElementId AddElementIdToCategory(Document doc, Category category, IEnumerable<Element> elems = null)
    {
        var parameterDefinition = CreateElementIdParameter(doc, category);
        ElementId parameterVarId = null;

        if (parameterDefinition is not null)
        {                
            elems ??= new FilteredElementCollector(doc).OfCategoryId(category.Id).Cast<Element>();

            using var trx = new Transaction(doc, "Add ElementId value parameter to specific elements.");
            trx.Start();
            try
            {
                foreach (var elem in elems)
                {
                    parameterVarId = ProcessElementForElementIdParameter(doc, elem, parameterDefinition, parameterVarId);
                }


                trx.Commit(trx.GetFailureHandlingOptions().SetClearAfterRollback(true).SetFailuresPreprocessor(new LoggingMessagePreprocessor()));
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }
        }

        ElementIdParameterId = parameterVarId;

        return ElementIdParameterId;
    }

    private static ElementId? ProcessElementForElementIdParameter(Document doc, Element elem, Definition parameterDefinition, ElementId? parameterVarId)
    {
        var result = parameterVarId;

        try
        {
            var parameterVar = GetElementIdParameter(elem, parameterDefinition);

            SetAllowVaryBetweenGroups(parameterVar, doc);

            if (elem is not null && parameterVar is not null && !parameterVar.IsReadOnly)
            {
                SetElementIdParameterValue(elem, parameterVar);
                result = parameterVar.Id;
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }

        return result;
    }

    private static Parameter? GetElementIdParameter(Element elem, Definition parameterDefinition)
    {
        return (parameterDefinition as ExternalDefinition).IsValidObject
            ? elem?.get_Parameter(parameterDefinition)
            : elem?.get_Parameter(ElementIdParameterGUID);
    }

    private static void SetAllowVaryBetweenGroups(Parameter parameterVar, Document doc)
    {
        (parameterVar.Definition as InternalDefinition)?.SetAllowVaryBetweenGroups(doc, true);
    }

    private static void SetElementIdParameterValue(Element elem, Parameter parameterVar)
    {
        var value = RevitApiHelper.GetIntValue(elem.Id) + string.Empty;
        if (parameterVar.StorageType == StorageType.String)
        {
            parameterVar.Set(value);
        }
        else
        {
            parameterVar.SetValueString(value);
        }
    }

    public static IEnumerable<ParameterValueMatch> FindParameterValueMatches(Document doc, int categoryIdIntegerValue, string regex)
    {
        var allViews = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>();
        var elementsInViews = new Dictionary<View, IEnumerable<Element>>();
        foreach (var element in new FilteredElementCollector(doc).OfCategoryId(new ElementId(categoryIdIntegerValue)))
        {
            foreach (var match in FindMatchesInElement(element, regex, doc, allViews, elementsInViews, categoryIdIntegerValue))
            {
                yield return match;
            }
        }
    }

    private static IEnumerable<ParameterValueMatch> FindMatchesInElement(Element element, string regex, Document doc,
        IEnumerable<View> allViews, Dictionary<View, IEnumerable<Element>> elementsInViews, int categoryIdIntegerValue)
    {
        foreach (Parameter parameter in element.Parameters)
        {
            if (parameter.StorageType != StorageType.String)
            {
                continue;
            }

            var parameterStringValue = parameter.AsString();
            if (string.IsNullOrEmpty(parameterStringValue))
            {
                continue;
            }

            var matches = Regex.Matches(parameterStringValue, regex);
            foreach (Match match in matches)
            {
                foreach (var result in ProcessMatchInViews(match, parameterStringValue, element, parameter,
                    doc, allViews, elementsInViews, categoryIdIntegerValue))
                {
                    yield return result;
                }
            }
        }
    }

    private static IEnumerable<ParameterValueMatch> ProcessMatchInViews(Match match, string parameterStringValue,
        Element element, Parameter parameter, Document doc, IEnumerable<View> allViews,
        Dictionary<View, IEnumerable<Element>> elementsInViews, int categoryIdIntegerValue)
    {
        var notInView = true;

        foreach (var view in allViews)
        {
            EnsureViewElementsLoaded(view, doc, elementsInViews, categoryIdIntegerValue);

            if (IsElementInView(element, view, elementsInViews))
            {
                notInView = false;
                yield return CreateParameterValueMatch(match, parameterStringValue, element, parameter, view);
            }
        }

        if (notInView)
        {
            yield return CreateParameterValueMatchNoView(match, parameterStringValue, element, parameter);
        }
    }

    private static void EnsureViewElementsLoaded(View view, Document doc,
        Dictionary<View, IEnumerable<Element>> elementsInViews, int categoryIdIntegerValue)
    {
        if (!elementsInViews.ContainsKey(view) && FilteredElementCollector.IsViewValidForElementIteration(doc, view.Id))
        {
            var elements = new FilteredElementCollector(doc, view.Id)
                .OfCategoryId(new ElementId(categoryIdIntegerValue));
            elementsInViews.Add(view, elements);
        }
    }

    private static bool IsElementInView(Element element, View view,
        Dictionary<View, IEnumerable<Element>> elementsInViews)
    {
        return elementsInViews.ContainsKey(view) && elementsInViews[view].Any(item => item.Id == element.Id);
    }

    private static ParameterValueMatch CreateParameterValueMatch(Match match, string parameterStringValue,
        Element element, Parameter parameter, View view)
    {
        return new ParameterValueMatch
        {
            Match = match.Value,
            Context = parameterStringValue,
            StartIndex = match.Index,
            ElementIdIntegerValue = RevitApiHelper.GetIntValue(element.Id),
            ParameterIdIntegerValue = RevitApiHelper.GetIntValue(parameter.Id),
            ViewIdIntegerValue = RevitApiHelper.GetIntValue(view.Id),
            ContainingViewName = view.Name,
            ContainingViewTypeName = Enum.GetName(typeof(ViewType), view.ViewType)
        };
    }

    private static ParameterValueMatch CreateParameterValueMatchNoView(Match match, string parameterStringValue,
        Element element, Parameter parameter)
    {
        return new ParameterValueMatch
        {
            Match = match.Value,
            Context = parameterStringValue,
            StartIndex = match.Index,
            ElementIdIntegerValue = RevitApiHelper.GetIntValue(element.Id),
            ParameterIdIntegerValue = RevitApiHelper.GetIntValue(parameter.Id),
            ViewIdIntegerValue = -1 // special value for invalid element id.
        };
    }

    public static IEnumerable<Parameter> GetAllParameters(Document doc, int elementIdIntegerValue)
    {
        var element = doc.GetElement(new ElementId(elementIdIntegerValue));

        var mainParameters = element.Parameters.Cast<Parameter>();

        var elementType = doc.GetElement(element.GetTypeId()) as ElementType;
        var typeParameters = elementType?.Parameters?.Cast<Parameter>();
        if (typeParameters != null)
        {
            mainParameters = mainParameters.Concat(typeParameters);
        }

        if (element is FamilyInstance familyInstance && elementType is null)
        {
            var symbolParameters = familyInstance.Symbol?.Parameters?.Cast<Parameter>();
            if (symbolParameters != null)
            {
                mainParameters = mainParameters.Concat(symbolParameters);
            }
        }

        return mainParameters;
    }

    public static ParameterElement GetParameterElement(Document doc, Parameter parameter)
    {
        if (parameter == null)
            return null;

        return GetParameterElement(doc, parameter.Id);
    }

    public static ParameterElement GetParameterElement(Document doc, ElementId parameterId)
    {
        if (parameterId == null)
            return null;

        return new FilteredElementCollector(doc)
            .OfClass(typeof(ParameterElement))
            .Cast<ParameterElement>()
            .Where(paramElement => paramElement.GetDefinition().Id == parameterId)
            .FirstOrDefault();
    }

    public static Definition GetBraledorDefinition(Document document)
    {
        Definition definition = null;
        var originSharedPFile = document.Application.SharedParametersFilename;

        try
        {
            document.Application.SharedParametersFilename = Constants.BraledorParametersConfig;
            var file = document.Application.OpenSharedParameterFile();
            definition = file.Groups.First().Definitions.Last(d => d.Name.Contains("Hardware Set"));
        }
        finally
        {
            document.Application.SharedParametersFilename = originSharedPFile;
        }

        return definition;
    }

    public static SharedParameterElement GetBraledorSharedParameterElement(Document document)
    {
        var definition = GetBraledorDefinition(document);
        return GetDefinitionSharedParameterElement(document, definition);
    }

    public static SharedParameterElement GetDefinitionSharedParameterElement(Document document, Definition definition)
    {
        return SharedParameterElement.Lookup(document, ((ExternalDefinition)definition).GUID);
    }

    public static bool IsBraledorParameterCreated(Document document)
    {
        var spe = GetBraledorSharedParameterElement(document);
        return spe != null;
    }

    public static bool IsDefinitionSharedParameterCreated(Document document, Definition definition)
    {
        var spe = GetDefinitionSharedParameterElement(document, definition);
        return spe != null;
    }

    public static bool IsDefinitionInSchedule(ViewSchedule viewSchedule, Definition definition)
    {
        if (viewSchedule is null)
        {
            return false;
        }

        var fields = viewSchedule.Definition.GetFieldOrder()
            .Select(fieldId => viewSchedule.Definition.GetField(fieldId)).ToList();

        var sharedParameterElement = GetDefinitionSharedParameterElement(viewSchedule.Document, definition);

        return sharedParameterElement != null &&
               fields.Any(f => f.ParameterId == sharedParameterElement.Id);
    }

    public static bool IsBraledorParameterInSchedule(ViewSchedule viewSchedule)
    {
        return IsDefinitionInSchedule(viewSchedule, GetBraledorDefinition(viewSchedule.Document));
    }

    public static List<(ParameterElement Element, string Name)> GetAllDoorInstanceParameters(Document doc)
    {
        var result = new List<(ParameterElement, string)>();

        using var db = new Transaction(doc, "Get all door parameters");
        db.Start();

        // Temporary view only to discover available fields
        var viewSchedule = ViewSchedule.CreateSchedule(doc, Category.GetCategory(doc, BuiltInCategory.OST_Doors).Id);
        doc.Regenerate();

        var fields = viewSchedule.Definition.GetSchedulableFields().Where(field => field.FieldType == ScheduleFieldType.Instance).ToList();

        var paramElements = new FilteredElementCollector(doc)
            .OfClass(typeof(ParameterElement))
            .Cast<ParameterElement>()
            .ToDictionary(pe => pe.Id, pe => pe);

        foreach (var field in fields)
        {
            if (paramElements.TryGetValue(field.ParameterId, out var paramElement))
            {
                if (paramElement == null)
                {
                    continue;
                }

                var definition = paramElement.GetDefinition();

                var varies = true;
                if (!definition.VariesAcrossGroups && definition.BuiltInParameter != BuiltInParameter.INVALID)
                {
                    varies = false;
                }

                var isInstance = field.FieldType == ScheduleFieldType.Instance;
                     
                if (!(IsTextParameter(definition) & varies & isInstance))
                {
                    continue;
                }

                var name = field.GetName(doc);
                result.Add((paramElement, name));
            }
        }

        db.RollBack(); // delete any temporary changes

        return result;
    }

    public static (List<(ParameterElement Element, string Name)> Visible, List<(ParameterElement Element, string Name)> Hidden) GetScheduleInstanceParametersGrouped(ViewSchedule schedule, Document doc)
    {
        var visible = new List<(ParameterElement, string)>();
        var hidden = new List<(ParameterElement, string)>();

        var fields = schedule.Definition.GetFieldOrder()
            .Select(fieldId => schedule.Definition.GetField(fieldId))
            .Where(field => field.FieldType == ScheduleFieldType.Instance)
            .ToList();

        var allParamElements = GatherAllParameterElements(doc);

        var fieldVisibility = BuildFieldVisibilityMap(schedule);

        foreach (var field in fields)
        {
            ProcessFieldForGrouping(field, allParamElements, fieldVisibility, visible, hidden);
        }

        return (visible, hidden);
    }

    // build dictionary of ParameterElement by ElementId once
    private static Dictionary<ElementId, ParameterElement> GatherAllParameterElements(Document doc)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(ParameterElement))
            .Cast<ParameterElement>()
            .ToDictionary(pe => pe.Id, pe => pe);
    }

    // build visibility map keyed by ScheduleField.ParameterId
    private static Dictionary<ElementId, bool> BuildFieldVisibilityMap(ViewSchedule schedule)
    {
        var fieldVisibility = new Dictionary<ElementId, bool>();
        for (var i = 0; i < schedule.Definition.GetFieldCount(); i++)
        {
            var f = schedule.Definition.GetField(i);
            if (f.FieldType == ScheduleFieldType.Instance)
            {
                fieldVisibility[f.ParameterId] = f.IsHidden;
            }
        }

        return fieldVisibility;
    }

    private static void ProcessFieldForGrouping(ScheduleField field, Dictionary<ElementId, ParameterElement> allParamElements,
        Dictionary<ElementId, bool> fieldVisibility,
        List<(ParameterElement, string)> visible, List<(ParameterElement, string)> hidden)
    {
        if (!allParamElements.TryGetValue(field.ParameterId, out var paramElem) || paramElem == null)
        {
            return;
        }

        if (!IsParameterEnabled(paramElem, field))
        {
            return;
        }

        var name = field.GetName();
        AddToVisibilityList(paramElem, name, field.ParameterId, fieldVisibility, visible, hidden);
    }

    private static bool IsParameterEnabled(ParameterElement paramElem, ScheduleField field)
    {
        var definition = paramElem.GetDefinition();
        var varies = definition.VariesAcrossGroups || definition.BuiltInParameter == BuiltInParameter.INVALID;
        var isInstance = field.FieldType == ScheduleFieldType.Instance;
        return IsTextParameter(definition) && varies && isInstance;
    }

    private static void AddToVisibilityList(ParameterElement paramElem, string name, ElementId parameterId,
        Dictionary<ElementId, bool> fieldVisibility,
        List<(ParameterElement, string)> visible, List<(ParameterElement, string)> hidden)
    {
        if (fieldVisibility.TryGetValue(parameterId, out var isHidden) && isHidden)
        {
            hidden.Add((paramElem, name));
        }
        else
        {
            visible.Add((paramElem, name));
        }
    }
}
