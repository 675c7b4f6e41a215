/*
 * Subtracts 5 from a double binding value; ConvertBack is unsupported, so only one-way use works.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Activation.Dialogs;

internal sealed class MinusFiveConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed double, e.g. 12.0 becomes 7.0.
        return (double)value - 5.0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
