/*
 * Wraps an EQATEC analytics monitor so the rest of the program can report feature use and
 * exceptions without checking itself whether tracking is on. The constructor creates and starts
 * the monitor only when AppSettings.Default.EnableTracking is set, and records success in
 * isMonitorRunning. The feature methods need that flag and also re-read the setting on each call,
 * so turning tracking off later silences them. TrackException only needs a monitor object to
 * exist, StopMonitor halts a running monitor, and Dispose releases any monitor that was created.
 */
using EQATEC.Analytics.Monitor;
using System;
using System.Linq;

namespace DroidManager.Core.Classes.Base
{
    public class UsageMonitor : IDisposable
    {
        IAnalyticsMonitor monitor;
        IAnalyticsMonitorSettings settings;
        bool isMonitorRunning;

        public UsageMonitor()
        {
            if (AppSettings.Default.EnableTracking)
            {
                try
                {
                    settings = AnalyticsMonitorFactory.CreateSettings("YOUR_PRODUCT_KEY");
                    settings.UseSSL = true;
                    settings.StorageSaveInterval = TimeSpan.FromDays(7);
                    monitor = AnalyticsMonitorFactory.CreateMonitor(settings);
                    monitor.Start();
                    isMonitorRunning = true;
                }
                catch (Exception ex)
                {

                    isMonitorRunning = false;
                    // A failure after CreateMonitor returned leaves a monitor that can still
                    // report this startup exception; a failure before that leaves monitor null and
                    // nothing is sent.
                    if (monitor != null)
                    {
                        monitor.TrackException(ex,
                        string.Join(" ", new String[] { "Message:", ex.Message, "\nStack Trace:", ex.StackTrace }));
                    }
                }
            }
            else
            {
                isMonitorRunning = false;
            }

        }

        public void TrackFeature(string FeatureName)
        {
            // Both checks are needed: the flag says the monitor started, while the setting
            // reflects the user's current choice.
            if (isMonitorRunning)
            {
                try
                {
                    if (AppSettings.Default.EnableTracking)
                    {
                        monitor.TrackFeature(FeatureName);
                    }
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex,
                    string.Join(" ", new object[] { "Message:", ex.Message, "\nStack Trace:", ex.StackTrace, "\nData:", ex.Data }));
                }
            }
        }

        public void CancelFeatureTracking(string FeatureName)
        {
            if (isMonitorRunning)
            {
                try
                {
                    if (AppSettings.Default.EnableTracking)
                    {
                        monitor.TrackFeatureCancel(FeatureName);
                    }
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex,
                    string.Join(" ", new String[] { "Message:", ex.Message, "\nStack Trace:", ex.StackTrace }));
                }
            }
        }

        public void StopFeatureTracking(string FeatureName)
        {
            if (isMonitorRunning)
            {
                try
                {
                    if (AppSettings.Default.EnableTracking)
                    {
                        monitor.TrackFeatureStop(FeatureName);
                    }
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex,
                    string.Join(" ", new String[] { "Message:", ex.Message, "\nStack Trace:", ex.StackTrace }));
                }
            }
        }

        public void TrackException(Exception Ex)
        {
            // Unlike the feature methods, this checks neither isMonitorRunning nor the setting, so
            // a monitor that was created but failed to start still receives the exception.
            if (monitor == null)
            {
                return;
            }
            monitor.TrackException(Ex,
                    string.Join(" ", new object[] { "Message:", Ex.Message, "\nStack Trace:", Ex.StackTrace, "\nMore Information:", Ex.Data.Keys, Ex.Data.Values }));
        }

        public void StopMonitor()
        {
            if (isMonitorRunning)
            {
                this.monitor.Stop();
            }
        }

        public void Dispose()
        {
            // The monitor is released whenever it was created, even if starting it failed.
            if (this.monitor != null)
            {
                this.monitor.Dispose();
            }
        }
    }
}
