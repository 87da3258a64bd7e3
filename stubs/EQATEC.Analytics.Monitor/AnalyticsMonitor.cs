// Stand-in for the EQATEC analytics monitor: only the members UsageMonitor calls. It sends
// nothing anywhere; a started monitor keeps what it is told in memory (Events) until disposed.
using System;
using System.Collections.Generic;

namespace EQATEC.Analytics.Monitor
{
    public interface IAnalyticsMonitorSettings
    {
        bool UseSSL { get; set; }
        TimeSpan StorageSaveInterval { get; set; }
    }

    public interface IAnalyticsMonitor : IDisposable
    {
        void Start();
        void Stop();
        void TrackFeature(string featureName);
        void TrackFeatureCancel(string featureName);
        void TrackFeatureStop(string featureName);
        void TrackException(Exception exception, string extraInfo);
    }

    public static class AnalyticsMonitorFactory
    {
        public static IAnalyticsMonitorSettings CreateSettings(string productId)
        {
            return new AnalyticsMonitorSettings();
        }

        public static IAnalyticsMonitor CreateMonitor(IAnalyticsMonitorSettings settings)
        {
            return new AnalyticsMonitor();
        }
    }

    public class AnalyticsMonitorSettings : IAnalyticsMonitorSettings
    {
        public bool UseSSL { get; set; }
        public TimeSpan StorageSaveInterval { get; set; }
    }

    /// <summary>
    /// Records "Kind: name" lines while started; calls before Start or after Stop are dropped.
    /// </summary>
    public class AnalyticsMonitor : IAnalyticsMonitor
    {
        public List<string> Events { get; } = new List<string>();
        public bool IsStarted { get; private set; }

        public void Start() { IsStarted = true; }
        public void Stop() { IsStarted = false; }
        public void TrackFeature(string featureName) { Record("Feature", featureName); }
        public void TrackFeatureCancel(string featureName) { Record("FeatureCancel", featureName); }
        public void TrackFeatureStop(string featureName) { Record("FeatureStop", featureName); }
        public void TrackException(Exception exception, string extraInfo) { Record("Exception", exception.Message); }
        public void Dispose() { IsStarted = false; Events.Clear(); }

        void Record(string kind, string text)
        {
            if (IsStarted)
                lock (Events) Events.Add(kind + ": " + text);
        }
    }
}
