// Replacement for WPFLocalizeExtension's LocalizeDictionary: only Instance and Culture, which is
// the culture DroidManager's UI string table (GlobalVariables.GetUIString) is read in.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
