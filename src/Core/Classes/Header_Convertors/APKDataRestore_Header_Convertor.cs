/*
 * Turns a directory path into an icon image for binding in WPF views. It searches the whole tree
 * for a .png and loads the first one it finds. Failing that, it takes the first .apk, asks
 * AdbManager to extract its icon, and searches again for a .png. Any exception, or searches that
 * still find nothing, yield the packaged apkIcon.png resource.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DroidManager.Core.Classes.Header_Convertors
{
    [ValueConversion(typeof(string), typeof(bool))]
    class APKDataRestore_Header_Convertor : IValueConverter
    {
        /// <summary>
        /// One shared instance, so bindings can point at this static field instead of creating
        /// their own converter.
        /// </summary>
        public static APKDataRestore_Header_Convertor Instance =
                    new APKDataRestore_Header_Convertor();

        AdbManager adb;

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            adb = new AdbManager(false);
            Uri resourceUri = null;
            BitmapImage icon = null;
            bool isAPKIconFound = false;
            string ApkAbsolutePath = "";
            try
            {
                // A null or missing directory throws here and ends in the default icon.
                var allFiles = Directory.EnumerateFiles(value as string, "*.*", SearchOption.AllDirectories).ToList();
                foreach (var filePathName in allFiles)
                {
                    // The extension match is case-sensitive, so a file ending in .PNG is skipped.
                    if (filePathName.EndsWith(".png"))
                    {
                        resourceUri = new Uri(filePathName);
                        icon = new BitmapImage(resourceUri);
                        isAPKIconFound = true;
                        break;
                    }
                }
                if (!isAPKIconFound) //If we cannot find APK Icon, try extracting it from APK file itself
                {
                    adb = new AdbManager(false);
                    foreach (var filePathName in allFiles)
                    {
                        if (filePathName.EndsWith(".apk"))
                        {
                            ApkAbsolutePath = filePathName;
                            break;
                        }
                    }
                        // When no .apk was found the path is still empty, and FileInfo throws on
                        // an empty path, which ends in the default icon.
                        FileInfo ApkFile = new FileInfo(ApkAbsolutePath);
                        adb.getAPKIcon(ApkFile.Name, ApkFile.DirectoryName, ApkFile.DirectoryName);
                        // This searches only below the APK's own folder, which was passed to
                        // getAPKIcon as both of its directory arguments.
                        var extractedAPKIconFile = Directory.EnumerateFiles(ApkFile.DirectoryName, "*.png", SearchOption.AllDirectories).ToList();
                        foreach (var filePathName in extractedAPKIconFile)
                        {
                            if (filePathName.EndsWith(".png"))
                            {
                                resourceUri = new Uri(filePathName);
                                icon = new BitmapImage(resourceUri);
                                isAPKIconFound = true;
                                break;
                            }
                        }
                    
                }
            }
            catch (Exception )
            {

                resourceUri = new Uri("pack://application:,,,/Images/apkIcon.png");
                icon = new BitmapImage(resourceUri);
            }
            // Also reached after the catch, since a caught failure always leaves the flag false;
            // both paths end with the packaged default.
            if (!isAPKIconFound)
            {
                resourceUri = new Uri("pack://application:,,,/Images/apkIcon.png");
                icon = new BitmapImage(resourceUri);
            }
           
            return icon;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Converting back yields an empty string, so only the forward direction carries
            // meaning.
            return "";
        }
    }
}
