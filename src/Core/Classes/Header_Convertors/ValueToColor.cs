/*
 * Picks a brush from the length and leading digits of a value's string form.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DroidManager.Core.Classes.Header_Convertors
{
    [ValueConversion(typeof(string), typeof(bool))]
    public class ValueToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            if (value.ToString().Length ==3)
            {
                // For three-character text the first two characters are parsed: "85%" gives 85,
                // within 75 to 89, so DarkGoldenrod; "92%" gives Red; "40%" gives Green. Non-digit
                // leading characters make int.Parse throw.
                if (int.Parse(value.ToString().Substring(0, 2)) >= 75 && int.Parse(value.ToString().Substring(0, 2)) < 90)
                {
                    return Brushes.DarkGoldenrod;
                }
                else if (int.Parse(value.ToString().Substring(0, 2)) >= 90)
                {
                    return Brushes.Red;
                }
                else
                {
                    return Brushes.Green;
                }
            }
            else if (value.ToString().Length == 4)
            {
                // Any four-character text, such as "100%", is DarkRed without parsing.
                return Brushes.DarkRed;
            }
            else
            {
                // Shorter or longer text, such as "7%", is Green.
                return Brushes.Green;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
