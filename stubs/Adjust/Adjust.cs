// Stands in for the Adjust SDK (com.adjust.sdk): start and trackEvent are recorded in memory; nothing is sent.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel { Info }

    /// <summary>Attribution data; the stand-in never learns any, so it never calls the delegate.</summary>
    public class AdjustAttribution { }

    public class AdjustConfig
    {
        public string appToken { get; private set; }
        public AdjustEnvironment environment { get; private set; }
        public AdjustLogLevel logLevel { get; private set; }
        public Action<AdjustAttribution> attributionChangedDelegate { get; private set; }

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }

        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust")
        {
            this.attributionChangedDelegate = attributionChangedDelegate;
        }
    }

    public class AdjustEvent
    {
        public string eventToken { get; private set; }
        public double? revenue { get; private set; }
        public string currency { get; private set; }

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public static class Adjust
    {
        static readonly List<AdjustEvent> s_events = new List<AdjustEvent>();

        /// <summary>The config the SDK was started with, or null.</summary>
        public static AdjustConfig startedConfig { get; private set; }

        /// <summary>Events tracked, in order (kept here only; never sent).</summary>
        public static IReadOnlyList<AdjustEvent> trackedEvents { get { return s_events; } }

        public static void start(AdjustConfig config) { startedConfig = config; }

        public static void trackEvent(AdjustEvent adjustEvent) { s_events.Add(adjustEvent); }
    }
}
