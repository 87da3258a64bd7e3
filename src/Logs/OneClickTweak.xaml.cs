/*
 * Applies a fixed set of performance tweaks to the device. It pulls /system/build.prop, appends
 * extra property lines and pushes the result back, then copies each top-level file from an
 * Initd_Scripts folder beside the program into /system/etc/init.d/ as executable. The work runs on
 * a pool thread started from Loaded and reports progress through blkProgress's dispatcher. The
 * pulled original build.prop is then moved to PullDirectory\BackUp\<serial>\, where the restore
 * screen looks for it. The flag returned by Utils.PreventPullDirFromOpenining is passed to
 * Utils.UndoSettings on every exit path.
 */
using DroidManager.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DroidManager.Logs
{
    /// <summary>
    /// Interaction logic for OneClickTweak.xaml
    /// </summary>
    public partial class OneClickTweak : UserControl
    {
        AdbManager adb;

        public OneClickTweak(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(Tweak);
        }

        private void Tweak(object obj)
        {
            // Starts as false so UndoSettings gets a defined value even if an exception is thrown
            // before PreventPullDirFromOpenining returns.
            Boolean state = false;

            try
            {
                string PullDir = AppSettings.Default.PullDirectory;
                if (!Directory.Exists(PullDir))
                    Directory.CreateDirectory(PullDir);
                state = Utils.PreventPullDirFromOpenining();
                adb.pullFiles("/system/build.prop", "build.prop", false);
                blkProgress.Dispatcher.BeginInvoke(new Action(() => { blkProgress.Text += "-- Tweaking Build.prop File ...\n"; }));
                TweakBuildProp(PullDir + "\\build.prop");
                blkProgress.Dispatcher.BeginInvoke(new Action(() => { blkProgress.Text += "-- Adding Init.d Scripts ...\n-- Note: If you are using stock kernel, you must enable support for init.d scripts\n-- Check Init.d tab on top to enable support\n"; }));
                // Replace removes the "file:\" prefix left over from the CodeBase URI, so the
                // scripts folder resolves to a local path next to the executing assembly.
                TweakInitdScripts(Path.Combine(Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().CodeBase).Replace("file:\\", ""), "Initd_Scripts"));
                blkProgress.Dispatcher.BeginInvoke(new Action(() => { blkProgress.Text += "-- Tweaking Process is done, applied tweaks will improve your device performance\nthus may not give you the best performance, other tweaks are available at www.xda-developers.com\n-- Please Reboot For Changse To Take Effect ..."; }));
                try
                {
                    // The inner try keeps a failed backup move from reaching the outer handler.
                    // File.Move throws when the destination already exists, so on a later run for
                    // the same serial the first backup is kept and the newly pulled copy stays in
                    // PullDirectory.
                    Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, "BackUp", adb.AndroidDevice().SerialNumber));
                    File.Move(Path.Combine(AppSettings.Default.PullDirectory, "build.prop"), Path.Combine(AppSettings.Default.PullDirectory, "BackUp", adb.AndroidDevice().SerialNumber, "build.prop"));
                    Utils.UndoSettings(state);
                }
                catch (Exception)
                {
                    Utils.UndoSettings(state);
                }
            }
            catch (Exception ex)
            {
                // Failures in pulling, editing or pushing are logged with their stack trace and
                // UndoSettings still runs, but blkProgress gets no error line.
                Core.LogWriter.WriteError(ex.Message, "One Click Tweak", "Stack Trace:", ex.StackTrace);
                Utils.UndoSettings(state);
            }
        }

        /// <summary>
        /// Builds the new build.prop from the pulled file's whole text plus one line per
        /// AddBuildValues entry and a final newline. For example, text "a=1" becomes
        /// "a=1\ndebug.sf.hw=1\n...\ndebug.sf.nobootanimation=1\n". The result is written to a file
        /// named build in PullDirectory, which leaves the pulled original untouched for the backup
        /// step.
        /// </summary>
        private void TweakBuildProp(string Dir)
        {
            using (FileStream fs = new FileStream(Dir, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (StreamReader rd = new StreamReader(fs))
                {
                    using (StreamWriter write = new StreamWriter(Path.Combine(AppSettings.Default.PullDirectory, "build")))
                    {
                        string bufer = rd.ReadToEnd();
                        foreach (string tweak in AddBuildValues())
                        {
                            bufer += string.Format("\n{0}", tweak);
                        }
                        bufer += "\n";
                        write.Write(bufer);
                        write.Flush();
                    }
                }
            }
            // /system is made writable only around the push and the chmod to 644, then remounted
            // read-only.
            adb.RemountSystemRW();
            adb.pushFiles(Path.Combine(AppSettings.Default.PullDirectory, "build"), "/system/build.prop");
            adb.setPermissionsByDigit(adb.AndroidDevice(), "/system/build.prop", 644);
            adb.RemountSystemRO();
        }

        private void TweakInitdScripts(string Dir)
        {
            List<string> ScriptsList = Directory.EnumerateFiles(Dir, "*.*", SearchOption.TopDirectoryOnly).ToList();
            List<string> SystemCont = adb.getDirectoryMap("/system/etc/");
            adb.RemountSystemRW();
            // The /system/etc/ listing is matched against "init.d/" with a trailing slash. If
            // there is no match, the folder is created and set to 755 before any script is pushed
            // into it.
            if (!SystemCont.Contains("init.d/"))
            {
                adb.CreateFolder("init.d", "/system/etc/");
                adb.setPermissionsByDigit(adb.AndroidDevice(), "/system/etc/init.d/", 755);
            }
            // Each script keeps its file name on the device and gets 755 so it can be run.
            foreach (string File in ScriptsList)
            {
                FileInfo FI = new FileInfo(File);
                adb.pushFiles(File, string.Format("/system/etc/init.d/{0}", FI.Name));
                adb.setPermissionsByDigit(adb.AndroidDevice(), string.Format("/system/etc/init.d/{0}", FI.Name), 755);
            }
            adb.RemountSystemRO();
        }

        /// <summary>
        /// These lines are appended after the existing contents rather than merged, so a key
        /// already present in build.prop ends up in the file twice.
        /// </summary>
        private List<string> AddBuildValues()
        {
            return new List<string>()
            {
                "debug.sf.hw=1",
                "dalvik.vm.heapsize=48m",
                "ro.ril.disable.power.collapse=1",
                "pm.sleep_mode=2",
                "windowsmgr.max_events_per_sec=60",
                "wifi.supplicant_scan_interval=180",
                "ro.media.enc.jpeg.quality=90",
                "ro.media.dec.jpeg.memcap=8000000",
                "ro.media.enc.hprof.vid.bps=8000000",
                "media.stagefright.enable-player=true",
                "media.stagefright.enable-meta=true",
                "media.stagefright.enable-scan=true",
                "media.stagefright.enable-http=true",
                "net.tcp.buffersize.default=4096,87380,256960,4096, 16384,256960",
                "net.tcp.buffersize.wifi=4096,87380,256960,4096,163 84,256960",
                "net.tcp.buffersize.umts=4096,87380,256960,4096,163 84,256960",
                "net.tcp.buffersize.gprs=4096,87380,256960,4096,163 84,256960",
                "net.tcp.buffersize.edge=4096,87380,256960,4096,163 84,256960",
                "ro.kernel.android.checkjni=0",
                "ro.kernel.checkjni=0",
                "ro.config.nocheckin=1",
                "ro.telephony.call_ring.delay=0",
                "ro.lge.proximity.delay=150",
                "mot.proximity.delay=150",
                "persist.adb.notify=0",
                "ro.ril.enable.dtm=1",
                "ro.ril.gprsclass=12",
                "ro.ril.enable.3g.prefix=1",
                "ro.ril.hsdpa.category=20",
                "ro.ril.hsupa.category=6",
                "ro.ril.hsxpa=3",
                "ro.HOME_APP_ADJ=1",
                "dalvik.vm.execution-mode=int:jit",
                "persist.sys.purgeable_assets=1",
                "debug.sf.nobootanimation=1"
            };
        }

        private void btnReboot_Click_1(object sender, RoutedEventArgs e)
        {
            // Runs on the UI thread, so it writes to blkProgress directly instead of through the
            // dispatcher.
            blkProgress.Text += "\n-- Rebooting Device ...";
            adb.RebootDevice();
        }
    }
}
