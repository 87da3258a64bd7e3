/*
 * Holds the state of the device and ROM management window and handles a few of its events. The
 * constructor resets flags and stores the startup arguments. The two app-list radio buttons set
 * `flag` to 0 (user apps) or 1 (system apps), clear the list and queue a loader on the thread
 * pool. The delete handler and the app-list context menu both read `flag`, so they depend on a
 * radio button having been chosen first. A deletion remounts the system partition read-write on
 * the UI thread, then deletes and remounts it read-only on a pool thread, and finally reloads the
 * list back on the dispatcher.
 */
using DroidManager.Core.Classes.Base;
using Ionic.Zip;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DroidManager.Core;
using System.Windows.Threading;
using DroidManager.Custom_Controls;
using System.Windows.Interop;
using System.Threading.Tasks;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Security.Principal;
using DroidManager.Core.Classes;

#region NameSpaces

using DRM = DroidManager.DeviceRomManagement;
using COM = DroidManager.Core.Classes.Base.GlobalVariables;
#endregion

namespace DroidManager
{
    /// <summary>

    /// Interaction logic for DeviceRomManagement.xaml

    /// </summary>

    public partial class DeviceRomManagement : Window
    {


        #region Global Variables

        #region Common

        #region Adb and other

        /// <summary>
        /// Used by the delete handler to remount the system partition read-write before a deletion
        /// and read-only afterwards.
        /// </summary>
        private AdbManager adb;

        #endregion

        #region Common Operations


       
        List<string> ParentDirs = new List<string>();
        List<string> lstViewApps = new List<string>();
        string MoveMessage = "";
        BuildpropManager buildpropManager;
        Thread DeviceInfoThread = null;
        FileBrowsing fileBrowsing;

        #endregion

        #endregion

        #region File Management

        #region fields

        clipBoard clip = new clipBoard();
        string CurrentAddress;
        EditFilesControl eControl;

        #endregion

        #region Flags

        int moveFlag = 0;
        int itemIndex = 0;

        #endregion

        #region Lists

        StringCollection lstFilesDropList;

        #endregion

        #endregion

        #region App Management

        #region flags
        
         bool contin = true;
         /// <summary>
         /// Which app list is showing: -1 from the constructor until a radio button is chosen, 0
         /// after radioUser_Checked and 1 after radioSystem_Checked.
         /// </summary>
         int flag;
         bool startInstall;
         int SelectedAPKFlag;
         int APKInstallAddressFlag;
         int InstallAppsFlag;

        #endregion

        #region Objects and other

         private object _lock;
         string APKDir;
         string _APKInstallAddress;
         List<string> APKsToInstall;
         List<string> APKsTitle;
         List<string> lstErrors;
         List<string> lstAvailableAPKsTitle;
         List<string> lstAPKFileList;

        #endregion

        #endregion

        #region Settings

        #region Aero/Legacy

        DispatcherTimer dtViewBootAnim;
        /// <summary>
        /// Receives the exceptions that ContextMenu_Loaded catches, through TrackException.
        /// </summary>
        UsageMonitor monitor;

        #endregion

        #region BootAnimation
        List<string> lstTempAvailableFiles_BootAnimation;
        
        #endregion

        #endregion

        #region Backup and Restore

        #region Restore

        int buildPropFlag = 0;

        #endregion

        #endregion

        #region Fastboot

        int lastSelectedItem = 0;
        string FastbootIMGDir;
        string FastbootFlashPartition;
        string FastbootErasePartition;
        #endregion

        #region Recovery

        /// <summary>
        /// Copied from the constructor's StartUp argument, which defaults to 0.
        /// </summary>
        int StartUpFlag = 0;
        string DeviceSerial = null;
        string UpTime = null;
        /// <summary>
        /// Copied from the constructor's StartupDir argument, which defaults to the root path "/".
        /// </summary>
        string StartupDirectory = null;
        int WipeFlag;

        #endregion

        #region Custom Commands

        int lstCommandsFlag;
        string CustomCommand;

        #endregion

        #region Init.d

        public bool isCheckingForInit;

        #endregion

        #region Image Gallery

        bool isStartUp;

