/*
 * Parses a value's string form as an int in both binding directions. A parse failure, or a null
 * value, returns the string "-1" instead of a number, so callers get an int on success and a
 * string on error.
 */
using System;
using System.Windows.Data;

namespace DroidManager.Core.Classes.Header_Convertors
{
    [ValueConversion(typeof(Object), typeof(int))]
    class ValueToInteger : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                return int.Parse(value.ToString());
            }
            catch (Exception)
            {
                return "-1";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                return int.Parse(value.ToString());
            }
            catch (Exception)
            {
                return "-1";
            }
        }
    }
}
