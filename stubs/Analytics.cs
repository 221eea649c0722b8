// Stand-in for the maker's analytics library (Nokia.Analytics): the members the app calls. It
// keeps every call in order, with its screen and event, and prints a line for each; nothing is
// sent anywhere.
using System;
using System.Collections.Generic;

namespace Nokia.Analytics
{
    public enum AnalyticsConsentStatus
    {
        Opt_in
    }

    public class AnalyticsCustomParameters
    {
    }

    public class AnalyticsSendStatusArgs
    {
    }

    public class AnalyticsPrivacyInfo
    {
        public AnalyticsConsentStatus ApplicationSpecificConsent { get; set; }
    }

    public class AnalyticsConfiguration
    {
        public int MinimumBundleSize { get; set; }

        public string ApplicationLanguage { get; set; }
    }

    public class AnalyticsSession
    {
        public void Start(string screen)
        {
            AnalyticsHandle.Record("Session.Start " + screen);
        }

        public void Stop(string screen)
        {
            AnalyticsHandle.Record("Session.Stop " + screen);
        }
    }

    public class AnalyticsLogging
    {
        public void LogUserActivity(string screen, string activity)
        {
            AnalyticsHandle.Record("LogUserActivity " + screen + " " + activity);
        }
    }

    public class AnalyticsHandle
    {
        private static AnalyticsHandle instance;

        static AnalyticsHandle()
        {
            Reset();
        }

        private AnalyticsHandle()
        {
            this.PrivacyInfo = new AnalyticsPrivacyInfo();
            this.Session = new AnalyticsSession();
            this.Configuration = new AnalyticsConfiguration();
            this.Logging = new AnalyticsLogging();
        }

        /// <summary>
        /// Every call received, in order: the call's name, then its screen and event.
        /// </summary>
        public static List<string> Calls { get; private set; }

        public AnalyticsPrivacyInfo PrivacyInfo { get; private set; }

        public AnalyticsSession Session { get; private set; }

        public AnalyticsConfiguration Configuration { get; private set; }

        public AnalyticsLogging Logging { get; private set; }

        public static AnalyticsHandle Instance(string appKey, string appName, string appVersion)
        {
            return instance ?? (instance = new AnalyticsHandle());
        }

        public static void Activate(string screen)
        {
            Record("Activate " + screen);
        }

        public static void Deactivate(string screen)
        {
            Record("Deactivate " + screen);
        }

        /// <summary>
        /// Forgets the handle and the calls, as a new start of the app finds them.
        /// </summary>
        public static void Reset()
        {
            instance = null;
            Calls = new List<string>();
        }

        internal static void Record(string call)
        {
            Calls.Add(call);
            Console.WriteLine("analytics: " + call);
        }
    }
}
