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
        public static localFilesConverter Instance = new localFilesConverter();
        AdbManager adb;
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            String stringToCheck = value as string;
            try
            {
                bool IsFolder = (File.GetAttributes(stringToCheck) & FileAttributes.Directory) == FileAttributes.Directory;
                if (IsFolder)
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/normal_folder.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".zip") || (value as string).EndsWith(".rar") ||
                     (value as string).EndsWith(".7z") || (value as string).EndsWith(".tgz") || 
                     (value as string).EndsWith(".tar.gz") || (value as string).EndsWith(".gz"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/winrar img.gif");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".mp3") || (value as string).EndsWith(".mp4") ||
                    (value as string).EndsWith(".avi") || (value as string).EndsWith(".mov") ||
                    (value as string).EndsWith(".wma") || (value as string).EndsWith(".3gp"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/mediaFile.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".jpg") || (value as string).EndsWith(".img") ||
                    (value as string).EndsWith(".gif") || (value as string).EndsWith(".png"))
                {
                    try
                    {
                        var uriFood = new Uri(value.ToString());
                        var FoodImg = new BitmapImage(uriFood);
                        return FoodImg;
                    }
                    catch (Exception)
                    {
                        Uri uriFood = new Uri("pack://application:,,,/Images/gif-31.png");
                        BitmapImage FoodImg = new BitmapImage(uriFood);
                        return FoodImg;
                    }
                    
                }
                else if ((value as string).EndsWith(".ko"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/blockdevicea.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".html"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/file_html.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".xml"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/file_xml.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                
                else if ((value as string).EndsWith(".apk"))
                {
                    Uri uriFood = null;
                    BitmapImage FoodImg = null;
                    bool flag = false;
                    try
                    {
                        FileInfo file = new FileInfo(value as string);
                        // Only the "<app name> Icon" folder that getAPKIcon extracts this APK's
                        // icon into is searched, not other pictures beside the APK.
                        adb = new AdbManager(false);
                        string resource = Path.Combine(file.DirectoryName, adb.getAppName(file.FullName) + " Icon");
                        if (Directory.Exists(resource))
                            foreach (var x in Directory.EnumerateFiles(resource, "*.png", SearchOption.AllDirectories))
                            {
                                if (x.EndsWith(".png") == true)
                                {
                                    uriFood = new Uri(x);
                                    FoodImg = new BitmapImage(uriFood);
                                    flag = true;
                                    break;
                                }
                            }
                        if (flag != true)
                        {
                            adb.getAPKIcon(file.Name, file.DirectoryName, file.DirectoryName);
                            if (Directory.Exists(resource))
                                foreach (var x in Directory.EnumerateFiles(resource, "*.png", SearchOption.AllDirectories))
                                {
                                    if (x.EndsWith(".png") == true)
                                    {
                                        uriFood = new Uri(x);
                                        FoodImg = new BitmapImage(uriFood);
                                        flag = true;
                                        break;
                                    }
                                }

                        }
                    }
                    catch (Exception p)
                    {
                        System.Windows.Forms.MessageBox.Show(p.Message, "Droid Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        uriFood = new Uri("pack://application:,,,/Images/apkIcon.png");
                        FoodImg = new BitmapImage(uriFood);
                    };

                    if (flag != true)
                    {
                        uriFood = new Uri("pack://application:,,,/Images/apkIcon.png");
                        FoodImg = new BitmapImage(uriFood);
                    }
                    return FoodImg;
                    
                }
                else if ((value as string).EndsWith(".rc"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/file-extension-RC.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".sh"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/shellscript_1737_128.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".doc") || (value as string).EndsWith(".rtf"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/WORD_icon.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".txt"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/gnome_text_x_generic.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".pdf"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/pdf_icon.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".prop") || (value as string).EndsWith(".properties"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/gnome_document_properties.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".jar"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/appjar.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else if ((value as string).EndsWith(".exe"))
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/z_File_EXE.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }
                else
                {
                    Uri uriFood = new Uri("pack://application:,,,/Images/document.png");
                    BitmapImage FoodImg = new BitmapImage(uriFood);
                    return FoodImg;
                }

            }
            catch (Exception e)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
