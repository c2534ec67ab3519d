using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Solrezo.Tools.ArchitectStarter.Views.Converters;

/// <summary>
/// True when the value is the enum value in the parameter; back, a checked radio button gives its
/// parameter and an unchecked one changes nothing.
/// </summary>
public class EnumToBooleanConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Equals(value, parameter);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is true ? parameter : BindingOperations.DoNothing;
    }
}
