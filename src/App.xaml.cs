using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using TouchSettings.L10n.Resx;
using Nokia.Analytics;
using Microsoft.Phone.Info;

// Visit http://go.microsoft.com/fwlink/?LinkID=290681 
// "Analyze your app" section for instructions for Nokia Data Gathering for Windows Phone application

namespace Nokia.TouchSettings
{
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Gets or sets analytics handle.
        /// </summary>
        internal static AnalyticsHandle Analytics { get; set; }

        /// <summary>
        /// Native access
        /// </summary>
        public static PRTAccess Native { get; private set; }

        /// <summary>
        /// Every analytics call reports this value: Session.Start, Activate, Deactivate and Stop.
        /// It is static so the lifecycle handlers all read the same screen name.
        /// </summary>
        public static String currentScreen = "appStartScreen";

        AnalyticsCustomParameters sessionParams = new AnalyticsCustomParameters();

        // Replace with application specific name and version
        String appName = "TouchSettings";
        String appVersion = "2.0";
        // Replace with key provided by Nokia
        private String appKey = "YOUR_ANALYTICS_APP_KEY";

        #endregion

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard XAML initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // Initialize native access
            Native = new PRTAccess();

            // These settings apply only if a debugger is attached when App is constructed.
            // Attaching one later turns neither the counter nor the disabled idle detection on.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        #region Analytics

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Logging.LogInfo("App.Application_Launching().");

            // Launching runs only on a fresh start, so this is the only place a session is
            // started. Activated fetches the handle again without calling Session.Start.
            Analytics = AnalyticsHandle.Instance(appKey, appName, appVersion);
            Analytics.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Opt_in;
            Analytics.Session.Start(currentScreen);
            Analytics.Configuration.MinimumBundleSize = 5;
            
            // Null and empty both count as no language, and either falls back to "en".
            if (string.IsNullOrEmpty(Analytics.Configuration.ApplicationLanguage))
            {
                Analytics.Configuration.ApplicationLanguage = "en";
            }
        }

        private void AnalyticsProxy_SendingComplete(AnalyticsSendStatusArgs e)
        {
            // No operation.
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched 
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Logging.LogInfo("App.Application_Activated().");

            // Activate is called through the type, not through Analytics. It therefore runs before
            // the handle is fetched again on the next line.
            AnalyticsHandle.Activate(currentScreen);

            // Re-initialize on activation because singleton could have been reset.
            Analytics = AnalyticsHandle.Instance(appKey, appName, appVersion);
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            Logging.LogInfo("App.Application_Deactivated().");

            // The session is not stopped here. Session.Stop is called only from
            // Application_Closing.
            AnalyticsHandle.Deactivate(currentScreen);
        }

        // Code to execute when the application is closing (when user hits Back)
        // This code will not execute when the application is deactivated.
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            Logging.LogInfo("App.Application_Closing().");

            // The screen name is overwritten before Stop, so the stop is reported under
            // "appCloseScreen". Closing can follow either Launching or Activated, and both assign
            // Analytics.
            currentScreen = "appCloseScreen";
            Analytics.Session.Stop(currentScreen);
        }

        #endregion

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // The failure is logged with or without exception data. The debugger break below
            // happens in both cases.
            if (e != null &&
                e.Exception != null)
            {
                Logging.LogError("App.RootFrame_NavigationFailed().", e.Exception);
            }
            else
            {
                Logging.LogError("App.RootFrame_NavigationFailed(). No exception data available.");
            }

            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is never set. After logging, the runtime still treats the exception as
            // unhandled.
            if (e != null &&
                e.ExceptionObject != null)
            {
                Logging.LogError("App.Application_UnhandledException().", e.ExceptionObject);
            }
            else
            {
                Logging.LogError("App.Application_UnhandledException(). No exception data available.");
            }

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // The constructor calls this once. The flag turns any further call into a no-op, so
            // handlers are never attached twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // The first Navigated event sets RootVisual. Until then the splash screen stays up, so
            // this must be subscribed before any navigation starts.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle reset requests for clearing the backstack
            RootFrame.Navigated += CheckForResetNavigation;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        /// <summary>
        /// A Reset navigation is followed by another navigation, and only that next one can clear
        /// the stack. So a one-shot handler is attached here.
        /// </summary>
        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
                RootFrame.Navigated += ClearBackStackAfterReset;
        }

        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                // RemoveBackEntry returns null once the back stack is empty, which ends the loop.
                // All the work happens in the loop condition.
                ; // do nothing
            }
        }

        #endregion

        // Initialize the app's font and flow direction as defined in its localized resource strings.
        //
        // To ensure that the font of your application is aligned with its supported languages and that the
        // FlowDirection for each of those languages follows its traditional direction, ResourceLanguage
        // and ResourceFlowDirection should be initialized in each resx file to match these values with that
        // file's culture. For example:
        //
        // AppResources.es-ES.resx
        //    ResourceLanguage's value should be "es-ES"
        //    ResourceFlowDirection's value should be "LeftToRight"
        //
        // AppResources.ar-SA.resx
        //     ResourceLanguage's value should be "ar-SA"
        //     ResourceFlowDirection's value should be "RightToLeft"
        //
        // For more info on localizing Windows Phone apps see http://go.microsoft.com/fwlink/?LinkId=262072.
        //
        private void InitializeLanguage()
        {
            // RootFrame must already exist here. That is why the constructor calls this after
            // InitializePhoneApplication.
            try
            {
                // Set the font to match the display language defined by the
                // ResourceLanguage resource string for each supported language.
                //
                // Fall back to the font of the neutral language if the Display
                // language of the phone is not supported while using the application.

                RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

                // Set the FlowDirection of all elements under the root frame based
                // on the ResourceFlowDirection resource string for each
                // supported language.
                //
                // If a language is marked as RTL in SupportedLanguages.txt, but the localizer forgot to set
                // the ResourceFlowDirection to "RightToLeft" in their translation of the resx file,
                // this code will ensure that the font is still readable by people with RTL language
                // preferences by explicitly setting the FlowDirection to RTL.
                // If the ResourceFlowDirection is correctly set to "RightToLeft" we don't execute this code because
                // we get that value when we access FlowDirection.
                if ((FlowDirection)Enum.Parse(typeof(FlowDirection),
                    AppResources.ResourceFlowDirection) != RootFrame.FlowDirection)
                {
                    // Enum.Parse throws if the resource string is not a FlowDirection member name.
                    // For example, "RightToLeft" parses, but "RTL" throws.
                    RootFrame.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection),
                        AppResources.ResourceFlowDirection);
                }
            }
            catch
            {
                // If an exception is caught here it is almost certainly Resources.ResourceFlowDirection
                // or Resources.ResourceFlowDirection containing incorrect values.

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                // A bare throw keeps the original stack trace. A bad resource value aborts App
                // construction instead of running with the default language.
                throw;
            }
        }
    }
}
