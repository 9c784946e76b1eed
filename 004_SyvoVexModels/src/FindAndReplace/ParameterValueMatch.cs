/*
 * Carries one found text occurrence with its context, its start position and the integer ids of
 * its parameter, element and view. The equality comparer ignores IsHidden.
 */
namespace SyvoVex.Models.FindAndReplace;

public class ParameterValueMatch
{
    public string Match {  get; set; }
    
    public string Context {  get; set; }

    public int StartIndex { get; set; }

    public int ParameterIdIntegerValue { get; set; }
    
    public int ElementIdIntegerValue { get; set; }
    
    public int ViewIdIntegerValue { get; set; }
    
    public string ContainingViewName {  get; set; }
    
    public string ContainingViewTypeName {  get; set; }
    
    public bool IsHidden {  get; set; }
}
