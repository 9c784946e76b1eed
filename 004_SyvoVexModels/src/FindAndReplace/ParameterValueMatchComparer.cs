/*
 * Supplies equality and hashing for matches by comparing every property except IsHidden, with
 * exact, case-sensitive string checks.
 */
using System.Collections.Generic;

namespace SyvoVex.Models.FindAndReplace;

public class ParameterValueMatchComparer : IEqualityComparer<ParameterValueMatch>
{
    public bool Equals(ParameterValueMatch x, ParameterValueMatch y)
    {
        // A null x or y throws here.
        return x.Match == y.Match &&
               x.Context == y.Context &&
               x.StartIndex == y.StartIndex &&
               x.ParameterIdIntegerValue == y.ParameterIdIntegerValue &&
               x.ElementIdIntegerValue == y.ElementIdIntegerValue &&
               x.ViewIdIntegerValue == y.ViewIdIntegerValue &&
               x.ContainingViewName == y.ContainingViewName &&
               x.ContainingViewTypeName == y.ContainingViewTypeName;
    }

    public int GetHashCode(ParameterValueMatch obj)
    {
        // Here + binds tighter than ??, so when ContainingViewName is set the hash is the id sum
        // plus its length. Otherwise it is the first non-null length of the other strings, or 0.
        // For example, ids 10, 20 and 30, StartIndex 3 and the name "Level 1" give 70.
        return obj.StartIndex +
               obj.ParameterIdIntegerValue +
               obj.ElementIdIntegerValue +
               obj.ViewIdIntegerValue +
               obj.ContainingViewName?.Length ??
               obj.ContainingViewTypeName?.Length ??
               obj.Context?.Length ??
               obj.Match?.Length ??
               0;
    }
}
