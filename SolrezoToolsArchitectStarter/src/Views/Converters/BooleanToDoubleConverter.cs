using System.Globalization;
using Avalonia.Data.Converters;

namespace Solrezo.Tools.ArchitectStarter.Views.Converters;

/// <summary>
/// True gives 1, false the double in the parameter (e.g. an opacity of 0.5).
/// </summary>
public class BooleanToDoubleConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is true ? 1.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
