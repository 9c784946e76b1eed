/*
 * One-way WPF value converter that turns a FieldType enum value into a display label for bindings.
 * Null input or input of any other type gives an empty string. ConvertBack returns
 * DependencyProperty.UnsetValue, so two-way bindings never write a value back.
 */
using System;
using System.Windows;
using System.Windows.Data;

using SyvoVex.Models;

namespace SyvoVex.Views.Models;

public class TypeStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, 
        object parameter, System.Globalization.CultureInfo culture)
    {
        // Guarding here keeps the cast below from throwing when a binding supplies null or an
        // unrelated object.
        if (value == null || value is not FieldType)
        {
            return string.Empty;
        }

        var fieldType = (FieldType)value;
        // A FieldType value the switch does not list, such as an integer cast to the enum, falls
        // through and returns this empty string.
        var fieldTypeString = "";

        switch (fieldType)
        {
            case FieldType.NoType: 
                // NoType shows the generic heading "Field Type" instead of an empty label.
                fieldTypeString = "Field Type";
                break;

            case FieldType.DoorParameter:
                fieldTypeString = "Door Parameter";
                break;

            case FieldType.ProjectParameter:
                fieldTypeString = "Project Parameter";
                break;

            case FieldType.RoomParameter:
                fieldTypeString = "Room Parameter";
                break;

            case FieldType.Delimiter:
                fieldTypeString = "Delimiter";
                break;

            case FieldType.Incrementer:
                fieldTypeString = "Incrementer";
                break;

            case FieldType.Text:
                fieldTypeString = "Text";
                break;
        }

        return fieldTypeString;
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
    {
        // UnsetValue tells the binding engine there is no converted value, so the source property
        // is left unchanged.
        return DependencyProperty.UnsetValue;
    }
}