        #endregion

        #region Settings


        bool changeSettingsBack = false;


        #endregion

        #endregion


        #region Boot Animation

        #region Flags

        bool isBootAnimPaused = false;
        int bootanimationListPointer = 0;
        int bootanimLoopPointer = 0;
        string bootanimtFolder = null;
        string currentFilePath = null;

        #endregion

        #region Collections

        object itemColl = null;
        #endregion
        #endregion


        #region Public Constructor
        public DeviceRomManagement(int StartUp = 0, string StartupDir = "/") {
        // InitializeComponent creates the named controls, so it runs before any field setup or
        // handler that touches them.
        InitializeComponent();
            // Parallel.Invoke returns only after both delegates finish, so every field below is
            // set before the constructor returns. The two delegates write separate fields.
            Parallel.Invoke(() => {
                // -1 means neither user nor system apps have been listed, which keeps the app
                // context entries disabled.
                flag = -1;
            buildPropFlag = 0;
            lastSelectedItem = 0;
            DeviceInfoThread = null;
            _lock = new object();
            isStartUp = true;
            changeSettingsBack = false;
            isBootAnimPaused = false;
            }, () => {
                StartupDirectory = StartupDir;
            StartUpFlag = StartUp;
                
            });
            
        }
        #endregion

        #region Delete Apk From Device

