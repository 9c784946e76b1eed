/*
 * Extension helpers for Revit elements: they flip schedule filter results for negated filters,
 * read door and window room links without throwing, classify zero-area placed rooms, and find an
 * element's parameter that matches a definition. Each parameter lookup scans the parameters and
 * calls one matcher. The matcher compares shared parameters by GUID and all others by name, group
 * and data type. The data type check uses reflection, and
 * ParameterService.UseObsoleteParameterLogic picks either the GetDataType path or the
 * ParameterType path, so neither API is referenced directly.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Services.Parameters;

namespace SyvoVex.Services
{
	public static class Extensions
	{
		/// <summary>
		/// Callers evaluate the positive test and this flips it for the four negated filter types.
		/// For example, a "contains" match of true under NotContains returns false, while Equal or
		/// any other type returns the value unchanged.
		/// </summary>
		public static bool Invert(this bool value, ScheduleFilterType type) // if should invert value: true, else: false
		{
			switch (type)
			{
				case ScheduleFilterType.NotEqual:
				case ScheduleFilterType.NotContains:
				case ScheduleFilterType.NotBeginsWith:
				case ScheduleFilterType.NotEndsWith:
					return !value; // invert
				default:
					return value; // don't invert
			}
		}

		public static Element FromRoom(this FamilyInstance element)
		{
			// Any exception from the Revit property is swallowed and returned as null, so callers
			// cannot tell "no room" apart from "room could not be read".
			try
			{
				return element.FromRoom;
			}
			catch
			{
				return null;
			}
		}

		public static Element ToRoom(this FamilyInstance element)
		{
			try
			{
				return element.ToRoom;
			}
			catch
			{
				return null;
			}
		}

		public static Element Room(this FamilyInstance element)
		{
			try
			{
				return element.Room;
			}
			catch
			{
				return null;
			}
		}

		public static Element FromRoom(this FamilyInstance element, Phase phase)
		{
			try
			{
				// A null phase falls back to the unphased overload above, which also returns null
				// on failure.
				return phase == null ? FromRoom(element) : element.get_FromRoom(phase);
			}
			catch
			{
				return null;
			}
		}

		public static Element ToRoom(this FamilyInstance element, Phase phase)
		{
			try
			{
				return phase == null ? ToRoom(element) : element.get_ToRoom(phase);
			}
			catch
			{
				return null;
			}
		}

		public static Element Room(this FamilyInstance element, Phase phase)
		{
			try
			{
				return phase == null ? Room(element) : element.get_Room(phase);
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// A placed room with no area whose boundary Revit finds but another room already encloses.
		/// </summary>
		public static bool IsRedundant(this Autodesk.Revit.DB.Architecture.Room room)
		{
			// Both room checks require exactly zero area and a non-null location. They differ only
			// in whether default boundary options yield any segments, so at most one of them is
			// true for a given room.
			return room != null && room.Area == 0 && room.Location != null
				&& room.GetBoundarySegments(new SpatialElementBoundaryOptions()).Count > 0;
		}

		/// <summary>
		/// A placed room with no area because no boundary encloses it.
		/// </summary>
		public static bool IsNotEnclosed(this Autodesk.Revit.DB.Architecture.Room room)
		{
			return room != null && room.Area == 0 && room.Location != null
				&& room.GetBoundarySegments(new SpatialElementBoundaryOptions()).Count == 0;
		}

		public static Autodesk.Revit.DB.Parameter GetParameterByDefintion(this Element element, InternalDefinition defintion, Guid sharedParameterGuid)
		{
			return element.Parameters.Cast<Autodesk.Revit.DB.Parameter>()
				.FirstOrDefault(parameter => DoesParameterMatchDefinition(parameter, defintion, sharedParameterGuid));
		}

		private static bool DoesParameterMatchDefinition(Autodesk.Revit.DB.Parameter parameter, InternalDefinition defintion, Guid sharedParameterGuid)
		{
			// Shared parameters match on GUID alone, so a shared parameter still matches even when
			// its name or group differs from the definition.
			if (parameter.IsShared)
			{
				return parameter.GUID == sharedParameterGuid;
			}

			// Compare by name
			if (!string.Equals(parameter.Definition.Name, defintion?.Name))
			{
				return false;
			}

			// Compare by groupId
			if(!parameter.Definition.GetGroupTypeId().Equals(defintion?.GetGroupTypeId()))
            {
				return false;
            }

			return ParameterService.UseObsoleteParameterLogic()
				? DoesParameterTypeMatchObsolete(parameter, defintion)
				: DoesParameterTypeMatchModern(parameter, defintion);
		}
		
		private static bool DoesParameterTypeMatchModern(Autodesk.Revit.DB.Parameter parameter, InternalDefinition defintion)
		{
			// Because DataType is removed in Revit 2024 and references ForgeType
			Type definitionType = typeof(Definition);

			// I employ this two-step process to first retrieve the types of the ForgeTypeId class and its 
			// op_equality method, and then call that method with the appropriate arguments. 

			Type forgeTypeId = definitionType.Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");
			// Both data types are read through reflected GetDataType calls and compared with
			// ForgeTypeId's static equality operator; a null definition passes null as the first
			// operand.
			object definitionDataType = defintion != null
				? definitionType.GetMethod("GetDataType")!.Invoke(defintion, null)
				: null;
			object parameterDataType = definitionType.GetMethod("GetDataType")!
				.Invoke(parameter.Definition, null);
			
			return (bool)forgeTypeId.GetMethod("op_Equality")!
				.Invoke(null, new object[] { definitionDataType, parameterDataType });
		}

		private static bool DoesParameterTypeMatchObsolete(Autodesk.Revit.DB.Parameter parameter, InternalDefinition defintion)
		{
			// Because ParameterType is obsolete in Revit 2024
			Type definitionType = typeof(Definition);
			// Despite the names, parameterType holds the definition's value and
			// definitionParameterType holds the parameter's value; the equality check is
			// symmetric, so the result is the same.
			var parameterType = (ParameterType)(defintion != null
				? definitionType.GetProperty("ParameterType")!.GetValue(defintion)
				: null);
			var definitionParameterType = (ParameterType)definitionType.GetProperty("ParameterType")!
				.GetValue(parameter.Definition);
			
			return parameterType == definitionParameterType;
		}

		
		/// <summary>
		/// The element argument is never read; the result comes only from the supplied collection.
		/// </summary>
		public static Autodesk.Revit.DB.Parameter GetParameterByDefintion(this Element element, InternalDefinition defintion, Guid sharedParameterGuid, ParameterCollection elementParameters)
		{
			// Use optimized ParameterCollection lookup instead of LINQ
			return elementParameters.FindParameterByDefinition(defintion, sharedParameterGuid);
		}

		/// <summary>
		/// Applies the same first-match linear scan and matching rules as the Element overload to a
		/// family type's parameters.
		/// </summary>
		public static Autodesk.Revit.DB.Parameter GetParameterByDefintion(this FamilySymbol symbol, InternalDefinition defintion, Guid sharedParameterGuid)
		{
			return symbol.Parameters.Cast<Autodesk.Revit.DB.Parameter>()
				.FirstOrDefault(parameter => DoesParameterMatchDefinition(parameter, defintion, sharedParameterGuid));
		}
	}
}
