/*
 * Previews an Android boot animation zip inside the window. Play extracts the zip into a fresh
 * temp subfolder, skipping entries whose paths resolve outside it. It then collects the png and
 * jpg frames of each subfolder in name order and starts a 40 ms DispatcherTimer that swaps the
 * image source. Pause and Restart act on that same timer and on the shared frame list, list
 * pointer, loop count and paused flag, so they need a timer created by an earlier Play. Two
 * unrelated handlers open a website and show a screen recorder panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using DroidManager.Custom_Controls;
using Ionic.Zip;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {
        private void btnPlayBootanimation_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // A paused preview resumes from the frame where it stopped, without reloading the
                // zip.
                if (isBootAnimPaused)
                {
                    dtViewBootAnim.Start();
                    isBootAnimPaused = false;
                }
                else
                {
                    Random randam = new System.Random();

                    // A random integer names the extraction subfolder, so separate loads generally
                    // extract into separate folders instead of mixing frames.
                    var timeStamp = randam.Next().ToString();
                    string zipFilePath = txtBootAnimationDir.Text;
                    ZipFile zipBootAnimation = new ZipFile(zipFilePath);

                    blkBootAnimationStatus.Text = GlobalVariables.GetUIString("Content_LoadingBootanimation");
                    lstTempAvailableFiles_BootAnimation = new List<string>();
                    // Playback restarts from the first frame of the new list.
                    bootanimationListPointer = 0;
                    try
                    {
                        // The old timer is discarded so that the null check further down creates a
                        // new timer. Without this, the old Tick handler would keep running and no
                        // new one would be attached.
                        if (dtViewBootAnim != null)
                        {
                            dtViewBootAnim.Stop();
                            dtViewBootAnim = null;
                        }
                        if (File.Exists(zipFilePath))
                        {
                            string Temp_bootAnimFolder = Path.Combine(GlobalVariables.Folder_Temp, "Bootanimation", timeStamp);

                            string basePath = Path.GetFullPath(Temp_bootAnimFolder);
                            // The trailing separator keeps the prefix check below strict. Without
                            // it, a base of "...\123" would also accept a target in a sibling
                            // folder "...\1234".
                            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                basePath += Path.DirectorySeparatorChar;
                            }
                            foreach (ZipEntry entry in zipBootAnimation)
                            {
                                // An entry such as "../x.png" resolves outside the temp folder,
                                // fails the prefix test and is not extracted.
                                string targetPath = Path.GetFullPath(Path.Combine(Temp_bootAnimFolder, entry.FileName));
                                if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }
                                // Files already in the folder are replaced without prompting.
                                entry.Extract(Temp_bootAnimFolder, ExtractExistingFileAction.OverwriteSilently);
                            }
                            // Frames are gathered folder by folder in name order.
                            // bootanimLoopPointer is reset for each folder, so after the loop it
                            // holds the frame count of the last folder enumerated only.
                            foreach (var folder in Directory.EnumerateDirectories(Temp_bootAnimFolder).OrderBy(f => f))
                            {
                                bootanimLoopPointer = 0;
                                foreach (var item in Directory.EnumerateFiles(folder).OrderBy(f => f))
                                {
                                    // .png and .jpg names, in any case, become frames.
                                    if (item.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || item.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
                                    {
                                        lstTempAvailableFiles_BootAnimation.Add(item);
                                        bootanimLoopPointer++;
                                    }
                                }
                                // After the loop this holds the last folder visited, which is the
                                // folder that bootanimLoopPointer counted.
                                bootanimtFolder = folder;
                            }

                            // With no frames found, no timer is created and the message text is
                            // handed to ShowMessage as the state argument of a thread-pool work
                            // item.
                            if (lstTempAvailableFiles_BootAnimation.Count != 0)
                            {
                                if (dtViewBootAnim == null)
                                {
                                    dtViewBootAnim = new DispatcherTimer();
                                    // A 40 ms interval gives about 25 frames per second.
                                    dtViewBootAnim.Interval = TimeSpan.FromMilliseconds(40);
                                    dtViewBootAnim.IsEnabled = true;
                                    dtViewBootAnim.Tick += (se, ea) =>
                                    {

                                        // Frames play once in list order. When the pointer reaches
                                        // the end, it jumps back to the start of the last folder's
                                        // frames, so only that folder loops.
                                        if (bootanimationListPointer < lstTempAvailableFiles_BootAnimation.Count)
                                        {
                                            Uri resourceUri = new Uri(lstTempAvailableFiles_BootAnimation[bootanimationListPointer++]);
                                            BitmapImage bmpImage = new BitmapImage(resourceUri);
                                            imgBootanimationViewer.Source = bmpImage;
                                        }
                                        else if (bootanimationListPointer.Equals(lstTempAvailableFiles_BootAnimation.Count))
                                        {
                                            // Example: folders part0 with 10 frames and part1 with
                                            // 5 give a Count of 15 and a loop count of 5. At
                                            // pointer 15 it jumps to 10, shows index 10, then
                                            // plays 11 to 14 before jumping again.
                                            bootanimationListPointer = lstTempAvailableFiles_BootAnimation.Count - bootanimLoopPointer;

                                            Uri resourceUri = new Uri(lstTempAvailableFiles_BootAnimation[bootanimationListPointer++]);
                                            BitmapImage bmpImage = new BitmapImage(resourceUri);
                                            imgBootanimationViewer.Source = bmpImage;
                                        }
                                        else
                                        {
                                            Uri resourceUri = new Uri(lstTempAvailableFiles_BootAnimation[bootanimationListPointer++]);
                                            BitmapImage bmpImage = new BitmapImage(resourceUri);
                                            imgBootanimationViewer.Source = bmpImage;
                                        }

                                    };
                                    dtViewBootAnim.Start();
                                }
                            }
                            else
                            {
                                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ShowMessage), GlobalVariables.GetUIString("Message_BootanimationNotFound"));
                            }
                        }
                        else
                        {
                            // Reached when the path in the text box names no existing file.
                            MessageBox.Show(GlobalVariables.GetUIString("Error_NoImageInBootAnimationFile"), "Droid Manger", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while extracting or listing frames is tracked, Pause is
                        // disabled and an error message is queued on the thread pool like the
                        // no-frames case.
                        monitor.TrackException(ex);
                        btnPauseBootanimation.IsEnabled = false;
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ShowMessage), GlobalVariables.GetUIString("Error_ViewBootanimation"));
                    }
                }
                // This runs after both the resume and the fresh-load paths, including when loading
                // failed; Pause and Restart stop the timer, so they are enabled only when one exists.
                btnPauseBootanimation.IsEnabled = btnRestartBootanimation.IsEnabled = dtViewBootAnim != null;
                // Play stays disabled until Pause or Restart enables it again, which prevents a
                // second load over a running preview.
                btnPlayBootanimation.IsEnabled = false;
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }
        }
        private void bootanim_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // Logs the current entry name together with an "extracted/total" count, for example
            // "3/40".
            LogWriter.WriteLog(e.CurrentEntry + "\n", e.EntriesExtracted + "/" + e.EntriesTotal, "Current Entry: " + e.CurrentEntry);
        }
        private void btnPauseBootanimation_Click(object sender, RoutedEventArgs e)
        {
            // The flag makes the next Play resume the timer instead of reloading. Because the
            // pointer is kept, playback continues from the same frame.
            btnPauseBootanimation.IsEnabled = false;
            btnPlayBootanimation.IsEnabled = true;
            isBootAnimPaused = true;
            dtViewBootAnim.Stop();
        }
        private void btnRestartBootanimation_Click(object sender, RoutedEventArgs e)
        {
            dtViewBootAnim.Stop();
            // Resetting the pointer to zero replays every folder from the start, not just the
            // looping one. The paused flag is left unchanged.
            bootanimationListPointer = 0;
            btnPlayBootanimation.IsEnabled = btnPauseBootanimation.IsEnabled = true;
            dtViewBootAnim.Start();

        }
        private void ribBtnVisitWebsite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // On .NET Framework, starting a process with a URL opens it in the default
                // browser. Any failure to launch is ignored.
                System.Diagnostics.Process.Start("http://www.productsite.example/");
            }
            catch (Exception)
            {

            }
        }
        private void btnREcordScreen_Click(object sender, RoutedEventArgs e)
        {
            // Only one panel is shown at a time, so earlier content is cleared first. The recorder
            // gets a delegate that plays the HideMessage storyboard, plus this window's adb field.
            grdMessages.Children.Clear();
            GlobalVariables.HideAnimation hmdl = new GlobalVariables.HideAnimation(() =>
            {
                BeginStoryboard((Storyboard)Resources["HideMessage"]);
            });
            grdMessages.Children.Add(new ScreenRecorder() { hide = hmdl, adb = this.adb });
            this.BeginStoryboard((Storyboard)(this.Resources["ShowMessage"]));
        }
    }
}
