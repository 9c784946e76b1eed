/*
 * Holds one hardware product's details and renders a chosen subset of them as a single line.
 * AsString walks six fields in a fixed order, from quantity to manufacturer, and appends each one
 * only when the options mark that field's name true. Notes, category, electrified and sequence are
 * carried but never rendered.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models.AdvRetrieve;

public class AdvRetrieveHardwareProduct
{
    public int quantity { get; set; }
    
    public string uom { get; set; }
    
    public string description { get; set; }
        
    public string catalogNumber { get; set; }
        
    public string finish { get; set; }
        
    public string manufacturer { get; set; }
        
    public string notes { get; set; }
        
    public string hardwareSetProductNotes { get; set; }
    
    public string category { get; set; }
    
    public bool? electrified { get; set; }
    
    public decimal dhiSequence { get; set; }
        
    /// <summary>
    /// For example, quantity 2, uom "EA" and description "Hinge", with Quantity and Description
    /// true and UnitOfMeasure false, give "2 Hinge", and Trim drops the final space.
    /// </summary>
    public string AsString(IEnumerable<KeyValuePair<string, bool>> options)
    {
        string result = string.Empty;

        AppendAdvRetrieveDataOption(ref result, options, AdvRetrieveField.EnumCode.Quantity, $"{quantity} ");
        // A null string field still appends its space, which can leave a double space inside the
        // result.
        AppendAdvRetrieveDataOption(ref result, options, AdvRetrieveField.EnumCode.UnitOfMeasure, uom + " ");
        AppendAdvRetrieveDataOption(ref result, options, AdvRetrieveField.EnumCode.Description, description + " ");
        AppendAdvRetrieveDataOption(ref result, options, AdvRetrieveField.EnumCode.CatalogNumber, catalogNumber + " ");
        AppendAdvRetrieveDataOption(ref result, options, AdvRetrieveField.EnumCode.ManufactureFinish, finish + " ");
        AppendAdvRetrieveDataOption(ref result, options, AdvRetrieveField.EnumCode.Manufacturer, manufacturer ?? "");

        return result.Trim();
    }
    
    private void AppendAdvRetrieveDataOption(ref string source, IEnumerable<KeyValuePair<string, bool>> options, AdvRetrieveField.EnumCode dataOption, string appendValue)
    {
        AdvRetrieveField currentDataOption = AdvRetrieveField.Get(dataOption);

        KeyValuePair<string, bool> result = options.FirstOrDefault(option => option.Key == currentDataOption.Name);

        // A field that is absent from the options, or whose first matching entry is false, is
        // skipped. Keys are compared to the field's Name exactly, case included.
        if (options.Any(option => option.Key == currentDataOption.Name) && result.Value)
        {
            source += appendValue;
        }
    }
}
