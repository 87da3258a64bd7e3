/*
 * Startup and shutdown for the WPF app, plus a value converter that picks a file-list icon from an
 * entry name. OnStartup applies the saved UI language, then branches on the first command-line
 * argument: "-o" opens the device file manager at a given path, "-s" opens the send-to window, and
 * no argument starts a normal session. Every path shares the UsageMonitor field for feature and
 * exception tracking, and StartAdb records in isAdbNull whether an AdbManager has been created.
 * OnExit ends the session, removes the temp folder and disposes the monitor.
 */
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using DroidManager.Core.Classes.Tags_and_Vars;
using DroidManager.Hidden;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using WPFLocalizeExtension.Engine;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created with the App object, so it exists before OnStartup runs and can be handed to
        /// InitializationWindow; OnExit stops and disposes it.
        /// </summary>
        internal UsageMonitor monitor = new UsageMonitor();
        internal AdbManager adb;
        /// <summary>
        /// Stays true until StartAdb runs. In the "-s" branch, when another instance is running,
        /// StartAdb is never called and this remains true.
        /// </summary>
        public bool isAdbNull = true;
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Set before any window is built, so localized strings resolve in the saved language
            // from the first window.
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(AppSettings.Default.DefaultLanguage);
            try
            {
                var args = e.Args;
                if (args.Count() > 0)
                {
                    // Only the first argument is switched on. An unrecognised one falls to the
                    // default case, which creates no window.
                    switch (args[0])
                    {
                        case "-o":
                            try
                            {
                                // This local shadows the adb field, but StartAdb still stores the
                                // same manager in the field.
                                var adb = StartAdb();
                                // Without a connected device there is nothing to browse, so the
                                // app shuts down instead of opening an empty manager.
                                if (adb.HasConnectedDevices)
                                {
                                    // Needs a second argument, the path to open; it is passed
                                    // straight to DeviceRomManagement with mode 1.
                                    MainWindow = new DeviceRomManagement(1, args[1]);
                                    MainWindow.Show();
                                }
                                else
                                {
                                    Current.Shutdown();
                                }
                            }
                            catch (Exception ex)
                            {
                                LogWriter.WriteError(ex.Message, "Application Startup", new string[] { "Error Description:", ex.StackTrace, "Args:", args[0], args[1] });
                                monitor.TrackException(ex);
                                // A failed "-o" start ends SessionStart tracking before shutting
                                // down, whereas the "-s" catch below cancels it.
                                monitor.StopFeatureTracking(Monitoring_Tags.SessionStart);
                                Current.Shutdown();
                            }
                            break; //Open the file with Android Manager
                        case "-s":
                            try
                            {
                                monitor.TrackFeature(Monitoring_Tags.SendToAndroid);
                                // Counts processes sharing this executable's process name. A count
                                // above one means another instance is already running, and in that
                                // case SendTo gets null instead of a new AdbManager.
                                if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Count() > 1)
                                {
                                    MainWindow = new SendTo(args, null);
                                    MainWindow.Show();
                                }
                                else
                                {
                                    MainWindow = new SendTo(args, StartAdb());
                                    MainWindow.Show();
                                }
                            }
                            catch (Exception ex)
                            {
                                LogWriter.WriteError(ex.Message, "Send To Android", new string[] { "Stack Trace: ", ex.StackTrace });
                                monitor.TrackException(ex);
                                monitor.CancelFeatureTracking(Monitoring_Tags.SessionStart);
                            }
                            // Runs after the try/catch whether or not SendTo was created, so
                            // SendToAndroid tracking is always closed.
                            monitor.StopFeatureTracking(Monitoring_Tags.SendToAndroid);
                            break;//SendTo Context Menu
                        default:
                            break;
                    }
                }
                else
                {
                    // SessionStart tracking begins only in the no-argument branch; OnExit stops
                    // it.
                    monitor.TrackFeature(Monitoring_Tags.SessionStart);
                    // Same instance check as in "-s". When another copy is running, the device
                    // manager opens directly instead of going through InitializationWindow.
                    if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Count() > 1)
                    {
                        try
                        {
                            StartAdb();
                            MainWindow = new DeviceRomManagement(1, args[1]);
                            MainWindow.Show();
                            MainWindow.Visibility = Visibility.Visible;
                        }
                        catch (Exception)
                        {
                            // If the first attempt throws, a fresh AdbManager is made again and
                            // the manager opens in mode 0 at the root path "/".
                            StartAdb();
                            MainWindow = new DeviceRomManagement(0, "/");
                            MainWindow.Show();
                            MainWindow.Visibility = Visibility.Visible;
                        }
                        
                    }
                    else { MainWindow = new InitializationWindow(monitor, 0); MainWindow.Visibility = Visibility.Visible; }
                    // Saving the settings runs on a pool thread so the first window is not held
                    // up. PullDirectory falls back to the user documents folder only when none is
                    // set ("-1") or its folder is gone.
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        if (AppSettings.Default.PullDirectory == "-1" || !System.IO.Directory.Exists(AppSettings.Default.PullDirectory))
                            AppSettings.Default.PullDirectory = GlobalVariables.Folder_UserDocuments;
                        AppSettings.Default.Save();
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the no-argument branch and the switch. Exceptions raised
                // inside the queued thread-pool work run on another thread and are not caught
                // here.
                LogWriter.WriteError(ex.Message, "Application Startup", new string[] { "Error Description: ", ex.StackTrace } );
                monitor.TrackException(ex);
                monitor.StopFeatureTracking(Monitoring_Tags.SessionStart);
            }
        }

        /// <summary>
        /// Each call builds a new AdbManager with true, replaces the adb field and clears
        /// isAdbNull. Callers get the same object that is stored in the field.
        /// </summary>
        public AdbManager StartAdb()
        {
            isAdbNull = false;
            return adb = new AdbManager(true);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Called on every exit, including runs where tracking never started, such as "-o" and
            // "-s" launches.
            monitor.StopFeatureTracking(Monitoring_Tags.SessionStart);
            try
            {
                // Deletes the temp folder and all its contents. A failure is only reported to the
                // monitor, so shutdown still reaches StopMonitor and Dispose.
                if (System.IO.Directory.Exists(GlobalVariables.Folder_Temp)) System.IO.Directory.Delete(GlobalVariables.Folder_Temp, true);
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }
            monitor.StopMonitor();
            // Disposed last, after every other monitor call in this method has been made.
            monitor.Dispose();
        }
    }
    [ValueConversion(typeof(string), typeof(bool))]
    public class HeaderToImageConverter : IValueConverter
    {
        /// <summary>
        /// The converter keeps no state, so this one shared object can serve every caller.
        /// </summary>
        public static HeaderToImageConverter Instance =
         new HeaderToImageConverter();

        /// <summary>
        /// Returns a BitmapImage chosen by testing the name's ending in a fixed order. The first
        /// matching branch wins, and anything unmatched gets the generic document icon.
        /// </summary>
        public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Entries ending in "/" are treated as folders and tested first, so "backup.zip/"
                // gets the folder icon, not the archive one.
                if ((value as string).EndsWith("/"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/folderq.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string) == "..")
                {
                    Uri uri = new Uri("pack://application:,,,/Images/upload.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".zip") || (value as string).EndsWith(".rar") || (value as string).EndsWith(".7z") || (value as string).EndsWith(".tgz") || (value as string).EndsWith(".tar.gz") || (value as string).EndsWith(".gz") || (value as string).EndsWith(".tar") || (value as string).EndsWith(".xz") || (value as string).EndsWith(".lzma"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/winrar img.gif");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".mp3") || (value as string).EndsWith(".mp4") || (value as string).EndsWith(".avi") || (value as string).EndsWith(".mov") || (value as string).EndsWith(".wma") || (value as string).EndsWith(".3gp"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/mediaFile.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".jpg") || (value as string).EndsWith(".img") || (value as string).EndsWith(".gif") || (value as string).EndsWith(".png") || (value as string).EndsWith(".jpeg"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/gif-31.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".ko"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/blockdevicea.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".html"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/file_html.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".xml"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/file_xml.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".apk"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/apkIcon.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".rc"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/file-extension-RC.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".sh"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/shellscript_1737_128.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".doc") || (value as string).EndsWith(".rtf"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/WORD_icon.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".txt"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/gnome_text_x_generic.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".pdf"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/pdf_icon.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else if ((value as string).EndsWith(".prop") || (value as string).EndsWith(".properties"))
                {
                    Uri uri = new Uri("pack://application:,,,/Images/gnome_document_properties.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
                else
                {
                    // Default for any name that no earlier check matched, including names with no
                    // extension.
                    Uri uri = new Uri("pack://application:,,,/Images/document.png");
                    BitmapImage source = new BitmapImage(uri);
                    return source;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        // No need to implement converting back
        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way use is supported. A binding that tries to write back through this
            // converter gets this exception.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
