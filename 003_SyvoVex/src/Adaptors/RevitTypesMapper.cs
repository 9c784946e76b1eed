/*
 * Maps a Revit element type to the adaptor class that wraps it, for use by
 * FilteredElementProvider.GetElement.
 */
using SyvoVex.Adaptors.DB;
using System;
using System.Collections.Generic;
using Adaptor = Autodesk.Revit.DB;
using Core = ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Adaptors
{
    internal static class RevitTypesMapper
    {
        private static readonly Dictionary<Type, Type> revitToAdaptorMap = new() 
        {
            { typeof(Adaptor.Element), typeof(ElementAdaptor) },
            { typeof(Adaptor.ViewSchedule), typeof(ViewScheduleAdaptor) },
            { typeof(Adaptor.ViewSheet), typeof(ViewSheetAdaptor) },
        };

        public static Type GetAdaptorType(Type revitType)
        {
            // Matching is by exact type, with no base-class fallback. An unmapped type, such as
            // Wall, returns null.
            revitToAdaptorMap.TryGetValue(revitType, out var adaptorType);

            return adaptorType;
        }
    }
}
