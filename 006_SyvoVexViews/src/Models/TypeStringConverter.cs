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
        if (value == null || value is not FieldType)
        {
            return string.Empty;
        }

        var fieldType = (FieldType)value;
        var fieldTypeString = "";

        switch (fieldType)
        {
            case FieldType.ofElement: 
                fieldTypeString = "Field Type";
                break;

            case FieldType.doorParameter:
                fieldTypeString = "Door Parameter";
                break;

            case FieldType.projectParameter:
                fieldTypeString = "Project Parameter";
                break;

            case FieldType.roomParameter:
                fieldTypeString = "Room Parameter";
                break;

            case FieldType.delimiter:
                fieldTypeString = "Delimiter";
                break;

            case FieldType.incrementer:
                fieldTypeString = "Incrementer";
                break;

            case FieldType.text:
                fieldTypeString = "Text";
                break;
        }

        return fieldTypeString;
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
