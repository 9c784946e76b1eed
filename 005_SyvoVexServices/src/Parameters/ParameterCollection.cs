/*
 * Indexes the instance and symbol parameters of a Revit element for lookup by definition. Shared
 * parameters are keyed by GUID; the rest are keyed by name and group through ParameterIndex, with
 * every parameter of the same name and group kept in one list. FindParameterByDefinition first
 * tries the GUID. It then falls back to the name and group list and returns the first entry whose
 * data type equals the definition's. The data types are compared through reflection, as
 * ForgeTypeId values or as legacy ParameterType values, as
 * ParameterService.UseObsoleteParameterLogic selects.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Services.Parameters
{
    public class ParameterCollection
    {
        private Type definitionType;
        private Type forgeTypeIdType;

        public ParameterCollection(ParameterSet elementParameters, ParameterSet symbolParameters)
        {
            definitionType = typeof(Definition);
            // ForgeTypeId is resolved by name from the assembly that defines Definition;
            // FindParameterByDefinition calls its op_Equality through this Type.
            forgeTypeIdType = definitionType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");

            _sharedParameters = new Dictionary<Guid, Parameter>();
            _elementParameters = new Dictionary<ParameterIndex, List<Parameter>>();
            foreach (Parameter parameter in elementParameters.Cast<Parameter>())
            {
                // Only the first parameter seen for a GUID is stored here. A later shared
                // parameter with the same GUID, like every non-shared one, goes to the name and
                // group lists.
                if (parameter.IsShared && !_sharedParameters.ContainsKey(parameter.GUID))
                {
                    _sharedParameters.Add(parameter.GUID, parameter);
                }
                else
                {
                    // Parameters with equal name and group share one list, in the order they are
                    // met.
                    ParameterIndex index = new ParameterIndex(parameter.Definition);
                    if (!_elementParameters.ContainsKey(index))
                    {
                        _elementParameters.Add(index, new List<Parameter>());
                    }
                    _elementParameters[index].Add(parameter);
                }
            }

            // Symbol parameters are added after element parameters, so for a repeated GUID the
            // element's parameter wins, and element entries come first in each list.
            foreach (Parameter parameter in symbolParameters.Cast<Parameter>())
            {
                if (parameter.IsShared && !_sharedParameters.ContainsKey(parameter.GUID))
                {
                    _sharedParameters.Add(parameter.GUID, parameter);
                }
                else
                {
                    ParameterIndex index = new ParameterIndex(parameter.Definition);
                    if (!_elementParameters.ContainsKey(index))
                    {
                        _elementParameters.Add(index, new List<Parameter>());
                    }
                    _elementParameters[index].Add(parameter);
                }
            }
        }

        private Dictionary<Guid, Parameter> _sharedParameters;
        private Dictionary<ParameterIndex, List<Parameter>> _elementParameters;

        public Parameter FindParameterByDefinition(InternalDefinition defintion, Guid sharedParameterGuid)
        {
            Parameter parameter = null;
            // Guid.Empty skips the shared lookup and goes straight to the name and group match.
            if (sharedParameterGuid != Guid.Empty)
            {
                _sharedParameters.TryGetValue(sharedParameterGuid, out parameter);
            }

            if (parameter != null)
            {
                return parameter;
            }

            ParameterIndex index = new ParameterIndex(defintion);
            List<Parameter> parameters = new List<Parameter>();

            // When the key is missing, TryGetValue sets parameters to null and the method returns
            // null through the ?. below.
            _elementParameters.TryGetValue(index, out parameters);

            return parameters?.FirstOrDefault(parameter =>
            {
                // On this path both data types come from Definition.GetDataType and are compared
                // with ForgeTypeId's == operator; on the other path the ParameterType property
                // values are compared.
                if (!ParameterService.UseObsoleteParameterLogic())
                {
                    return (bool)forgeTypeIdType.GetMethod("op_Equality").Invoke(null, new object[] {
                        defintion != null ? definitionType.GetMethod("GetDataType").Invoke(defintion, null) : null,
                        definitionType.GetMethod("GetDataType").Invoke(parameter.Definition, null) });
                }
                else
                {
                    return
                    (ParameterType)(defintion != null ? definitionType.GetProperty("ParameterType").GetValue(defintion) : null)
                    == (ParameterType)definitionType.GetProperty("ParameterType").GetValue(parameter.Definition);
                }
            });
        }
    }
}