        /// <summary>
        /// Reloads whichever app list is showing, cleared by its radio handler, once the selected
        /// app has been deleted. The item's Tag holds the value handed to StartDeleting.
        /// </summary>
        private void DeleteSelectedItem_Click(object sender, RoutedEventArgs e)
        {
            // The selected entry's Tag is passed as the work item's state, so StartDeleting
            // receives it as o.
            ListBoxItem itm = lstDeviceApps.SelectedItem as ListBoxItem;
            // The read-write remount runs on the UI thread before the work item is queued, so the
            // partition is writable when StartDeleting runs on the pool thread.
            adb.RemountSystemRW();
            // The reload goes through Dispatcher.BeginInvoke because the radio handlers clear and
            // refill a list box that belongs to the UI thread.
            ThreadPool.QueueUserWorkItem(o => { StartDeleting(o); adb.RemountSystemRO(); Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only flag 0 (user apps) and 1 (system apps) trigger a reload. With flag -1
                // neither list has been chosen, so nothing is reloaded.
                switch (flag) {
                    case 0: radioUser_Checked(this, new RoutedEventArgs());
                        break;
                    case 1: radioSystem_Checked(this, new RoutedEventArgs());
                        break;
                }
            })); }, itm.Tag.ToString());
        }

        #endregion



        #region lstContextLoaded

        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                // The header is the localized Header_CopyTo text joined by one space to
                // blkCurrentAddress.Text. For example, with the address /sdcard the header ends in
                // " /sdcard".
                contCopyToCurrent.Header = contCopyToCurrent.Header = 
                    ribCopyToCurrent.Header = string.Join(" ", GlobalVariables.GetUIString("Header_CopyTo"),
                    blkCurrentAddress.Text);
                // When nothing in treeDirectoryMap is selected, the entries that act on a selected
                // item are disabled and grayed. Otherwise they are enabled and drawn in black.
                if (treeDirectoryMap.SelectedIndex == -1) {
                    contProperites.IsEnabled = contCopyToPC.IsEnabled =
              contDeleteSelectedItem.IsEnabled =
              contMoveItem.IsEnabled = contSendWifi.IsEnabled = contBackupToPc.IsEnabled
              = contbackupSelectedItem.IsEnabled = ribBtnDeleteItem.IsEnabled = false;

                    contProperites.Foreground = contCopyToPC.Foreground =
                    contDeleteSelectedItem.Foreground = contMoveItem.Foreground = contSendWifi.Foreground =
                    contBackupToPc.Foreground = contbackupSelectedItem.Foreground =
                    ribBtnDeleteItem.Foreground = Brushes.Gray;
                } else {
                    contProperites.IsEnabled = contCopyToPC.IsEnabled =
              contDeleteSelectedItem.IsEnabled =
              contMoveItem.IsEnabled = contSendWifi.IsEnabled = contBackupToPc.IsEnabled
              = contbackupSelectedItem.IsEnabled = ribBtnDeleteItem.IsEnabled = true;

                    contProperites.Foreground = contCopyToPC.Foreground =
                    contDeleteSelectedItem.Foreground = contMoveItem.Foreground = contSendWifi.Foreground =
                    contBackupToPc.Foreground = contbackupSelectedItem.Foreground =
                    ribBtnDeleteItem.Foreground = Brushes.Black;

                }

                // Paste is enabled only when the Windows clipboard holds a file drop list. The
                // internal clip field is not consulted here.
                if (Clipboard.ContainsFileDropList()) {
                    contPasteFromClip.IsEnabled = true;
                    contPasteFromClip.Foreground = Brushes.Black;
                } else {
                    contPasteFromClip.IsEnabled = false;
                    contPasteFromClip.Foreground = Brushes.Gray;
                }
            } catch (Exception ex) {
                // Any failure while updating the menu is recorded by the usage monitor and not
                // rethrown.
                monitor.TrackException(ex);
            }
        }

        #endregion


        #region LstDevices Context

        private void lstDevicesContext_Loaded(object sender, RoutedEventArgs e)
        {
            // First pass: the four app entries follow whether an app is selected. The switch below
            // then overrides them by list type.
            if (lstDeviceApps.SelectedIndex != -1) {
                contSendWifi2.IsEnabled = contUninstallApp.IsEnabled =
                    contDeleteApp.IsEnabled = contMakeAs.IsEnabled = true;
                
            } else {
                contSendWifi2.IsEnabled = contUninstallApp.IsEnabled =
                    contDeleteApp.IsEnabled = contMakeAs.IsEnabled = false;
            }
            // Runs after the selection check, so for flag -1 these entries stay disabled even when
            // an item is selected. For 0 and 1 the entry the list can't use is turned off, and the
            // other entries keep the result of the selection check.
            switch (flag) {
                
                case -1: contSendWifi2.IsEnabled = contUninstallApp.IsEnabled =
                    contDeleteApp.IsEnabled = contMakeAs.IsEnabled = false;break;
                case 0: contMakeAs.Header = GlobalVariables.GetUIString("Header_MakeAsSystemApp");
                    contDeleteApp.IsEnabled = false;
                    contUninstallApp.IsEnabled = lstDeviceApps.SelectedIndex != -1;
                    break;
                case 1: contMakeAs.Header = GlobalVariables.GetUIString("Header_MakeAsUserApp");
                    contUninstallApp.IsEnabled = false;
                    contDeleteApp.IsEnabled = lstDeviceApps.SelectedIndex != -1;
                    break;
            }


        }

        #endregion
        #region RadioButtons

        private void radioUser_Checked(object sender, RoutedEventArgs e) {
            // Set before the list is refilled, so later context menus and the delete handler's
            // reload treat the user list as showing.
            flag = 0;

            if (lstDeviceApps.Items.Count > 0) {
                // Clearing before the loader is queued keeps entries from the previously shown
                // list out of the new one.
                lstDeviceApps.Items.Clear();
            }
            // Usage info is offered only for user apps; radioSystem_Checked turns it off again.
            contAppUsageInfo.IsEnabled = true;
            ribBtnBackupAllAPK.IsEnabled = true;
            // The user app loader runs on the thread pool so the window stays responsive while the
            // device is queried.
            ThreadPool.QueueUserWorkItem(loadUserApps);

            


        }

        private void radioSystem_Checked(object sender, RoutedEventArgs e) {
            // Marks the system list as showing, so a reload after deletion calls this handler
            // again and the context menu enables Delete rather than Uninstall.
            flag = 1;
            if (lstDeviceApps.Items.Count > 0) {
                lstDeviceApps.Items.Clear();
            }
            
            contAppUsageInfo.IsEnabled = false;
            ribBtnBackupAllAPK.IsEnabled = true;
           
            // The system app loader also runs on the thread pool, into the list that was just
            // cleared.
            ThreadPool.QueueUserWorkItem(loadSystemApps);



        }
        #endregion
    }
}
