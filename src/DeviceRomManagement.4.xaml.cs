using System;
using System.Windows;

namespace DroidManager
{
    public partial class DeviceRomManagement : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((DroidManager.DeviceRomManagement)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            ((DroidManager.DeviceRomManagement)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            return;
            case 2:
            this.tabControl1 = ((System.Windows.Controls.TabControl)(target));
            return;
            case 3:
            ((System.Windows.Controls.TabItem)(target)).GotFocus += new System.Windows.RoutedEventHandler(this.TabItem_GotFocus_3);
            return;
            case 4:
            this.lstViewPartitionList = ((System.Windows.Controls.ListView)(target));
            return;
            case 5:
            this.clmnFileSystem = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 6:
            this.clmnMountPoint = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 7:
            this.clmnPartitionSize = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 8:
            this.clmnUsed = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 9:
            this.clmnUsedPerc = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 10:
            this.clmnFreeSpace = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 11:
            this.blkDeviceName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 12:
            this.blkSerialNumber = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 13:
            this.blkManufacturer = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.blkBUILDID = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 15:
            this.blkAndroidVersion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.blkBatteryHealth = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 17:
            this.blkBatteryScale = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 18:
            this.blkBatteryTechnology = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 19:
            this.blkBatteryVoltage = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 20:
            this.blkBatteryLevel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 21:
            this.tabItem = ((System.Windows.Controls.TabItem)(target));
            this.tabItem.GotFocus += new System.Windows.RoutedEventHandler(this.TabItem_GotFocus_2);
            return;
            case 22:
            this.treeDirectoryMap = ((System.Windows.Controls.ListBox)(target));
            this.treeDirectoryMap.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.treeDirectoryMap_MouseDoubleClick);
            this.treeDirectoryMap.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.treeDirectoryMap_MouseDown);
            this.treeDirectoryMap.KeyDown += new System.Windows.Input.KeyEventHandler(this.treeDirectoryMap_KeyDown);
            this.treeDirectoryMap.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.treeDirectoryMap_PreviewKeyDown);
            this.treeDirectoryMap.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.treeDirectoryMap_SelectionChanged);
            return;
            case 23:
            ((System.Windows.Controls.ContextMenu)(target)).Loaded += new System.Windows.RoutedEventHandler(this.ContextMenu_Loaded);
            return;
            case 24:
            this.NewFile = ((System.Windows.Controls.MenuItem)(target));
            this.NewFile.Click += new System.Windows.RoutedEventHandler(this.btnNewFile_Click);
            return;
            case 25:
            this.NewFolder = ((System.Windows.Controls.MenuItem)(target));
            this.NewFolder.Click += new System.Windows.RoutedEventHandler(this.bntNewFolder_Click);
            return;
            case 26:
            this.contCreateShortcut = ((System.Windows.Controls.MenuItem)(target));
            this.contCreateShortcut.Click += new System.Windows.RoutedEventHandler(this.contCreateShortcut_Click);
            return;
            case 27:
            this.contCopyToPC = ((System.Windows.Controls.MenuItem)(target));
            this.contCopyToPC.Click += new System.Windows.RoutedEventHandler(this.CopyToPC2_Click);
            return;
            case 28:
            this.contCopyToCurrent = ((System.Windows.Controls.MenuItem)(target));
            this.contCopyToCurrent.Click += new System.Windows.RoutedEventHandler(this.copyToCurrent2_Click);
            return;
            case 29:
            this.contPasteFromClip = ((System.Windows.Controls.MenuItem)(target));
            this.contPasteFromClip.Click += new System.Windows.RoutedEventHandler(this.pasteFromClip_Click);
            return;
            case 30:
            this.contMoveItem = ((System.Windows.Controls.MenuItem)(target));
            this.contMoveItem.Click += new System.Windows.RoutedEventHandler(this.moveItem_Click);
            return;
            case 31:
            this.contPasteItem = ((System.Windows.Controls.MenuItem)(target));
            this.contPasteItem.Click += new System.Windows.RoutedEventHandler(this.pasteItem_Click);
            return;
            case 32:
            this.contSendWifi = ((System.Windows.Controls.MenuItem)(target));
            this.contSendWifi.Click += new System.Windows.RoutedEventHandler(this.menuItemSendWifi_Click);
            return;
            case 33:
            this.contBackupToPc = ((System.Windows.Controls.MenuItem)(target));
            this.contBackupToPc.Click += new System.Windows.RoutedEventHandler(this.BackupToPc_Click2);
            return;
            case 34:
            this.contbackupSelectedItem = ((System.Windows.Controls.MenuItem)(target));
            this.contbackupSelectedItem.Click += new System.Windows.RoutedEventHandler(this.BackupSelectedItem_Click2);
            return;
            case 35:
            this.contDeleteSelectedItem = ((System.Windows.Controls.MenuItem)(target));
            this.contDeleteSelectedItem.Click += new System.Windows.RoutedEventHandler(this.DeleteSelectedItem_Click2);
            return;
            case 36:
            this.contProperites = ((System.Windows.Controls.MenuItem)(target));
            this.contProperites.Click += new System.Windows.RoutedEventHandler(this.Properties_Click);
            return;
            case 37:
            this.blkCurrentAddress = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 38:
            this.contMenuCopyCurrentAddress = ((System.Windows.Controls.MenuItem)(target));
            this.contMenuCopyCurrentAddress.Click += new System.Windows.RoutedEventHandler(this.contMenuCopyCurrentAddress_Click);
            return;
            case 39:
            this.blkStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 40:
            this.blkclipBoard = ((System.Windows.Controls.TextBlock)(target));
            this.blkclipBoard.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.blkclipBoard_MouseDown);
            return;
            case 41:
            this.grid0 = ((System.Windows.Controls.Border)(target));
            return;
            case 42:
            this.ListItemsToMove = ((System.Windows.Controls.ListBox)(target));
            return;
            case 43:
            this.contextItemsToMoveList = ((System.Windows.Controls.ContextMenu)(target));
            this.contextItemsToMoveList.Loaded += new System.Windows.RoutedEventHandler(this.contextItemsToMoveList_Loaded);
            return;
            case 44:
            this.contextRemoveFromList = ((System.Windows.Controls.MenuItem)(target));
            this.contextRemoveFromList.Click += new System.Windows.RoutedEventHandler(this.contextRemoveFromList_Click);
            return;
            case 45:
            this.button0 = ((System.Windows.Controls.Button)(target));
            return;
            case 46:
            this.textBlock3 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 47:
            this.txtNandroidBackupName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 48:
            this.chkNANDTitle3 = ((System.Windows.Controls.RadioButton)(target));
            this.chkNANDTitle3.Checked += new System.Windows.RoutedEventHandler(this.chkNANDTitle3_Checked);
            this.chkNANDTitle3.Unchecked += new System.Windows.RoutedEventHandler(this.chkNANDTitle3_Unchecked);
            return;
            case 49:
            this.chkNANDTitle1 = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 50:
            this.chkNANDTitle2 = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 51:
            this.grdCWM = ((System.Windows.Controls.Grid)(target));
            return;
            case 52:
            this.chkNANDCWM1 = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 53:
            this.chkNANDCWM2 = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 54:
            this.chkEnableCWM = ((System.Windows.Controls.CheckBox)(target));
            this.chkEnableCWM.Checked += new System.Windows.RoutedEventHandler(this.chkEnableCWM_Checked);
            this.chkEnableCWM.Unchecked += new System.Windows.RoutedEventHandler(this.chkEnableCWM_Unchecked);
            return;
            case 55:
            this.chkEnableTWRP = ((System.Windows.Controls.CheckBox)(target));
            this.chkEnableTWRP.Checked += new System.Windows.RoutedEventHandler(this.chkEnableTWRP_Checked);
            this.chkEnableTWRP.Unchecked += new System.Windows.RoutedEventHandler(this.chkEnableTWRP_Unchecked);
            return;
            case 56:
            this.grdTWRP = ((System.Windows.Controls.Grid)(target));
            return;
            case 57:
            this.chkNANDTWRP1 = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 58:
            this.chkNANDTWRP2 = ((System.Windows.Controls.CheckBox)(target));
            this.chkNANDTWRP2.Checked += new System.Windows.RoutedEventHandler(this.chkNANDTWRP2_Checked);
            return;
            case 59:
            this.chkNANDTWRP3 = ((System.Windows.Controls.CheckBox)(target));
            this.chkNANDTWRP3.Checked += new System.Windows.RoutedEventHandler(this.chkNANDTWRP3_Checked);
            return;
            case 60:
            this.btnCleanTempFiles = ((System.Windows.Controls.Button)(target));
            this.btnCleanTempFiles.Click += new System.Windows.RoutedEventHandler(this.btnCleanTempFiles_Click);
            return;
            case 61:
            this.btnLoadAvailableBackups = ((System.Windows.Controls.Button)(target));
            this.btnLoadAvailableBackups.Click += new System.Windows.RoutedEventHandler(this.btnLoadAvailableBackups_Click);
            return;
            case 62:
            this.btnCreateNANDBackup = ((System.Windows.Controls.Button)(target));
            this.btnCreateNANDBackup.Click += new System.Windows.RoutedEventHandler(this.btnCreateNANDBackup_Click);
            return;
            case 63:
            this.lstAvailableBackups = ((System.Windows.Controls.ListView)(target));
            return;
            case 64:
            this.contDeleteBackup = ((System.Windows.Controls.MenuItem)(target));
            this.contDeleteBackup.Click += new System.Windows.RoutedEventHandler(this.contDeleteBackup_Click);
            return;
            case 65:
            this.clmnBackupName = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 66:
            this.clmnTWRPSupport = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 67:
            this.clmnCWMSupport = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 68:
            this.blkIsOnAndroidInstalled = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 69:
            this.chkAlertonComplete = ((System.Windows.Controls.CheckBox)(target));
            this.chkAlertonComplete.Checked += new System.Windows.RoutedEventHandler(this.CheckBox_Checked);
            this.chkAlertonComplete.Unchecked += new System.Windows.RoutedEventHandler(this.chkAlertonComplete_Unchecked);
            return;
            case 70:
            this.tabItem1 = ((System.Windows.Controls.TabItem)(target));
            this.tabItem1.GotFocus += new System.Windows.RoutedEventHandler(this.tabItem1_GotFocus);
            return;
            case 71:
            this.lstDeviceApps = ((System.Windows.Controls.ListBox)(target));
            this.lstDeviceApps.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lstDeviceApps_SelectionChanged);
            this.lstDeviceApps.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.lstDeviceApps_MouseDown);
            return;
            case 72:
            this.ContMenu = ((System.Windows.Controls.ContextMenu)(target));
            this.ContMenu.Loaded += new System.Windows.RoutedEventHandler(this.lstDevicesContext_Loaded);
            return;
            case 73:
            this.contAppUsageInfo = ((System.Windows.Controls.MenuItem)(target));
            this.contAppUsageInfo.Click += new System.Windows.RoutedEventHandler(this.contAppUsageInfo_Click);
            return;
            case 74:
            this.contSendWifi2 = ((System.Windows.Controls.MenuItem)(target));
            this.contSendWifi2.Click += new System.Windows.RoutedEventHandler(this.menuItemSendWifi2_Click);
            return;
            case 75:
            this.contMakeAs = ((System.Windows.Controls.MenuItem)(target));
            this.contMakeAs.Click += new System.Windows.RoutedEventHandler(this.menuItemMakeAs_Click);
            return;
            case 76:
            this.contUninstallApp = ((System.Windows.Controls.MenuItem)(target));
            this.contUninstallApp.Click += new System.Windows.RoutedEventHandler(this.uninstallApp_Click);
            return;
            case 77:
            this.contDeleteApp = ((System.Windows.Controls.MenuItem)(target));
            this.contDeleteApp.Click += new System.Windows.RoutedEventHandler(this.DeleteSelectedItem_Click);
            return;
            case 78:
            this.blkUninstall = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 79:
            this.radioUser = ((System.Windows.Controls.RadioButton)(target));
            this.radioUser.Checked += new System.Windows.RoutedEventHandler(this.radioUser_Checked);
            return;
            case 80:
            this.radioSystem = ((System.Windows.Controls.RadioButton)(target));
            this.radioSystem.Checked += new System.Windows.RoutedEventHandler(this.radioSystem_Checked);
            return;
            case 81:
            this.blkItemsCount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 82:
            this.grdAPKMan2 = ((System.Windows.Controls.Grid)(target));
            return;
            case 83:
            this.lstLocalFiles = ((System.Windows.Controls.ListBox)(target));
            this.lstLocalFiles.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstLocalFiles_MouseDoubleClick);
            this.lstLocalFiles.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lstLocalFiles_SelectionChanged);
            this.lstLocalFiles.KeyDown += new System.Windows.Input.KeyEventHandler(this.lstLocalFiles_KeyDown);
            return;
            case 84:
            this.continstallAPK = ((System.Windows.Controls.ContextMenu)(target));
            this.continstallAPK.Loaded += new System.Windows.RoutedEventHandler(this.continstallAPK_Loaded);
            return;
            case 85:
            this.installSelectedFiles = ((System.Windows.Controls.MenuItem)(target));
            this.installSelectedFiles.Click += new System.Windows.RoutedEventHandler(this.installSelectedFiles_Click);
            return;
            case 86:
            this.btnLocalBack = ((System.Windows.Controls.Button)(target));
            this.btnLocalBack.Click += new System.Windows.RoutedEventHandler(this.btnLocalBack_Click);
            return;
            case 87:
            this.btnLocalForward = ((System.Windows.Controls.Button)(target));
            this.btnLocalForward.Click += new System.Windows.RoutedEventHandler(this.btnLocalForward_Click);
            return;
            case 88:
            this.txtLocalFilesAdd = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 89:
            this.blkProgress = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 90:
            this.blkSearchErrors = ((System.Windows.Controls.TextBlock)(target));
            this.blkSearchErrors.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.blkSearchErrors_MouseUp);
            return;
            case 91:
            this.lstBoxAvailableAPKs = ((System.Windows.Controls.ListBox)(target));
            this.lstBoxAvailableAPKs.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lstBoxAvailableAPKs_SelectionChanged);
            return;
            case 92:
            this.ContectMenuAPKs = ((System.Windows.Controls.ContextMenu)(target));
            this.ContectMenuAPKs.Loaded += new System.Windows.RoutedEventHandler(this.ContectMenuAPKs_Loaded);
            return;
            case 93:
            this.fixAllAPKNames = ((System.Windows.Controls.MenuItem)(target));
            this.fixAllAPKNames.Click += new System.Windows.RoutedEventHandler(this.fixAllAPKNames_Click);
            return;
            case 94:
            this.fixCurrentName = ((System.Windows.Controls.MenuItem)(target));
            this.fixCurrentName.Click += new System.Windows.RoutedEventHandler(this.fixCurrentName_Click);
            return;
            case 95:
            this.viewSDKReq = ((System.Windows.Controls.MenuItem)(target));
            this.viewSDKReq.Click += new System.Windows.RoutedEventHandler(this.viewSDKReq_Click);
            return;
            case 96:
            this.viewPermissions = ((System.Windows.Controls.MenuItem)(target));
            this.viewPermissions.Click += new System.Windows.RoutedEventHandler(this.viewPermissions_Click);
            return;
            case 97:
            this.menuItemOpenParent = ((System.Windows.Controls.MenuItem)(target));
            this.menuItemOpenParent.Click += new System.Windows.RoutedEventHandler(this.menuItemOpenParent_Click);
            return;
            case 98:
            this.btnInstallAPK = ((System.Windows.Controls.Button)(target));
            this.btnInstallAPK.Click += new System.Windows.RoutedEventHandler(this.btnInstallAPK_Click);
            return;
            case 99:
            this.btnGetAPKs = ((System.Windows.Controls.Button)(target));
            this.btnGetAPKs.Click += new System.Windows.RoutedEventHandler(this.btnGetAPKs_Click);
            return;
            case 100:
            this.chkSearchDefaultDir = ((System.Windows.Controls.CheckBox)(target));
            this.chkSearchDefaultDir.Checked += new System.Windows.RoutedEventHandler(this.chkSearchDefaultDir_Checked);
            this.chkSearchDefaultDir.Unchecked += new System.Windows.RoutedEventHandler(this.chkSearchDefaultDir_Unchecked);
            return;
            case 101:
            this.radioSystem2 = ((System.Windows.Controls.RadioButton)(target));
            this.radioSystem2.Checked += new System.Windows.RoutedEventHandler(this.radioButton1_Checked);
            return;
            case 102:
            this.separator4 = ((System.Windows.Controls.Separator)(target));
            return;
            case 103:
            this.separator11 = ((System.Windows.Controls.Separator)(target));
            return;
            case 104:
            this.radioButton2 = ((System.Windows.Controls.RadioButton)(target));
            this.radioButton2.Checked += new System.Windows.RoutedEventHandler(this.radioButton2_Checked);
            return;
            case 105:
            this.btnInstallExternal = ((System.Windows.Controls.Button)(target));
            this.btnInstallExternal.Click += new System.Windows.RoutedEventHandler(this.btnInstallExternal_Click);
            return;
            case 106:
            this.separator4_Copy = ((System.Windows.Controls.Separator)(target));
            return;
            case 107:
            ((System.Windows.Controls.TabItem)(target)).GotFocus += new System.Windows.RoutedEventHandler(this.TabItem_GotFocus);
            return;
            case 108:
            this.txtBuildProp = ((System.Windows.Controls.TextBox)(target));
            this.txtBuildProp.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.txtBuildProp_TextChanged);
            return;
            case 109:
            this.grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 110:
            this.txtNewBuildTitle = ((System.Windows.Controls.TextBox)(target));
            this.txtNewBuildTitle.GotFocus += new System.Windows.RoutedEventHandler(this.txtNewBuildValue_GotFocus);
            this.txtNewBuildTitle.LostFocus += new System.Windows.RoutedEventHandler(this.txtNewBuildValue_LostFocus);
            return;
            case 111:
            this.txtNewBuildValue = ((System.Windows.Controls.TextBox)(target));
            this.txtNewBuildValue.GotFocus += new System.Windows.RoutedEventHandler(this.txtNewBuildValue_GotFocus);
            this.txtNewBuildValue.LostFocus += new System.Windows.RoutedEventHandler(this.txtNewBuildValue_LostFocus);
            return;
            case 112:
            this.btnSaveNewBuildValue = ((System.Windows.Controls.Button)(target));
            this.btnSaveNewBuildValue.Click += new System.Windows.RoutedEventHandler(this.btnSaveNewBuildValue_Click);
            return;
            case 113:
            this.btnCancelNewBuild = ((System.Windows.Controls.Button)(target));
            this.btnCancelNewBuild.Click += new System.Windows.RoutedEventHandler(this.btnCancelNewBuild_Click);
            return;
            case 114:
            this.btnResetBuildFields = ((System.Windows.Controls.Button)(target));
            this.btnResetBuildFields.Click += new System.Windows.RoutedEventHandler(this.btnResetBuildFields_Click);
            return;
            case 115:
            this.chkAddNewBuildToFile = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 116:
            this.grdBuilds = ((System.Windows.Controls.Grid)(target));
            return;
            case 117:
            this.lstBuilds = ((System.Windows.Controls.ListBox)(target));
            this.lstBuilds.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstBuilds_MouseDoubleClick);
            this.lstBuilds.KeyDown += new System.Windows.Input.KeyEventHandler(this.lstBuilds_KeyDown);
            this.lstBuilds.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lstBuilds_SelectionChanged);
            this.lstBuilds.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.lstBuilds_MouseDown);
            this.lstBuilds.Loaded += new System.Windows.RoutedEventHandler(this.lstBuilds_Loaded);
            return;
            case 118:
            ((System.Windows.Controls.TabItem)(target)).GotFocus += new System.Windows.RoutedEventHandler(this.TabItem_GotFocus_1);
            return;
            case 119:
            this.lstinitD = ((System.Windows.Controls.ListBox)(target));
            this.lstinitD.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstinitD_MouseDoubleClick);
            this.lstinitD.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lstinitD_SelectionChanged);
            this.lstinitD.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.lstinitD_MouseDown);
            return;
            case 120:
            this.borderInitContent = ((System.Windows.Controls.Border)(target));
            return;
            case 121:
            this.txtInitD = ((System.Windows.Controls.TextBox)(target));
            return;
            case 122:
            this.textBlock4 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 123:
            this.txtBootAnimationDir = ((System.Windows.Controls.TextBox)(target));
            this.txtBootAnimationDir.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.txtBootAnimationDir_TextChanged);
            return;
            case 124:
            this.btnChangeBootAnimation = ((System.Windows.Controls.Button)(target));
            this.btnChangeBootAnimation.Click += new System.Windows.RoutedEventHandler(this.btnChangeBootAnimation_Click);
            return;
            case 125:
            this.blkBootAnimationStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 126:
            this.btnPlayBootanimation = ((System.Windows.Controls.Button)(target));
            this.btnPlayBootanimation.Click += new System.Windows.RoutedEventHandler(this.btnPlayBootanimation_Click);
            return;
            case 127:
            this.btnPauseBootanimation = ((System.Windows.Controls.Button)(target));
            this.btnPauseBootanimation.Click += new System.Windows.RoutedEventHandler(this.btnPauseBootanimation_Click);
            return;
            case 128:
            this.btnRestartBootanimation = ((System.Windows.Controls.Button)(target));
            this.btnRestartBootanimation.Click += new System.Windows.RoutedEventHandler(this.btnRestartBootanimation_Click);
            return;
            case 129:
            this.btnChangeBootanim = ((System.Windows.Controls.Button)(target));
            this.btnChangeBootanim.Click += new System.Windows.RoutedEventHandler(this.btnChangeBootanim_Click);
            return;
            case 130:
            this.blkPreviewBootAnimStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 131:
            this.imgBootanimationViewer = ((System.Windows.Controls.Image)(target));
            return;
            case 132:
            this.lstAlarmsList = ((System.Windows.Controls.ListBox)(target));
            this.lstAlarmsList.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstAlarmsList_MouseDoubleClick);
            return;
            case 133:
            this.btnDeleteAlarm = ((System.Windows.Controls.Button)(target));
            this.btnDeleteAlarm.Click += new System.Windows.RoutedEventHandler(this.btnDeleteAlarm_Click);
            return;
            case 134:
            this.btnAddAlarms = ((System.Windows.Controls.Button)(target));
            this.btnAddAlarms.Click += new System.Windows.RoutedEventHandler(this.btnAddAlarms_Click);
            return;
            case 135:
            this.btnViewAlarm = ((System.Windows.Controls.Button)(target));
            this.btnViewAlarm.Click += new System.Windows.RoutedEventHandler(this.btnViewAlarm_Click);
            return;
            case 136:
            this.btnLoadAlarms = ((System.Windows.Controls.Button)(target));
            this.btnLoadAlarms.Click += new System.Windows.RoutedEventHandler(this.btnLoadAlarms_Click);
            return;
            case 137:
            this.lstNotifiacationsList = ((System.Windows.Controls.ListBox)(target));
            this.lstNotifiacationsList.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstNotifiacationsList_MouseDoubleClick);
            return;
            case 138:
            this.btnDeleteNotification = ((System.Windows.Controls.Button)(target));
            this.btnDeleteNotification.Click += new System.Windows.RoutedEventHandler(this.btnDeleteNotification_Click);
            return;
            case 139:
            this.btnAddNotification = ((System.Windows.Controls.Button)(target));
            this.btnAddNotification.Click += new System.Windows.RoutedEventHandler(this.btnAddNotification_Click);
            return;
            case 140:
            this.btnViewNotification = ((System.Windows.Controls.Button)(target));
            this.btnViewNotification.Click += new System.Windows.RoutedEventHandler(this.btnViewNotification_Click);
            return;
            case 141:
            this.btnLoadNotifications = ((System.Windows.Controls.Button)(target));
            this.btnLoadNotifications.Click += new System.Windows.RoutedEventHandler(this.btnLoadNotifications_Click);
            return;
            case 142:
            this.lstRingTonesList = ((System.Windows.Controls.ListBox)(target));
            this.lstRingTonesList.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstRingTonesList_MouseDoubleClick);
            return;
            case 143:
            this.btnDeleteRingTone = ((System.Windows.Controls.Button)(target));
            this.btnDeleteRingTone.Click += new System.Windows.RoutedEventHandler(this.btnDeleteRingTone_Click);
            return;
            case 144:
            this.btnAddRingTones = ((System.Windows.Controls.Button)(target));
            this.btnAddRingTones.Click += new System.Windows.RoutedEventHandler(this.btnAddRingTones_Click);
            return;
            case 145:
            this.btnViewRingTones = ((System.Windows.Controls.Button)(target));
            this.btnViewRingTones.Click += new System.Windows.RoutedEventHandler(this.btnViewRingTones_Click);
            return;
            case 146:
            this.btnLoadRingTones = ((System.Windows.Controls.Button)(target));
            this.btnLoadRingTones.Click += new System.Windows.RoutedEventHandler(this.btnLoadRingTones_Click);
            return;
            case 147:
            this.lstUISoundsList = ((System.Windows.Controls.ListBox)(target));
            this.lstUISoundsList.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lstUISoundsList_MouseDoubleClick);
            return;
            case 148:
            this.btnDeleteUISound = ((System.Windows.Controls.Button)(target));
            this.btnDeleteUISound.Click += new System.Windows.RoutedEventHandler(this.btnDeleteUISound_Click);
            return;
            case 149:
            this.btnAddUISound = ((System.Windows.Controls.Button)(target));
            this.btnAddUISound.Click += new System.Windows.RoutedEventHandler(this.btnAddUISound_Click);
            return;
            case 150:
            this.btnViewUiSound = ((System.Windows.Controls.Button)(target));
            this.btnViewUiSound.Click += new System.Windows.RoutedEventHandler(this.btnViewUiSound_Click);
            return;
            case 151:
            this.btnLoadUISounds = ((System.Windows.Controls.Button)(target));
            this.btnLoadUISounds.Click += new System.Windows.RoutedEventHandler(this.btnLoadUISounds_Click);
            return;
            case 152:
            this.blkThemeStatus = ((System.Windows.Controls.TextBox)(target));
            return;
            case 153:
            this.separator3 = ((System.Windows.Controls.Separator)(target));
            return;
            case 154:
            this.textBlock2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 155:
            this.btnChooseMod = ((System.Windows.Controls.Button)(target));
            this.btnChooseMod.Click += new System.Windows.RoutedEventHandler(this.btnChooseMod_Click);
            return;
            case 156:
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 157:
            this.textBox1 = ((System.Windows.Controls.TextBox)(target));
            return;
            case 158:
            this.separator5 = ((System.Windows.Controls.Separator)(target));
            return;
            case 159:
            this.textBlock5 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 160:
            this.separator6 = ((System.Windows.Controls.Separator)(target));
            return;
            case 161:
            this.textBlock6 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 162:
            this.textBox2 = ((System.Windows.Controls.TextBox)(target));
            return;
            case 163:
            this.separator7 = ((System.Windows.Controls.Separator)(target));
            return;
            case 164:
            this.chkReboot = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 165:
            this.textBlock7 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 166:
            this.txtBackUpTitle = ((System.Windows.Controls.TextBox)(target));
            return;
            case 167:
            this.separator15 = ((System.Windows.Controls.Separator)(target));
            return;
            case 168:
            this.blkBackUpInfo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 169:
            this.textBlock51 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 170:
            this.txtCurrentFastBootFile = ((System.Windows.Controls.TextBox)(target));
            this.txtCurrentFastBootFile.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.txtCurrentFastBootFile_TextChanged);
            return;
            case 171:
            this.button1 = ((System.Windows.Controls.Button)(target));
            this.button1.Click += new System.Windows.RoutedEventHandler(this.button1_Click1);
            return;
            case 172:
            this.button3 = ((System.Windows.Controls.Button)(target));
            this.button3.Click += new System.Windows.RoutedEventHandler(this.button3_Click1);
            return;
            case 173:
            this.comboBox2 = ((System.Windows.Controls.ComboBox)(target));
            this.comboBox2.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboBox2_SelectionChanged);
            return;
            case 174:
            this.button6 = ((System.Windows.Controls.Button)(target));
            this.button6.Click += new System.Windows.RoutedEventHandler(this.button6_Click);
            return;
            case 175:
            this.comboBox3 = ((System.Windows.Controls.ComboBox)(target));
            this.comboBox3.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboBox3_SelectionChanged);
            return;
            case 176:
            this.textBox3 = ((System.Windows.Controls.TextBox)(target));
            this.textBox3.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.textBox3_TextChanged);
            this.textBox3.KeyDown += new System.Windows.Input.KeyEventHandler(this.textBox3_KeyDown);
            return;
            case 177:
            this.btnExecuteCommand = ((System.Windows.Controls.Button)(target));
            this.btnExecuteCommand.Click += new System.Windows.RoutedEventHandler(this.btnExecuteCommand_Click);
            return;
            case 178:
            this.lstCustomCommands = ((System.Windows.Controls.ListBox)(target));
            return;
            case 179:
            this.richTextBox1 = ((System.Windows.Controls.RichTextBox)(target));
            return;
            case 180:
            this.scroll1 = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 181:
            this.grdMessages = ((System.Windows.Controls.Grid)(target));
            return;
            case 182:
            this.ribbon1 = ((Microsoft.Windows.Controls.Ribbon.Ribbon)(target));
            return;
            case 183:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItemOpenDefualtDirectory_Click);
            return;
            case 184:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItemSettings_Click);
            return;
            case 185:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.About_Click);
            return;
            case 186:
            this.ExitWindow = ((Microsoft.Windows.Controls.Ribbon.RibbonApplicationMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ExitWindow)).Click += new System.Windows.RoutedEventHandler(this.ExitWindow_Click);
            return;
            case 187:
            this.tabFileMan = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            ((System.Windows.UIElement)(this.tabFileMan)).GotFocus += new System.Windows.RoutedEventHandler(this.tabFileMan_GotFocus);
            return;
            case 188:
            this.ribBtnProperites = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnProperites)).Click += new System.Windows.RoutedEventHandler(this.Properties_Click);
            return;
            case 189:
            this.ribBtnCopyMaster = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuButton)(target));
            this.ribBtnCopyMaster.DropDownOpened += new System.EventHandler(this.RibbonSplitButton_DropDownOpened);
            return;
            case 190:
            this.ribCopyToPC = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribCopyToPC)).Click += new System.Windows.RoutedEventHandler(this.CopyToPC2_Click);
            return;
            case 191:
            this.ribCopyToCurrent = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribCopyToCurrent)).Click += new System.Windows.RoutedEventHandler(this.copyToCurrent2_Click);
            return;
            case 192:
            this.btnNewFile = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnNewFile)).Click += new System.Windows.RoutedEventHandler(this.btnNewFile_Click);
            return;
            case 193:
            this.bntNewFolder = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.bntNewFolder)).Click += new System.Windows.RoutedEventHandler(this.bntNewFolder_Click);
            return;
            case 194:
            this.ribBtnDeleteItem = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnDeleteItem)).Click += new System.Windows.RoutedEventHandler(this.DeleteSelectedItem_Click2);
            return;
            case 195:
            this.ribBtnMoveMaster = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuButton)(target));
            return;
            case 196:
            this.ribBtnMoveItem = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnMoveItem)).Click += new System.Windows.RoutedEventHandler(this.moveItem_Click);
            return;
            case 197:
            this.ribBtnPasteItem = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnPasteItem)).Click += new System.Windows.RoutedEventHandler(this.pasteItem_Click);
            return;
            case 198:
            this.ribChkShowHidden = ((Microsoft.Windows.Controls.Ribbon.RibbonCheckBox)(target));
            ((System.Windows.Controls.Primitives.ToggleButton)(this.ribChkShowHidden)).Checked += new System.Windows.RoutedEventHandler(this.ribChkShowHidden_Checked);
            ((System.Windows.Controls.Primitives.ToggleButton)(this.ribChkShowHidden)).Unchecked += new System.Windows.RoutedEventHandler(this.ribChkShowHidden_Unchecked);
            return;
            case 199:
            this.ribChkSortBySize = ((Microsoft.Windows.Controls.Ribbon.RibbonCheckBox)(target));
            ((System.Windows.Controls.Primitives.ToggleButton)(this.ribChkSortBySize)).Checked += new System.Windows.RoutedEventHandler(this.ribChkSortBySize_Checked);
            ((System.Windows.Controls.Primitives.ToggleButton)(this.ribChkSortBySize)).Unchecked += new System.Windows.RoutedEventHandler(this.ribChkSortBySize_Unchecked);
            return;
            case 200:
            this.ribBtnEditFile = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuButton)(target));
            return;
            case 201:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.ribBtnEditFile_Click);
            return;
            case 202:
            this.ribBtnViewFile = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnViewFile)).Click += new System.Windows.RoutedEventHandler(this.ribBtnViewFile_Click);
            return;
            case 203:
            this.ribBtnHexEditing = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnHexEditing)).Click += new System.Windows.RoutedEventHandler(this.ribBtnHexEditing_Click);
            return;
            case 204:
            this.ribBtnSearch = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnSearch)).Click += new System.Windows.RoutedEventHandler(this.ribBtnSearch_Click);
            return;
            case 205:
            this.btnRefresh = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnRefresh)).Click += new System.Windows.RoutedEventHandler(this.btnRefresh_Click);
            return;
            case 206:
            this.ribBtnCreateTarFile = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuButton)(target));
            return;
            case 207:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.btnCreateTarFile_Click_1);
            return;
            case 208:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.btnCreateTarFile_Click_1);
            return;
            case 209:
            this.ribBtnViewTar = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnViewTar)).Click += new System.Windows.RoutedEventHandler(this.btnViewTar_Click);
            return;
            case 210:
            this.ribBtnExtractTar = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnExtractTar)).Click += new System.Windows.RoutedEventHandler(this.ribBtnExtractTar_Click);
            return;
            case 211:
            this.tabApkMan = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            ((System.Windows.UIElement)(this.tabApkMan)).GotFocus += new System.Windows.RoutedEventHandler(this.tabApkMan_GotFocus);
            ((System.Windows.UIElement)(this.tabApkMan)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.tabApkMan_MouseDown);
            return;
            case 212:
            this.btnInstallApk2 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnInstallApk2)).Click += new System.Windows.RoutedEventHandler(this.btnAPkManager_Click);
            return;
            case 213:
            this.ribBtnBackupAllAPK = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnBackupAllAPK)).Click += new System.Windows.RoutedEventHandler(this.btnBackUpAllAPK_Click);
            return;
            case 214:
            this.ribBtnBackUpAllData = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnBackUpAllData)).Click += new System.Windows.RoutedEventHandler(this.btnBackUpAllData_Click);
            return;
            case 215:
            this.ribBtnBackUpSelectedApk = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnBackUpSelectedApk)).Click += new System.Windows.RoutedEventHandler(this.btnBackUpSelectedApk_Click);
            return;
            case 216:
            this.ribBtnBackUpSelectedFile = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnBackUpSelectedFile)).Click += new System.Windows.RoutedEventHandler(this.btnBackUpSelectedFile_Click);
            return;
            case 217:
            this.btnRestoreOptions = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnRestoreOptions)).Click += new System.Windows.RoutedEventHandler(this.btnRestoreOptions_Click);
            return;
            case 218:
            this.btnOpenBackUpDir = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnOpenBackUpDir)).Click += new System.Windows.RoutedEventHandler(this.btnOpenBackUpDir_Click);
            return;
            case 219:
            this.tabBuildMan = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            ((System.Windows.UIElement)(this.tabBuildMan)).GotFocus += new System.Windows.RoutedEventHandler(this.tabBuildMan_GotFocus);
            return;
            case 220:
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.btnLoadBuildProp_Click);
            return;
            case 221:
            this.ribBtnSaveBuildChanges = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnSaveBuildChanges)).Click += new System.Windows.RoutedEventHandler(this.btnSaveBuildProp_Click);
            return;
            case 222:
            this.ribBtnAddNewBuildValue = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnAddNewBuildValue)).Click += new System.Windows.RoutedEventHandler(this.button1_Click);
            return;
            case 223:
            this.ribChkSelectAllBuildValues = ((Microsoft.Windows.Controls.Ribbon.RibbonCheckBox)(target));
            ((System.Windows.Controls.Primitives.ToggleButton)(this.ribChkSelectAllBuildValues)).Checked += new System.Windows.RoutedEventHandler(this.checkBox1_Checked);
            ((System.Windows.Controls.Primitives.ToggleButton)(this.ribChkSelectAllBuildValues)).Unchecked += new System.Windows.RoutedEventHandler(this.checkBox1_Unchecked);
            return;
            case 224:
            this.btnNewBuildValue = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnNewBuildValue)).Click += new System.Windows.RoutedEventHandler(this.btnNewBuildValue_Click_1);
            return;
            case 225:
            this.ribBtnDeleteBuildValue = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnDeleteBuildValue)).Click += new System.Windows.RoutedEventHandler(this.btnDeleteBuildValue_Click_1);
            return;
            case 226:
            this.ribBtnEditBuildValue = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnEditBuildValue)).Click += new System.Windows.RoutedEventHandler(this.btnEditBuildValue_Click_1);
            return;
            case 227:
            this.tabInitMan = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            ((System.Windows.UIElement)(this.tabInitMan)).GotFocus += new System.Windows.RoutedEventHandler(this.tabInitMan_GotFocus);
            return;
            case 228:
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.initDLoad_Click);
            return;
            case 229:
            this.ribBtnSaveInitChanges = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnSaveInitChanges)).Click += new System.Windows.RoutedEventHandler(this.btnSaveChanges_Click);
            return;
            case 230:
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.btnAddMoreFiles_Click);
            return;
            case 231:
            this.ribBtnDeleteInitFile = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnDeleteInitFile)).Click += new System.Windows.RoutedEventHandler(this.btnDeleteFile_Click);
            return;
            case 232:
            this.ribBtnPreviewInitFile = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnPreviewInitFile)).Click += new System.Windows.RoutedEventHandler(this.button3_Click);
            return;
            case 233:
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.btnViewExamples_Click);
            return;
            case 234:
            this.ribBtnCreateInitFile = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnCreateInitFile)).Click += new System.Windows.RoutedEventHandler(this.btnCreateInitDFile_Click);
            return;
            case 235:
            this.ribBlkFileTitle = ((Microsoft.Windows.Controls.Ribbon.RibbonTwoLineText)(target));
            return;
            case 236:
            this.ribTxtInitFileTitle = ((Microsoft.Windows.Controls.Ribbon.RibbonTextBox)(target));
            ((System.Windows.Controls.Primitives.TextBoxBase)(this.ribTxtInitFileTitle)).TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.txtInitFileName_TextChanged);
            return;
            case 237:
            this.btnAddSupport = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnAddSupport)).Click += new System.Windows.RoutedEventHandler(this.btnAddSupport_Click);
            return;
            case 238:
            this.btnCheckSupport = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnCheckSupport)).Click += new System.Windows.RoutedEventHandler(this.btnCheckSupport_Click);
            return;
            case 239:
            this.btnWipeDalvik = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnWipeDalvik)).Click += new System.Windows.RoutedEventHandler(this.btnWipeDalvik_Click);
            return;
            case 240:
            this.btnWipeData = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnWipeData)).Click += new System.Windows.RoutedEventHandler(this.btnWipeData_Click);
            return;
            case 241:
            this.btnWipeCache = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnWipeCache)).Click += new System.Windows.RoutedEventHandler(this.btnWipeCache_Click);
            return;
            case 242:
            this.btnMountReadWrite = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnMountReadWrite)).Click += new System.Windows.RoutedEventHandler(this.btnMountReadWrite_Click);
            return;
            case 243:
            this.btnMountReadOnly = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnMountReadOnly)).Click += new System.Windows.RoutedEventHandler(this.btnMountReadOnly_Click);
            return;
            case 244:
            this.btnInstallOnAndroid = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnInstallOnAndroid)).Click += new System.Windows.RoutedEventHandler(this.btnInstallOnAndroid_Click);
            return;
            case 245:
            this.ribBtnInstallMkYaffs2Img = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnInstallMkYaffs2Img)).Click += new System.Windows.RoutedEventHandler(this.ribBtnInstallMkYaffs2Img_Click);
            return;
            case 246:
            this.ribBtnInstallDedupe = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnInstallDedupe)).Click += new System.Windows.RoutedEventHandler(this.ribBtnInstallDedupe_Click);
            return;
            case 247:
            this.btnOneClickTweak = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnOneClickTweak)).Click += new System.Windows.RoutedEventHandler(this.btnOneClickTweak_Click);
            return;
            case 248:
            this.btnRestoreDefaultState = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnRestoreDefaultState)).Click += new System.Windows.RoutedEventHandler(this.btnRestoreDefaultState_Click);
            return;
            case 249:
            this.btnInstallSuperUser = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnInstallSuperUser)).Click += new System.Windows.RoutedEventHandler(this.btnInstallSuperUser_Click);
            return;
            case 250:
            this.btnUpdateSuperUser = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnUpdateSuperUser)).Click += new System.Windows.RoutedEventHandler(this.btnUpdateSuperUser_Click);
            return;
            case 251:
            this.btnInstallSUBinary = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnInstallSUBinary)).Click += new System.Windows.RoutedEventHandler(this.btnInstallSUBinary_Click);
            return;
            case 252:
            this.btnUpdateSUBinary = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.btnUpdateSUBinary)).Click += new System.Windows.RoutedEventHandler(this.btnUpdateSUBinary_Click);
            return;
            case 253:
            this.ribBtnModuleFromDevice = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnModuleFromDevice)).Click += new System.Windows.RoutedEventHandler(this.ribBtnModuleFromDevice_Click);
            return;
            case 254:
            this.ribBtnModuleFromLocal = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnModuleFromLocal)).Click += new System.Windows.RoutedEventHandler(this.ribBtnModuleFromLocal_Click);
            return;
            case 255:
            this.ribBtnViewRunningModules = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnViewRunningModules)).Click += new System.Windows.RoutedEventHandler(this.ribBtnViewRunningModules_Click);
            return;
            case 256:
            this.ribBtnExecuteAdb = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnExecuteAdb)).Click += new System.Windows.RoutedEventHandler(this.ribBtnExecuteAdb_Click);
            return;
            case 257:
            this.ribBtnLogCat = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnLogCat)).Click += new System.Windows.RoutedEventHandler(this.ribBtnLogCat_Click);
            return;
            case 258:
            this.ribBtnKernelLog = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnKernelLog)).Click += new System.Windows.RoutedEventHandler(this.ribBtnKernelLog_Click);
            return;
            case 259:
            this.ribBtnRecoveryLog = ((Microsoft.Windows.Controls.Ribbon.RibbonMenuItem)(target));
            ((System.Windows.Controls.MenuItem)(this.ribBtnRecoveryLog)).Click += new System.Windows.RoutedEventHandler(this.ribBtnRecoveryLog_Click);
            return;
            case 260:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.reboot_Click);
            return;
            case 261:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.reboot_recovery_Click);
            return;
            case 262:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.reboot_bootLoader_Click);
            return;
            case 263:
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.installBusyBox_Click);
            return;
            case 264:
            this.RefreshDeviceInfo = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.RefreshDeviceInfo)).Click += new System.Windows.RoutedEventHandler(this.RefreshDeviceInfo_Click);
            return;
            case 265:
            this.txtDeviceInfo = ((Microsoft.Windows.Controls.Ribbon.RibbonTwoLineText)(target));
            return;
            case 266:
            this.btnSnapScreenshot = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnSnapScreenshot)).Click += new System.Windows.RoutedEventHandler(this.btnSnapScreenshot_Click);
            return;
            case 267:
            this.btnViewScreenshots = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnViewScreenshots)).Click += new System.Windows.RoutedEventHandler(this.btnViewScreenshots_Click);
            return;
            case 268:
            this.btnREcordScreen = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.btnREcordScreen)).Click += new System.Windows.RoutedEventHandler(this.btnREcordScreen_Click);
            return;
            case 269:
            this.ribBtnShowHelp = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 270:
            this.ribBtnReportIssue = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnReportIssue)).Click += new System.Windows.RoutedEventHandler(this.ribBtnReportIssue_Click);
            return;
            case 271:
            this.ribBtnSuggestorRequest = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnSuggestorRequest)).Click += new System.Windows.RoutedEventHandler(this.ribBtnSuggestorRequest_Click);
            return;
            case 272:
            this.ribBtnFacebook = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnFacebook)).Click += new System.Windows.RoutedEventHandler(this.ribBtnFacebook_Click);
            return;
            case 273:
            this.ribBtnGooglePlus = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnGooglePlus)).Click += new System.Windows.RoutedEventHandler(this.ribBtnGooglePlus_Click);
            return;
            case 274:
            this.ribBtnVisitWebsite = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnVisitWebsite)).Click += new System.Windows.RoutedEventHandler(this.ribBtnVisitWebsite_Click);
            return;
            case 275:
            this.viewXdaThread = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.viewXdaThread)).Click += new System.Windows.RoutedEventHandler(this.viewXdaThread_Click);
            return;
            case 276:
            this.ribBtnGooglePlay = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            ((System.Windows.Controls.Primitives.ButtonBase)(this.ribBtnGooglePlay)).Click += new System.Windows.RoutedEventHandler(this.ribBtnGooglePlay_Click);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
