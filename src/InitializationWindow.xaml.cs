/*
 * Starts the adb server and picks a connected phone for the rest of the program. Window_Loaded
 * queues StartAdbServer on a pool thread, which then queues ListenForDevices; that call blocks
 * until a phone appears, fills the device list and enables the action buttons. The buttons open
 * the other manager windows, most of which share the adb field. Starting the ROM window launches
 * DetectDevices, a background loop that uses deviceCount and CurrentDeviceSerial to notice when
 * the tracked phone is unplugged. Work runs off the UI thread, so controls are only changed
 * through Dispatcher.BeginInvoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Threading;
using System.Net;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for InitializationWindow.xaml
    /// </summary>
    public partial class InitializationWindow : Window
    {
        /// <summary>
        /// Stays null until StartAdbServer assigns it on a pool thread, so handlers that can run
        /// early must not assume it is set.
        /// </summary>
        internal AdbManager adb;


        /// <summary>
        /// Receives the exceptions caught by most handlers; it is supplied through the constructor.
        /// </summary>
        internal DroidManager.Core.Classes.Base.UsageMonitor monitor;


        /// <summary>
        /// Created on the first Start click only and stopped by btnExit_Click; later clicks reuse
        /// the running loop.
        /// </summary>
        private Thread ThreadDeviceDetection;

        /// <summary>
        /// The ROM window that DetectDevices reports to. When the user accepts a different phone,
        /// it is replaced by a new instance.
        /// </summary>
        private DeviceRomManagement deviceRom;

        private ROMManagment rom;

        private MainWindow main;

        private DroidManager.BackupMan.BackupManager back;

        private DroidManager.RestoreMan.RestoreManager restore;

        /// <summary>
        /// 0 for a normal start. Any other value makes Window_Loaded show the "already running"
        /// message instead of starting adb, and makes closing the window shut the program down
        /// directly.
        /// </summary>
        int flag;


        /// <summary>
        /// Number of phones at the last listing. DetectDevices treats a count below this as a
        /// removal; it is reset by both ListenForDevices overloads and by the "No" choice.
        /// </summary>
        int deviceCount = 0;




        /// <summary>
        /// Serial of the phone the ROM window works on. It stays empty until DetectDevices reads
        /// it, and DetectDevices then checks the current device list for it.
        /// </summary>
        private string CurrentDeviceSerial = "";

        /// <summary>
        /// FLAG:0 start as usual
        /// FLAG:1 remain live to prevent a second instance from being open
        /// </summary>
        /// <param name="StartupFlag"></param>
        public InitializationWindow(DroidManager.Core.Classes.Base.UsageMonitor monitor = null, int StartupFlag = 0)
        {
            // Controls must exist before the second action below posts text to blkAdbStatus.
            InitializeComponent();

            // Parallel.Invoke returns only after both actions finish, so flag and monitor are set
            // before Window_Loaded reads them.
            Parallel.Invoke(() =>
            {

                deviceRom = null;

                rom = null;

                main = null;

                back = null;

                restore = null;

            },
            () =>
            {
                // The action may run on a worker thread, so the text is posted through the
                // control's dispatcher.
                blkAdbStatus.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {

                        blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_StartingServer");
                    }));

                flag = StartupFlag;

                this.monitor = monitor;


            }
                );
        }

        //start AdbServer
        private void StartAdbServer(object obj)
        {

            try
            {
                // With a nonzero flag the adb instance comes from the App; otherwise a new
                // AdbManager is created here.
                if (flag != 0)
                {
                    App app = Application.Current as App;

                    adb = app.StartAdb();

                }
                else
                {
                    adb = new AdbManager(true);

                }

                // The status text is marked online as soon as the server object exists, before any
                // phone is found.
                this.blkAdbStatus.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StatusOnline();

                }));

                // Device waiting runs as a separate work item, so this method returns as soon as
                // the server is up.
                ThreadPool.QueueUserWorkItem(ListenForDevices);

            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }

        }

        private void StatusOnline()
        {
            blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_OnlineWaitingForDevice");
            blkAdbStatus.Foreground = Brushes.Green;
        }



        //listen for switching between devices
        private void ListenForDevices(object obj)
        {
            try
            {
                // Blocks this pool thread until adb reports a device; the UI stays responsive
                // because nothing here runs on the dispatcher.
                adb.WaitForDevice();
                deviceCount = adb.getConnectedDevices().Count;
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_OnlineConnectedToDevice");
                        combDeviceList.ItemsSource = adb.getConnectedDevices();
                        // The first listed phone is selected by default, which enables the action
                        // buttons through SetDevice.
                        SetDevice(0);
                    }));

                // The initialization flag is saved only after a phone has been found.
                AppSettings.Default.isInitDone = true;
                AppSettings.Default.Save();
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }


        }

        /// <summary>
        /// Same as the object overload but without waiting for a device, and it selects the given
        /// index. DetectDevices passes the tracked serial's position, so the same phone stays
        /// selected after reconnecting.
        /// </summary>
        private void ListenForDevices(int deviceIndex)
        {

            try
            {

                adb.RefreshDeviceList();
                deviceCount = adb.getConnectedDevices().Count;

                this.Dispatcher.BeginInvoke(
                     new Action(() =>
                     {

                         blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_OnlineConnectedToDevice");
                         combDeviceList.ItemsSource = adb.getConnectedDevices();
                         SetDevice(deviceIndex);
                     })

                        );
                AppSettings.Default.isInitDone = true;
                AppSettings.Default.Save();
            }
            catch (Exception)
            {

            }
        }



        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (deviceRom != null)
            {
                deviceRom.WindowState = WindowState.Maximized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }
        }



        //set selected device
        private void SetDevice(int index)
        {
            try
            {

                // An empty list leaves the buttons in their current state and selects nothing.
                if (this.combDeviceList.Items.Count > 0)
                {
                    // Setting SelectedIndex raises SelectionChanged, which calls back into this
                    // method with the same index; the second call sets an unchanged index and
                    // raises no further event.
                    this.combDeviceList.SelectedIndex = index;
                    // adb's own selection is kept in step with the combo box, since the adb calls
                    // act on the selected device.
                    adb.SelectedDevice = index;

                    btnStartDroidManager.IsEnabled = true;
                    btnBackup.IsEnabled = true;
                    btnRestore.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }
        }




        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


            // A nonzero flag leaves adb unstarted; this window only shows the message.
            if (flag != 0)
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_AlreadyRunning"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;

            }

            try
            {



                // adb startup and the update check each run on their own pool work item, so
                // loading is not held up by either.
                ThreadPool.QueueUserWorkItem(StartAdbServer);
                if (AppSettings.Default.AutoCheckforUpdates)
                {
                    ThreadPool.QueueUserWorkItem(CheckUpdates);
                }

                // Restoring the saved mode raises combConnectionMode_SelectionChanged, which may
                // run before adb exists.
                combConnectionMode.SelectedIndex = AppSettings.Default.AdbConnectionMode;

                // Takes the folder of the executing assembly's CodeBase and strips the file
                // prefix; Path.Combine with one argument returns that string unchanged.
                AppSettings.Default.Executable_Path = Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).Replace(@"file:\", ""));
                AppSettings.Default.Save();
                Registrey_Values.SendToContextMenuItem();


            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }




        }
        private void combDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The phone just chosen is selected before anything is probed; a cleared list (-1)
            // probes no phone.
            if (this.combDeviceList.SelectedIndex >= 0)
                SetDevice(this.combDeviceList.SelectedIndex);

            // The && chain checks HasBusyBox before isRooted, so root is only queried when BusyBox
            // is missing. Choosing Yes installs it, starts a new copy of the executable and ends
            // this one.
            if (this.combDeviceList.SelectedIndex >= 0 && !adb.HasBusyBox() && adb.isRooted())
            {
                var r = MessageBox.Show(GlobalVariables.GetUIString("Error_BusyboxNotFound"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);

                switch (r)
                {
                    case MessageBoxResult.Yes:
                        adb.InstallBusyBox();
                        Process.Start(Application.ResourceAssembly.Location);
                        Application.Current.Shutdown();
                        break;

                    default:

                        break;
                }


            }
            if (this.combDeviceList.SelectedIndex >= 0)
            {


                // Positions 0, 1 and 2 of the returned array feed the su, BusyBox and root labels,
                // in that order.
                var deviceInfo = adb.getDeviceInfo();

                blkSu.Text = deviceInfo[0];
                blkBusyBox.Text = deviceInfo[1];
                blkHasRoot.Text = deviceInfo[2];



            }
            else
            {

                blkSu.Text = "";
                blkBusyBox.Text = "";
                blkHasRoot.Text = "";

            }

            // With "Check for root access" on, a selected unrooted phone disposes adb and ends the
            // program.
            if (this.combDeviceList.SelectedIndex >= 0 && AppSettings.Default.CheckRoot && !adb.isRooted())
            {
                MessageBox.Show("Device must be rooted for Droid Manager to work, Please root your device first.\nDroid Manager will exit now.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                adb.DisposeAdbManager();
                Application.Current.Shutdown();
            }

        }


        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Minimizing first hides the window while the child windows close.
                this.WindowState = WindowState.Minimized;

                // Each child window is closed only if it was opened; the fields stay null
                // otherwise.
                if (deviceRom != null)
                {
                    deviceRom.Close();
                }

                if (rom != null)
                {
                    rom.Close();
                }

                if (main != null)
                {
                    main.Close();
                }

                if (back != null)
                {
                    back.Close();
                }

                if (restore != null)
                {
                    restore.Close();
                }

                // The detection loop never ends by itself, so it is stopped here before shutdown.
                if (ThreadDeviceDetection != null)
                {
                    ThreadDeviceDetection.Abort();
                }

                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
                // Shutdown is repeated in the catch, so Exit still ends the program if closing a
                // window throws.
                Application.Current.Shutdown();

            }
        }

        private void TurnOffAdb()
        {
            blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_Offline"); ;
            blkAdbStatus.Foreground = Brushes.Red;
        }

        private void btnRestartServer_Click(object sender, RoutedEventArgs e)
        {
            // The restart blocks on adb calls and device waiting, so it runs on a pool thread.
            ThreadPool.QueueUserWorkItem(Restart);
        }

        /// <summary>
        /// Runs on a pool thread and posts each UI change separately. Posts at the same priority
        /// run in the order queued, so the status, list and selection changes appear in the
        /// sequence written here.
        /// </summary>
        private void Restart(object obj)
        {
            try
            {

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        TurnOffAdb();
                    }));


                adb.KillAdbServer();


                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        this.combDeviceList.SelectedIndex = -1;
                    }));
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    // The list is disabled while the server restarts so no phone can be chosen in
                    // the meantime.
                    this.combDeviceList.IsEnabled = false;
                }));

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_StartingServer"); ;
                    }));
                // Device waiting below begins only after StartAndroid returns.
                adb.StartAndroid();

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        this.blkAdbStatus.Text = GlobalVariables.GetUIString("AdbServerStatus_OnlineWaitingForDevice");
                    }));
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        this.combDeviceList.ItemsSource = null;
                    }));


                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    blkAdbStatus.Foreground = Brushes.Green;
                }));
                // A string argument binds to the object overload, so this blocks until a phone
                // appears and then queues its own list refresh and SetDevice(0).
                ListenForDevices("1");
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        // The list is assigned again after the wait, from the device list adb has
                        // at that point.
                        this.combDeviceList.ItemsSource = adb.getConnectedDevices();
                    }));
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    this.combDeviceList.IsEnabled = true;
                }));


                this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        // Index 0 is selected once more after the list is re-enabled.
                        SetDevice(0);
                    }));
            }
            catch (Exception)
            {

            }
        }


        //Refresh devices list
        private void btnRefreshDeviceList_Click(object sender, RoutedEventArgs e)
        {
            try
            {



                // Clearing ItemsSource before the refresh makes the combo box drop its old items
                // before the new list is set.
                this.combDeviceList.ItemsSource = null;

                adb.RefreshDeviceList();
                this.combDeviceList.ItemsSource = adb.getConnectedDevices();

                // SetDevice is deferred through the dispatcher, so it runs only after this handler
                // returns.
                this.Dispatcher.BeginInvoke(new Action(() =>
               {

                   SetDevice(0);
               }));






            }
            catch (Exception ex)
            {
                // Failures are written to the log rather than to monitor.
                LogWriter.WriteError(ex.Message, "Refreshing Device List", new string[] { "Stack Trace:", ex.StackTrace });
            }


        }


        private void btnStartDroidManager_Click(object sender, RoutedEventArgs e)
        {

            // A new ROM window opens on every click; only the field's latest instance is watched
            // by DetectDevices.
            deviceRom = new DeviceRomManagement(0, "/");
            deviceRom.Show();


            // The thread is created once; it is not a background thread, so only Exit or Shutdown
            // ends it.
            if (ThreadDeviceDetection == null)
            {

                ThreadDeviceDetection = new Thread(new ThreadStart(DetectDevices));
                ThreadDeviceDetection.Start();


            }




        }


        //Function To detect devices
        private void DetectDevices()
        {
            try
            {
                // Posted to the UI thread because this method runs on ThreadDeviceDetection.
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        btnStartDroidManager.IsEnabled = false;
                        this.WindowState = WindowState.Minimized;
                    }));
                // Reads the serial of the selected phone once; if this throws, CurrentDeviceSerial
                // stays empty.
                this.CurrentDeviceSerial = adb.AndroidDevice().SerialNumber;


            }
            catch (Exception)
            {

            }


            // Polls every 500 ms and has no exit condition.
            while (true)
            {
                // No polling happens while the ROM window reports that it is checking for
                // initialization.
                if (!deviceRom.isCheckingForInit)
                {

                    adb.RefreshDeviceList();
                    // A removal counts only if the total fell and the tracked serial is gone. For
                    // example, with deviceCount 2 and the tracked phone unplugged, getCount gives
                    // 1 and this branch runs.
                    if (adb.getCount() < deviceCount && !adb.getConnectedDevices().Contains(this.CurrentDeviceSerial))
                    {


                        deviceRom.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {

                                deviceRom._ShowCustomMessage(GlobalVariables.GetUIString("Error_DeviceDisconnected"));
                                deviceRom.BeginStoryboard((Storyboard)deviceRom.Resources["ShowMessage"]);
                                deviceRom.ribbon1.IsEnabled = false;

                            }));

                        // With no phone left the loop blocks here until one returns.
                        if (adb.getConnectedDevices().Count == 0)
                        {

                            adb.WaitForDevice();

                        }

                        // If the same serial came back, ListenForDevices(int) reselects it at its
                        // new position and resets deviceCount. The ribbon is re-enabled, then
                        // AdbRoot is called.
                        if (adb.getConnectedDevices().Contains(this.CurrentDeviceSerial))
                        {

                            ListenForDevices(adb.getConnectedDevices().IndexOf(CurrentDeviceSerial));


                            deviceRom.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {

                                    deviceRom.ribbon1.IsEnabled = true;
                                    deviceRom.BeginStoryboard((Storyboard)deviceRom.Resources["HideMessage"]);

                                }));

                            adb.AdbRoot();

                        }
                        else
                        {
                            // The dialog is shown from this worker thread and blocks the loop
                            // until answered. Cancel ends the program; No keeps the open window on
                            // the first phone; Yes reopens the ROM window.
                            MessageBoxResult r = MessageBox.Show(GlobalVariables.GetUIString("Error_DifferentDeviceDetected"), "Droid Manager", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                            switch (r)
                            {
                                case MessageBoxResult.Cancel:
                                    // Shutdown must run on the UI thread, so it is posted rather
                                    // than called here.
                                    this.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));

                                    break;
                                case MessageBoxResult.No:

                                    deviceRom.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {

                                    deviceRom.ribbon1.IsEnabled = true;
                                    deviceRom.BeginStoryboard((Storyboard)deviceRom.Resources["HideMessage"]);

                                }));

                                    adb.SelectedDevice = 0;
                                    // The new phone and the present count are tracked from now on,
                                    // so the next pass does not take the same drop for a new one.
                                    this.CurrentDeviceSerial = adb.AndroidDevice().SerialNumber;
                                    deviceCount = adb.getCount();
                                    adb.AdbRoot();
                                    break;
                                case MessageBoxResult.Yes:
                                    // null binds to the object overload, which waits for a device,
                                    // relists, selects index 0 and resets deviceCount.
                                    ListenForDevices(null);

                                    // The old ROM window is replaced on the UI thread; the next
                                    // pass of the loop reads the new instance from the field.
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        deviceRom.Close();
                                        deviceRom = new DeviceRomManagement(0, "/");
                                        this.WindowState = WindowState.Minimized;
                                        deviceRom.Show();


                                    }));

                                    adb.SelectedDevice = 0;
                                    this.CurrentDeviceSerial = adb.AndroidDevice().SerialNumber;
                                    adb.AdbRoot();
                                    break;
                                default:

                                    break;
                            }
                        }


                    }
                    else
                    {

                        // Another phone was unplugged while the tracked one stayed. deviceCount
                        // drops by one per pass until it matches: with 3 recorded and 1 left, it
                        // goes 3 to 2, then to 1, over two passes. A rise in the count is not
                        // recorded here.
                        if (adb.getCount() < deviceCount && adb.getConnectedDevices().Contains(this.CurrentDeviceSerial))
                        {

                            deviceCount--;

                        }
                    }
                }

                Thread.Sleep(500);

            }



        }


        private void btnCustomRom_Click(object sender, RoutedEventArgs e)
        {
            // "-1" and a folder that no longer exists both send the user through the modal wizard;
            // otherwise the ROM window opens directly.
            if (AppSettings.Default.WorkingDirectory == "-1")
            {
                ROMWizard rw = new ROMWizard();
                rw.ShowDialog();
            }else if (!Directory.Exists(AppSettings.Default.WorkingDirectory))
            {
                ROMWizard rw = new ROMWizard();
                rw.ShowDialog();
            }
            else
            {
                rom = new ROMManagment("");
                rom.Show();
            }
            // This window is minimized in every case, after the wizard closes when the wizard was
            // shown.
            this.WindowState = WindowState.Minimized;

        }

        private void btnWifi_Click(object sender, RoutedEventArgs e)
        {
            main = new MainWindow();
            main.Show();
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 0 = Production (Stable)
        /// 1 = Beta (Daily)
        /// </summary>
        /// <param name="obj"></param>
        private void CheckUpdates(object obj)
        {

            try
            {
                // Runs on a pool thread. The downloaded text's first three lines are version,
                // release date and download link; the fourth is skipped and the rest is the change
                // log.
                WebClient wc = new WebClient();

                // The update file is saved into the pull folder, which a fresh PC does not have yet.
                GlobalVariables.CreateDefaultDirs();

                // 0 is the stable channel and 1 the beta channel; any other value checks nothing.
                switch (AppSettings.Default.UpdateChannel)
                {
                    case 0:
                        // Any download or read failure in this channel is ignored, so no update is
                        // offered.
                        try
                        {
                            wc.DownloadFile(new Uri(GlobalVariables.URLStable), Path.Combine(AppSettings.Default.PullDirectory, @"Update.txt"));
                            using (FileStream fs = new FileStream(Path.Combine(AppSettings.Default.PullDirectory, @"Update.txt"), FileMode.Open, FileAccess.ReadWrite))
                            {
                                using (StreamReader sr = new StreamReader(fs))
                                {

                                    string version = sr.ReadLine();
                                    string ReleaseDate = sr.ReadLine();
                                    string DownloadLink = sr.ReadLine();

                                    sr.ReadLine();
                                    string ChangeLog = sr.ReadToEnd();

                                    // Any version string different from the running assembly's
                                    // counts as an update, whether it is higher or lower.
                                    if (version != GlobalVariables.AssemblyVersion)
                                    {
                                        // Posted to the UI thread because the update window is
                                        // shown from here.
                                        this.Dispatcher.BeginInvoke(
                                            new Action(() =>
                                            {

                                                ShowUpdates(version, ReleaseDate, DownloadLink, ChangeLog, GlobalVariables.StableChannel);
                                            }
                                        ));
                                    }
                                }



                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case 1:

                        try
                        {
                            wc.DownloadFile(new Uri(GlobalVariables.URLBeta), Path.Combine(AppSettings.Default.PullDirectory, @"Update.txt"));
                            using (FileStream fs = new FileStream(Path.Combine(AppSettings.Default.PullDirectory, @"Update.txt"), FileMode.Open, FileAccess.ReadWrite))
                            {
                                using (StreamReader sr = new StreamReader(fs))
                                {
                                    string Version = sr.ReadLine();
                                    string ReleaseDate = sr.ReadLine();

                                    string DownloadLink = sr.ReadLine();

                                    sr.ReadLine();

                                    string ChangeLog = sr.ReadToEnd();



                                    // Beta updates are offered only if the version differs and the
                                    // release date does not equal today's unpadded "day:month". On
                                    // 5 March that is "5:3", so a file dated "5:3" is skipped that
                                    // day.
                                    if (ReleaseDate != (System.DateTime.Now.Day + ":" + System.DateTime.Now.Month) && !Version.Equals(GlobalVariables.AssemblyVersion))
                                    {
                                        this.Dispatcher.BeginInvoke(
                                               new Action(() =>
                                               {

                                                   ShowUpdates(Version, ReleaseDate, DownloadLink, ChangeLog, GlobalVariables.BetaChannel);
                                               }
                                           ));
                                    }
                                }
                            }

                        }
                        catch (Exception)
                        {
                        }

                        break;
                    default:

                        break;
                
                }


            }
            catch (Exception ex)
            {
                // Reached only by failures outside the channel blocks, such as creating the
                // default folders, since each channel handles its own.
                LogWriter.WriteError(ex.Message, "Checking for updates", new string[] { "Stack Trace:", ex.StackTrace });
            }


        }


        private void ShowUpdates(string version, string ReleaseDate, string DownloadLink, string ChangeLog, string Channel)
        {
            try
            {
                Updates updateWindow = new Updates(version, ReleaseDate, DownloadLink, ChangeLog, Channel);


                // This window is focused first, then the update window is shown modally and blocks
                // until it closes.
                this.Focus();


                updateWindow.ShowDialog();

            }
            catch (Exception)
            {

            }

        }



        /// <summary>
        /// Opens the backup window with the shared adb instance, then minimizes this window.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            back = new DroidManager.BackupMan.BackupManager(this.adb);
            back.Show();
            this.WindowState = WindowState.Minimized;
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // The restore window also receives the shared adb instance.
            restore = new DroidManager.RestoreMan.RestoreManager(this.adb);
            restore.Show();
            this.WindowState = WindowState.Minimized;
        }

        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            // The sync window is not stored in a field, so btnExit_Click does not close it.
            new SyncManager(this.adb).Show();
            this.WindowState = WindowState.Minimized;
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {

            // A normal instance goes through the full Exit path, which closes the child windows
            // and stops the detection thread. A flagged instance started neither, so it only shuts
            // down.
            if (flag == 0)
            {

                btnExit_Click(this, new RoutedEventArgs());
            }
            else
            {
                Application.Current.Shutdown();
            }

        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the contacts window with the shared adb instance; unlike the other buttons,
            // this window stays restored.
            DroidManager.Managers.Contacts_Manager.Contacts_Window wnd = new DroidManager.Managers.Contacts_Manager.Contacts_Window(this.adb);
            wnd.Show();

        }

        /// <summary>
        /// 0 = USB, 1 = WiFi: the choice is saved and the selected phone is switched to adb over
        /// its Wi-Fi address (port 5555) or back to USB; the device list is then refilled as Refresh does.
        /// While adb is still starting only the choice is saved.
        /// </summary>
        private void combConnectionMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AppSettings.Default.AdbConnectionMode = combConnectionMode.SelectedIndex;
            AppSettings.Default.Save();
            if (adb == null)
                return;
            if (combConnectionMode.SelectedIndex == 1)
            {
                // The phone's Wi-Fi address is read from a system property on the selected device
                // and trimmed before building the "connect" target.
                string address = adb.CustomAdbCommand("shell getprop dhcp.wlan0.ipaddress").Trim();
                adb.CustomAdbCommandNoReturn("tcpip 5555");
                adb.CustomAdbCommandNoReturn("connect " + address + ":5555");
            }
            else
                adb.CustomAdbCommandNoReturn("usb");
            // Refreshing re-lists the devices so the Wi-Fi connection, or the USB one, can be
            // selected.
            btnRefreshDeviceList_Click(this, new RoutedEventArgs());
        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Opens the product page with the default handler; any failure to launch it is
                // ignored.
                Process.Start("http://store.example/product/droidmanager");
            }
            catch (Exception)
            {

            }
        }




    }
}
