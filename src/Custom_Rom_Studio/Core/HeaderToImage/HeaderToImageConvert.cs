/*
 * Turns a path string into an icon bitmap for WPF data binding. Folders get a folder icon, and
 * files are matched by extension in a fixed order of checks. Image files are loaded from the file
 * itself. APKs get their own icon from a per-app cache under the user's application data folder,
 * which is filled through AdbManager when no cached PNG is found. Any failure that escapes the
 * branches yields null, so the bound image stays blank.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using DroidManager.Core;
using System.IO;
using System.Drawing;

namespace DroidManager.Custom_Rom_Studio.Core.HeaderToImage {
	[ValueConversion(typeof(string), typeof(bool))]
	public class HeaderToImageConvert : IValueConverter {
		/// <summary>
		/// Shared instance for bindings; because it is shared, the adb field is also shared by
		/// every conversion made through it.
		/// </summary>
		public static HeaderToImageConvert Instance = new HeaderToImageConvert();
		AdbManager adb;
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			string stringValue = value as string;
			try {
				// Checked before any extension, so a folder named like an archive still gets the
				// folder icon; a null, missing or unreadable path throws here and the outer catch
				// returns null.
				var attr = File.GetAttributes(stringValue);
				if((attr & FileAttributes.Directory) == FileAttributes.Directory) {
					Uri uri = new Uri("pack://application:,,,/Images/normal_folder.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".zip") || stringValue.EndsWith(".rar") || stringValue.EndsWith(".7z") || stringValue.EndsWith(".tgz") || stringValue.EndsWith(".tar.gz") || stringValue.EndsWith(".gz")) {
					Uri uri = new Uri("pack://application:,,,/Images/winrar img.gif");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".mp3") || stringValue.EndsWith(".mp4") || stringValue.EndsWith(".avi") || stringValue.EndsWith(".mov") || stringValue.EndsWith(".wma") || stringValue.EndsWith(".3gp")) {
					Uri uri = new Uri("pack://application:,,,/Images/mediaFile.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".jpg") || stringValue.EndsWith(".img") || stringValue.EndsWith(".gif") || stringValue.EndsWith(".png")) {
					try {
						// The path itself is the image source, so picture files preview their own
						// content; if building the bitmap throws, a stock picture icon is shown
						// instead.
						Uri uri = new Uri(value.ToString());
						BitmapImage bmp = new BitmapImage(uri);
						return bmp;
					} catch(Exception e) {
						Uri uri = new Uri("pack://application:,,,/Images/gif-31.png");
						BitmapImage bmp = new BitmapImage(uri);
						return bmp;
					}
				} else if(stringValue.EndsWith(".ko")) {
					Uri uri = new Uri("pack://application:,,,/Images/blockdevicea.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".html")) {
					Uri uri = new Uri("pack://application:,,,/Images/file_html.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".xml")) {
					Uri uri = new Uri("pack://application:,,,/Images/file_xml.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".apk")) {
					Uri uri = null;
					BitmapImage bmp = null;
					bool isIconFound = false;
					try {
						FileInfo finfo = new FileInfo(stringValue);
						adb = new AdbManager(false);
						// Icon cache folder for each app: application data, then
						// DroidManager/CustomRomStudio/AppsIcons, then the app name AdbManager
						// reports for this APK.
						string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DroidManager", "CustomRomStudio", "AppsIcons", adb.getAppName(finfo.FullName));
						if(!Directory.Exists(path)) {
							Directory.CreateDirectory(path);
							isIconFound = false;
						} else {
							// An existing cache folder is searched only inside its "<app name>
							// Icon" subfolder, taking the first .png found; if that subfolder is
							// absent, enumeration throws and the catch below picks the default APK
							// icon.
							foreach(var item in Directory.EnumerateFiles(Path.Combine(path, String.Join(" ", new String[] { adb.getAppName(finfo.FullName), "Icon" })), "*.png", SearchOption.AllDirectories)) {
								if(item.EndsWith(".png")) {
									uri = new Uri(item);
									bmp = new BitmapImage(uri);
									isIconFound = true;
									break;
								}
							}
						}
						if(!isIconFound) {
							adb = new AdbManager(false);
							// Reached for a new cache folder or when no cached PNG was found;
							// after getAPKIcon is given the APK's file name, its folder and the
							// cache folder, the whole cache folder is scanned for the first .png.
							adb.getAPKIcon(finfo.Name, finfo.DirectoryName, path);
							foreach(var item in Directory.EnumerateFiles(path, "*.png", SearchOption.AllDirectories)) {
								if(item.EndsWith(".png")) {
									uri = new Uri(item);
									bmp = new BitmapImage(uri);
									isIconFound = true;
									break;
								}
							}
						}
					} catch(Exception e) {
						uri = new Uri("pack://application:,,,/Images/apkIcon.png");
						bmp = new BitmapImage(uri);
					}
					// Covers a scan that found no PNG without throwing, so this branch returns the
					// default APK icon rather than a null bmp.
					if(!isIconFound) {
						uri = new Uri("pack://application:,,,/Images/apkIcon.png");
						bmp = new BitmapImage(uri);
					}
					return bmp;
				} else if(stringValue.EndsWith(".rc")) {
					Uri uri = new Uri("pack://application:,,,/Images/file-extension-RC.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".sh")) {
					Uri uri = new Uri("pack://application:,,,/Images/shellscript_1737_128.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".doc") || stringValue.EndsWith(".rtf")) {
					Uri uri = new Uri("pack://application:,,,/Images/WORD_icon.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".txt")) {
					Uri uri = new Uri("pack://application:,,,/Images/gnome_text_x_generic.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".pdf")) {
					Uri uri = new Uri("pack://application:,,,/Images/pdf_icon.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".prop") || stringValue.EndsWith(".properties")) {
					Uri uri = new Uri("pack://application:,,,/Images/gnome_document_properties.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".jar")) {
					Uri uri = new Uri("pack://application:,,,/Images/appjar.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else if(stringValue.EndsWith(".exe")) {
					Uri uri = new Uri("pack://application:,,,/Images/z_File_EXE.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				} else {
					Uri uri = new Uri("pack://application:,,,/Images/document.png");
					BitmapImage bmp = new BitmapImage(uri);
					return bmp;
				}
			}
			catch(Exception e) {
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Icons cannot be turned back into paths, so an empty string is returned whatever the
			// input.
			return "";
		}
	}
}
