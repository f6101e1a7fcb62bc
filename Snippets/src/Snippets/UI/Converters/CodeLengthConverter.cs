/*
 * One-way WPF converter that maps an int length to a text key, choosing singular, plural, kilo or
 * mega by size; anything that is not an int gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Snippets.UI.Converters
{
    class CodeLengthConverter : IValueConverter
    {
        const int KB_SIZE = 1000;
        const int MB_SIZE = KB_SIZE * KB_SIZE;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                double length = (int)value;
                if (length == 0)
                {
                    return "NoCharactersPlural";
                }
                else if (length == 1)
                {
                    return "NoCharactersSingular";
                }
                else if (length > 1 && length < KB_SIZE)
                {
                    return string.Format("NoCharactersFormatPlural", length);
                }
                else if (length >= KB_SIZE && length < MB_SIZE)
                {
                    // Decimal units on a double: 2500 gives 2500 / 1000 = 2.5 as the format
                    // argument, and 1,500,000 gives 1.5 for mega, with no rounding here.
                    return string.Format("NoCharactersKilo", length / KB_SIZE);
                }
                else if (length >= MB_SIZE)
                {
                    return string.Format("NoCharactersMega", length / MB_SIZE);
                }
            }

            // Also reached by negative ints, which match none of the branches.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so only one-way bindings can use this converter.
            throw new NotSupportedException("InvalidOperation");
        }
    }
}
