/*
 * Backs up a list of app packages from an Android device into the folder chosen in settings,
 * optionally together with each app's data. When the control loads, the device paths held in the
 * Tag of each passed ListBoxItem are copied into a string list. A thread-pool worker then handles
 * each path in turn: it pulls the APK under a numbered temporary name, reads its names back from
 * the local copy, and files it under a folder named by getPackageName. The backup type decides
 * whether the data archive is pulled through getPackageData and whether the APK is kept. button1
 * is re-enabled only when the worker finishes, and clicking it clears the device-side backup
 * cache.
 */
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for APKBackup.xaml
    /// </summary>
    public partial class APKBackup : UserControl
    {
        private AdbManager adb;
        /// <summary>
        /// Expected to be an IList of ListBoxItem whose Tag holds a device path; it is read only in
        /// UserControl_Loaded.
        /// </summary>
        private object ItemColl;
        private System.Collections.Generic.List<string> lstItemsToBackUp;
        /// <summary>
        /// Data is pulled for any type other than AllApps and SelectedAppOnly, and the APK is kept
        /// for any type other than SelectedDataOnly.
        /// </summary>
        private GlobalVariables.AppBackupType backupType;

        public APKBackup(AdbManager AdbMan, object itemColl, GlobalVariables.AppBackupType _backupType)
        {
            InitializeComponent();
            adb = AdbMan;
            ItemColl = itemColl;
            backupType = _backupType;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lstItemsToBackUp = new List<string>();

            // The Tags are copied here on the UI thread because WPF elements may only be read by
            // their owning thread, and the worker below touches only this plain string list.
            foreach (ListBoxItem item in ItemColl as IList)
            {
                lstItemsToBackUp.Add(item.Tag.ToString());
            }

            // The loop runs on a pool thread so the long adb transfers do not freeze the UI; its
            // sender argument is null and unused.
            ThreadPool.QueueUserWorkItem(new WaitCallback(BackUpSelected_Tick));
        }

        private void BackAll_Tick(object sender, EventArgs e)
        {
        }

        private void BackUpSelected_Tick(object sender)
        {
            bool result = true;

            try
            {
                // A value of "-1" means no folder has been chosen yet; the method then stops
                // before pulling anything, and the finally block still reports failure and
                // re-enables button1.
                string BackUpLocation = (AppSettings.Default.DefaultAPPBackupDir);
                string AppLabelVersion = "";
                if (BackUpLocation == "-1")
                {
                    result = false;
                    MessageBox.Show(GlobalVariables.GetUIString("Header_ChooseDefaultAppBackupFolder"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                bool hasExisted = false;

                // j names the temporary local file (1.apk, 2.apk, ...) and is the count shown in
                // the progress text; it only advances after an item completes, so after a failure
                // the next item reuses the same number.
                int j = 1;
                foreach (string Item in lstItemsToBackUp)
                {
                    try
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            textBlock1.Text = string.Join(" ", new string[] { GlobalVariables.GetUIString("Content_ThemeModBackup") });
                        }));

                        string AppSource = Item;
                        // System app folders ending in a slash are expanded to the APK inside
                        // them: "/system/app/Foo/" becomes "/system/app/Foo/Foo/", then the last
                        // slash is cut and ".apk" added, giving "/system/app/Foo/Foo.apk"; system
                        // paths without a trailing slash are used unchanged.
                        if (Item.Contains("/system/"))
                        {
                            if (Item.EndsWith("/"))
                            {
                                AppSource = Item + Item.Replace("/system/app/", string.Empty);
                                AppSource = AppSource.Substring(0, AppSource.Length - 1) + ".apk";
                            }
                        }
                        else
                        {
                            // Other folder paths get "base.apk" appended, so "/data/app/com.x-1/"
                            // becomes "/data/app/com.x-1/base.apk"; a path already naming a file
                            // is used as is.
                            AppSource = Item.EndsWith("/") ? Item + "base.apk" : Item;
                        }
                        adb.BackUpAPKFiles(AppSource, string.Join(".", j, "apk"), BackUpLocation);
                        // Both names are read from the pulled local copy, so they depend on the
                        // pull above having succeeded.
                        string OriginalName = adb.getAppName(System.IO.Path.Combine(BackUpLocation, string.Join(".", j, "apk")));

                        AppLabelVersion = adb.getPackageName(System.IO.Path.Combine(BackUpLocation, string.Join(".", j, "apk")));

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            textBlock1.Text = string.Join(" ", new object[] { GlobalVariables.GetUIString("Label_BackingUp"), j, " / " + lstItemsToBackUp.Count, "\n", "App Name:", AppLabelVersion });
                        }));

                        if (!System.IO.Directory.Exists(System.IO.Path.Combine(BackUpLocation, AppLabelVersion)))
                        {
                            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(BackUpLocation, AppLabelVersion));
                        }

                        // Once set, hasExisted is never cleared, so later items in the same run
                        // also take the delete branch below; File.Delete does nothing when the
                        // file is absent.
                        if (System.IO.File.Exists(System.IO.Path.Combine(BackUpLocation, AppLabelVersion, string.Join(".", OriginalName, "apk"))))
                        {
                            hasExisted = true;
                        }

                        if (!backupType.Equals(GlobalVariables.AppBackupType.AllApps) && !backupType.Equals(GlobalVariables.AppBackupType.SelectedAppOnly))
                        {
                            string Title = adb.getPackageTitle(System.IO.Path.Combine(BackUpLocation, string.Join(".", j, "apk")));

                            if (Title.Contains("-1"))
                            {
                                Title = Title.Replace("-1", "");
                            }

                            getPackageData(Title, System.IO.Path.Combine(BackUpLocation, AppLabelVersion));
                        }


                        // In data-only mode the temporary APK is discarded; otherwise it is moved
                        // to AppLabelVersion/OriginalName.apk, and an older copy there is deleted
                        // first because File.Move throws when the target exists.
                        if (backupType.Equals(GlobalVariables.AppBackupType.SelectedDataOnly))
                        {
                            System.IO.File.Delete(System.IO.Path.Combine(BackUpLocation, string.Join(".", j, "apk")));
                        }
                        else
                        {
                            if (hasExisted)
                            {
                                System.IO.File.Delete(System.IO.Path.Combine(BackUpLocation, AppLabelVersion, string.Join(".", OriginalName, "apk")));
                            }

                            string newPath = System.IO.Path.Combine(BackUpLocation, string.Join(".", j, "apk"));
                            System.IO.File.Move(newPath, System.IO.Path.Combine(BackUpLocation, AppLabelVersion, string.Join(".", OriginalName, "apk")));
                        }

                        j++;
                    }
                    catch (Exception)
                    {
                        //Just to keep on progressing instead of skip
                        result = false;
                    }
                }
            }
            catch (Exception)
            {
                // The finally block queues its own message after this one, and dispatcher calls
                // run in order, so that later message is what stays on screen.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text = string.Join(" ", new string[] { GlobalVariables.GetUIString("Error_AppBackupFailed"), GlobalVariables.GetUIString("Message_CheckLogFile")
                        , System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Logs", "Error.txt") });
                }));
            }
            finally
            {
                var logMessage = "";
                // A single failed item is enough to show the failure message, even if all other
                // items succeeded.
                if (result == false)
                {
                    logMessage = string.Join(" ", new string[] {GlobalVariables.GetUIString("Error_AppBackupFailed"),
                        GlobalVariables.GetUIString("Message_CheckLogFile") });
                }
                else
                {
                    logMessage = string.Join("", new string[] { GlobalVariables.GetUIString("Content_AppBackupDone"), "\n" });
                }

                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlock1.Text = logMessage;
                    })
                );

                // Whatever the outcome, this is the only place button1 becomes clickable again.
                this.Dispatcher.BeginInvoke(new Action(() => { button1.IsEnabled = true; }));

            }
        }

        /// <summary>
        /// Sometimes the names of the apps will be like: asfads\eddGdfd  
        /// which will cause an error while saving the folder
        /// FinalString turns that string to asfads-eddGdfd
        /// </summary>
        /// <param name="stringToFix"> the string to be fixed </param>
        /// <returns></returns>
        public string FinalString (string stringToFix)
        {
            // Each of the nine characters below, which Windows forbids in file names, becomes a
            // dash, so "a:b?c" turns into "a-b-c".
            string final = stringToFix;

            final = final.Replace("\\", "-");
            final = final.Replace("/", "-");
            final = final.Replace("?", "-");
            final = final.Replace(">", "-");
            final = final.Replace("<", "-");
            final = final.Replace("*", "-");
            final = final.Replace(":", "-");
            final = final.Replace("|", "-");
            final = final.Replace("\"", "-");

            return final;
        }

        private void getPackageData(string PackageTitle, string BackUpAddress)
        {
            try
            {
                AppSettings.Default.BackupTitle = PackageTitle;
                AppSettings.Default.Save();
                
                adb.CreateBackUp(PackageTitle);

                
                // An older archive of the same name is deleted first, so the pull writes a fresh
                // PackageTitle.tgz into the app folder.
                if (System.IO.File.Exists(System.IO.Path.Combine(BackUpAddress, string.Join("", new string[] { PackageTitle, ".tgz" }))))
                {
                    System.IO.File.Delete(System.IO.Path.Combine(BackUpAddress, string.Join("", new string[] { PackageTitle, ".tgz" })));
                }

                adb.pullDataFiles(string.Join("", new string[] { PackageTitle, ".tgz" }), System.IO.Path.Combine(BackUpAddress, string.Join("", new string[] { PackageTitle, ".tgz" })));
               
            }
            catch (Exception ex)
            {
                // Errors are shown but not rethrown, so the caller goes on to keep or delete the
                // APK and counts the item as done.
                MessageBox.Show(ex.Message);
                this.Dispatcher.BeginInvoke(new Action(() => {
                    textBlock1.Text = string.Join(" ", new string[] { GlobalVariables.GetUIString("Error_AppBackupFailed"), GlobalVariables.GetUIString("Message_CheckLogFile")
                        , System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Logs", "Error.txt") });
                }));
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Removes the device-side backup cache and records isInitDone in the saved settings.
            adb.ClearBackUpCache();
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
