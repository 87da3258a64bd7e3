/*
 * Turns a local file path into the icon image shown for it in a WPF binding. Folders are found by
 * their attributes, and other files by a chain of extension tests where the first match wins.
 * Picture files are previewed as themselves. APKs use a PNG extracted through AdbManager into a
 * folder beside the APK, which is reused on later conversions, and the stock APK icon is the
 * fallback. Any failure outside those inner fallbacks returns null, and the conversion works one
 * way only.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Imaging;

namespace DroidManager
{
    [ValueConversion(typeof(string), typeof(bool))]
    public class localFilesConverter : IValueConverter
    {
        /// <summary>
        /// A single shared instance that bindings can reference through x:Static, so the adb field
        /// below is shared by every conversion made through it.
        /// </summary>
        public static localFilesConverter Instance = new localFilesConverter();
        /// <summary>
        /// Replaced on each .apk conversion, so it only ever holds the most recent AdbManager.
        /// </summary>
        AdbManager adb;
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value becomes null here, which makes File.GetAttributes throw, so the
            // outer catch returns null.
            String stringToCheck = value as string;
            try
            {
                // GetAttributes also throws for a path that does not exist, so a missing file gets
                // null rather than the generic document icon.
                bool IsFolder = (File.GetAttributes(stringToCheck) & FileAttributes.Directory) == FileAttributes.Directory;
                // The extension tests below are case-sensitive EndsWith checks tried in order, so
                // "photo.JPG" falls through to the generic document icon, while "backup.tar.gz" is
                // taken by the archive branch.
                if (IsFolder)
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/normal_folder.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".zip") || (value as string).EndsWith(".rar") ||
                     (value as string).EndsWith(".7z") || (value as string).EndsWith(".tgz") || 
                     (value as string).EndsWith(".tar.gz") || (value as string).EndsWith(".gz"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/winrar img.gif");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".mp3") || (value as string).EndsWith(".mp4") ||
                    (value as string).EndsWith(".avi") || (value as string).EndsWith(".mov") ||
                    (value as string).EndsWith(".wma") || (value as string).EndsWith(".3gp"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/mediaFile.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".jpg") || (value as string).EndsWith(".img") ||
                    (value as string).EndsWith(".gif") || (value as string).EndsWith(".png"))
                {
                    // The picture's own path becomes the image URI, so the list shows a preview;
                    // if building the Uri or the BitmapImage throws, the stock picture icon is
                    // shown instead.
                    try
                    {
                        var iconUri = new Uri(value.ToString());
                        var icon = new BitmapImage(iconUri);
                        return icon;
                    }
                    catch (Exception)
                    {
                        Uri iconUri = new Uri("pack://application:,,,/Images/gif-31.png");
                        BitmapImage icon = new BitmapImage(iconUri);
                        return icon;
                    }
                    
                }
                else if ((value as string).EndsWith(".ko"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/blockdevicea.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".html"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/file_html.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".xml"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/file_xml.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                
                else if ((value as string).EndsWith(".apk"))
                {
                    // flag records whether a PNG was found and is checked after the try, so both
                    // an empty search and a failed extraction end on the stock APK icon.
                    Uri iconUri = null;
                    BitmapImage icon = null;
                    bool flag = false;
                    try
                    {
                        FileInfo file = new FileInfo(value as string);
                        // Only the "<app name> Icon" folder that getAPKIcon extracts this APK's
                        // icon into is searched, not other pictures beside the APK.
                        adb = new AdbManager(false);
                        // For example, C:\apps\foo.apk whose app name is "Foo" is looked up in
                        // C:\apps\Foo Icon.
                        string resource = Path.Combine(file.DirectoryName, adb.getAppName(file.FullName) + " Icon");
                        // This first pass reuses an icon extracted on an earlier conversion, so
                        // the APK is only unpacked when no cached PNG exists yet.
                        if (Directory.Exists(resource))
                            foreach (var x in Directory.EnumerateFiles(resource, "*.png", SearchOption.AllDirectories))
                            {
                                // The first PNG found in the folder or any of its subfolders is
                                // taken.
                                if (x.EndsWith(".png") == true)
                                {
                                    iconUri = new Uri(x);
                                    icon = new BitmapImage(iconUri);
                                    flag = true;
                                    break;
                                }
                            }
                        if (flag != true)
                        {
                            // Runs only when no cached icon was found: the APK's file name and its
                            // folder are passed, and then the same search is repeated over the
                            // folder that should now exist.
                            adb.getAPKIcon(file.Name, file.DirectoryName, file.DirectoryName);
                            if (Directory.Exists(resource))
                                foreach (var x in Directory.EnumerateFiles(resource, "*.png", SearchOption.AllDirectories))
                                {
                                    if (x.EndsWith(".png") == true)
                                    {
                                        iconUri = new Uri(x);
                                        icon = new BitmapImage(iconUri);
                                        flag = true;
                                        break;
                                    }
                                }

                        }
                    }
                    catch (Exception p)
                    {
                        // Any failure while naming, searching or extracting shows a modal Windows
                        // Forms error box and still yields the stock APK icon.
                        System.Windows.Forms.MessageBox.Show(p.Message, "Droid Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        iconUri = new Uri("pack://application:,,,/Images/apkIcon.png");
                        icon = new BitmapImage(iconUri);
                    };

                    // This also covers an extraction that ran without error but left no PNG in the
                    // folder.
                    if (flag != true)
                    {
                        iconUri = new Uri("pack://application:,,,/Images/apkIcon.png");
                        icon = new BitmapImage(iconUri);
                    }
                    return icon;
                    
                }
                else if ((value as string).EndsWith(".rc"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/file-extension-RC.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".sh"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/shellscript_1737_128.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".doc") || (value as string).EndsWith(".rtf"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/WORD_icon.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".txt"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/gnome_text_x_generic.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".pdf"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/pdf_icon.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".prop") || (value as string).EndsWith(".properties"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/gnome_document_properties.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".jar"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/appjar.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else if ((value as string).EndsWith(".exe"))
                {
                    Uri iconUri = new Uri("pack://application:,,,/Images/z_File_EXE.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }
                else
                {
                    // Any extension not matched above, including a file with no extension, gets
                    // the generic document icon.
                    Uri iconUri = new Uri("pack://application:,,,/Images/document.png");
                    BitmapImage icon = new BitmapImage(iconUri);
                    return icon;
                }

            }
            catch (Exception e)
            {
                // Every failure that reaches this catch, including a null or missing path, leaves
                // the bound image empty.
                return null;
            }
        }

        /// <summary>
        /// ConvertBack ignores its input and always returns an empty string.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
