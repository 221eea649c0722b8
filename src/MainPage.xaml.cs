/*
 * Builds a settings page for touch sensitivity, a double-tap wakeup gesture and haptic feedback on
 * the hardware keys, and shows each one only when the device supports it. The constructor retitles
 * the app tile and labels the controls, then SetupControls checks registry values through
 * App.Native and the OS build number to decide what is visible. The sensitivity and wakeup
 * controls carry their own registry key and name, while the haptic toggle is handled here. Moving
 * the toggle away from its starting value opens a restart popup: Yes writes the value and reboots,
 * and No or Back puts the toggle back. Changes are logged as analytics events on leaving the page
 * or before the reboot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using TouchSettings.L10n.Resx;
using Microsoft.Phone.Shell;

namespace Nokia.TouchSettings
{
    public partial class MainPage : PhoneApplicationPage
    {
        // screen name for logging purposes
        private const string screenName = "TouchSettings";

        /// <summary>
        /// Registry key and value name whose presence marks touch sensitivity as supported; the
        /// same pair is handed to the TouchSensitivity control.
        /// </summary>
        private readonly string TOUCH_IMPROVED_KEY = @"Software\OEM\Nokia\Touch\Improved";
        private readonly string SENSITIVITY_ENABLED = "Enabled";

        /// <summary>
        /// Same role for the double-tap wakeup gesture: presence check here and storage location
        /// for the WakeupGesture control.
        /// </summary>
        private readonly string TOUCH_WAKEUP_GESTURE_KEY = @"Software\OEM\Nokia\Touch\WakeupGesture";
        private readonly string TOUCH_WAKEUP_ENABLED = "Enabled";

        private readonly int TOUCH_SENSITIVITY_HIGH = 1;
        /// <summary>
        /// Left unassigned, so it is 0; with TOUCH_SENSITIVITY_HIGH this gives the stored values 0
        /// and 1 for the two sensitivity items.
        /// </summary>
        private readonly int TOUCH_SENSITIVITY_NORMAL;

        private const string touchWakeupOnState = "TouchWakeupOn";
        private const string touchWakeupOffState = "TouchWakeupOff";

        private const string hapticControlName = "WindowsKeysHapticSetting";
        /// <summary>
        /// Left unassigned, so it is 0; the haptic setting is held as 0 for off and 1 for on, which
        /// LogAnalytics relies on when it compares against a bool converted to 0 or 1.
        /// </summary>
        private readonly int HAPTIC_OFF;
        private readonly int HAPTIC_ON = 1;
        private const string hapticOnState = "WindowsKeysHapticOn";
        private const string hapticOffState = "WindowsKeysHapticOff";

        /// <summary>
        /// Lowest OS build number on which the haptic setting is offered; see
        /// InitializeHapticControl.
        /// </summary>
        private readonly int MINIMUM_HAPTIC_AK = 10492;

        /// <summary>
        /// Stays false until InitializeHapticControl has set the toggle's starting state, so the
        /// Checked and Unchecked events raised during that setup do not open the restart popup.
        /// </summary>
        private bool hapticInitialized;
        /// <summary>
        /// Haptic value read at startup; the restart popup opens only when the toggle moves away
        /// from it, and declining the restart puts the toggle back to it.
        /// </summary>
        private int initialHaptic;

        /// <summary>
        /// Set once the user confirms the restart; from then on the back key is swallowed.
        /// </summary>
        private bool rebootStarted;

        public MainPage()
        {
            InitializeComponent();
            // Retitles the live tile according to which registry values exist; it reads no control
            // state, so it can run before the controls are configured.
            SetSubtitle();

            Logging.LogInfo("MainPage(): configuring touch sensitivity.");
            this.TouchSensitivity.HeaderText = AppResources.NwwpDisplaytouchsettingsTouchSensitivityText;
            // Key and name are assigned before SetupControls calls Initialize on this control.
            this.TouchSensitivity.RegistryKey = this.TOUCH_IMPROVED_KEY;
            this.TouchSensitivity.RegistryName = this.SENSITIVITY_ENABLED;
            
            Logging.LogInfo("MainPage(): configuring wakeup gesture.");
            this.WakeupGesture.HeaderText = AppResources.NwwpDisplaytouchsettingsDoubleTapText;
            this.WakeupGesture.Description = AppResources.NwwpDisplaytouchsettingsDoubleTapPowerText;
            this.WakeupGesture.StateLabelChecked = AppResources.NwwpDisplaytouchsettingsDoubleTapOnText;
            this.WakeupGesture.StateLabelUnchecked = AppResources.NwwpDisplaytouchsettingsDoubleTapOffText;
            this.WakeupGesture.RegistryKey = this.TOUCH_WAKEUP_GESTURE_KEY;
            this.WakeupGesture.RegistryName = this.TOUCH_WAKEUP_ENABLED;

            this.HapticHeader.Text = AppResources.NwwpDisplaytouchsettingsHapticText;
            this.RestartMessageBox.TitleText = AppResources.NwwpDisplaytouchsettingsRestartTitleText;
            this.RestartMessageBox.BodyText = AppResources.NwwpDisplaytouchsettingsRestartBodyText;
            this.RestartMessageBox.Button1Text = AppResources.NwwpDisplaytouchsettingsRestartYesText;
            this.RestartMessageBox.Button2Text = AppResources.NwwpDisplaytouchsettingsRestartNoText;
            
            // setup initial values to controls
            SetupControls();

            object physicalScreenResolution;
            // The property comes back as object and is cast to Size only when the lookup
            // succeeded. The match is exact, so a reported 1080 by 1920 resizes fonts while, for
            // example, 720 by 1280 keeps the defaults.
            var resolutionFound = DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out physicalScreenResolution);
            if (resolutionFound && (Size)physicalScreenResolution == new Size(1080, 1920))
            {
                Logging.LogInfo("MainPage(): full HD resolution, resizing fonts.");
                ResizeFonts();
            }
        }

        private void SetSubtitle()
        {
            // On Windows Phone the first entry of ActiveTiles is the application's own tile.
            var tile = ShellTile.ActiveTiles.FirstOrDefault();
            var wakeupAvailable = App.Native.RegistryValueExists(this.TOUCH_WAKEUP_GESTURE_KEY, this.TOUCH_WAKEUP_ENABLED);
            var precisionControlAvailable = App.Native.RegistryValueExists(this.TOUCH_IMPROVED_KEY, this.SENSITIVITY_ENABLED);

            string subtitle = "";
            // Three cases: neither value gives Alt1, only the wakeup value gives Alt2, and any
            // case where the sensitivity value exists, with or without wakeup, gives Alt3.
            if (!wakeupAvailable && !precisionControlAvailable)
            {
                subtitle = AppResources.AppTileStringAlt1;
            }
            else if (wakeupAvailable && !precisionControlAvailable)
            {
                subtitle = AppResources.AppTileStringAlt2;
            }
            else
            {
                subtitle = AppResources.AppTileStringAlt3;
            }

            // Only Title is set, so the update changes just the tile title.
            FlipTileData tileData = new FlipTileData { Title = subtitle };

            tile.Update(tileData);
        }

        /// <summary>
        /// Resize fonts for full HD resolution to get same visible size text on different devices.
        /// </summary>
        private void ResizeFonts()
        {
            // Scales by 0.8, so a header of 30 becomes 24.
            this.HapticHeader.FontSize *= 0.8;
            // Swaps in an HD variant of the toggle's content template taken from the page
            // resources.
            this.HapticToggle.ContentTemplate = base.Resources["ToogleSwitchContentTemplateHD"] as DataTemplate;
        }

        /// <summary>
        /// Event triggered when this MainPage is navigated to.
        /// </summary>
        /// <param name="e">Event parameters containing event data.</param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatedTo().");
            base.OnNavigatedTo(e);
            // This screen name becomes the first argument of every analytics event logged by
            // LogAnalytics.
            App.currentScreen = "MainPage";
        }

        /// <summary>
        /// Event triggered when navigating away from this page.
        /// </summary>
        /// <param name="e">Event parameters containing event data.</param>
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatingFrom(). Logging analytics events.");
            // Reports what the user changed on this page before the navigation completes.
            LogAnalytics();
            base.OnNavigatingFrom(e);
        }

        private void LogAnalytics()
        {
            // Events are named control_state; switching haptics on, for example, yields
            // "WindowsKeysHapticSetting_WindowsKeysHapticOn".
            string globalEventFormat = "{0}_{1}";
            var events = new List<string>();

            // report difference in user actions
            this.TouchSensitivity.ReportChanges(globalEventFormat, events);
            this.WakeupGesture.ReportChanges(globalEventFormat, events);

            // The haptic toggle is compared only when its panel is shown, which
            // InitializeHapticControl does only on supported builds.
            if (this.HapticPanel.Visibility == System.Windows.Visibility.Visible)
            {
                // The bool converts to 1 or 0, so with initialHaptic 0 and the toggle checked the
                // values differ and an event is added.
                if (this.initialHaptic != Convert.ToUInt32(this.HapticToggle.IsChecked.Value))
                {
                    string currentHapticState = string.Empty;

                    if (this.HapticToggle.IsChecked.Value)
                    {
                        currentHapticState = hapticOnState;
                    }
                    else
                    {
                        currentHapticState = hapticOffState;
                    }

                    events.Add(
                        string.Format(
                            globalEventFormat,
                            hapticControlName,
                            currentHapticState));
                }
            }

            foreach (var myEvent in events)
            {
                // One activity entry per collected event; an empty list logs nothing.
                App.Analytics.Logging.LogUserActivity(App.currentScreen, myEvent);
            }
        }

        /// <summary>
        /// Event triggered when the back key is pressed.
        /// </summary>
        /// <param name="e">Event parameters containing event data.</param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // An open popup means a haptic change is waiting for confirmation, so Back cancels
            // that change instead of leaving the page.
            if (this.RestartPopup.IsOpen)
            {
                e.Cancel = true;
                this.RestartPopup.IsOpen = false;

                // return to initial state
                if (this.initialHaptic == this.HAPTIC_OFF && this.HapticToggle.IsChecked != false)
                {
                    this.HapticToggle.IsChecked = false;
                    return;
                }

                if (this.initialHaptic == this.HAPTIC_ON && this.HapticToggle.IsChecked != true)
                {
                    this.HapticToggle.IsChecked = true;
                    return;
                }
            }
            else
            {
                // do not allow to leave page when reboot is in progress
                if (this.rebootStarted)
                {
                    e.Cancel = true;
                    return;
                }

                base.OnBackKeyPress(e);
            }
        }

        /// <summary>
        /// Setup settings or put not supported text visible if the settings is not found.
        /// </summary>
        private void SetupControls()
        {
            // Runs first so its result counts toward deciding whether any setting is supported; it
            // also shows or collapses the haptic panel itself.
            bool hapticControlFound = InitializeHapticControl();

            // If only the haptic check succeeds, the two registry-backed controls are neither
            // initialized nor made visible here.
            if (App.Native.RegistryValueExists(this.TOUCH_IMPROVED_KEY, this.SENSITIVITY_ENABLED) ||
                App.Native.RegistryValueExists(this.TOUCH_WAKEUP_GESTURE_KEY, this.TOUCH_WAKEUP_ENABLED) ||
                hapticControlFound)
            {
                Logging.LogInfo("MainPage.SetupControls(). One of the settings configured on.");

                if (App.Native.RegistryValueExists(this.TOUCH_IMPROVED_KEY, this.SENSITIVITY_ENABLED))
                {
                    SetupTouchSensitivity();
                    // The items must be filled in before Initialize, which matches the
                    // stored value against them.
                    this.TouchSensitivity.Initialize();
                    this.TouchSensitivity.Visibility = System.Windows.Visibility.Visible;
                }

                if (App.Native.RegistryValueExists(this.TOUCH_WAKEUP_GESTURE_KEY, this.TOUCH_WAKEUP_ENABLED))
                {
                    // Unlike sensitivity, the wakeup control is given no items before Initialize.
                    this.WakeupGesture.Initialize();
                    this.WakeupGesture.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                // hide settings and show not supported text
                Logging.LogInfo("MainPage.SetupControls(). All settings configured off. Showing not supported information.");
                // On this path the haptic panel has already been collapsed by
                // InitializeHapticControl.
                this.TouchSensitivity.Visibility = Visibility.Collapsed;
                this.WakeupGesture.Visibility = Visibility.Collapsed;
                this.NotSupportedText.Text = AppResources.NwwpDisplaytouchsettingsNoTouchSettings;
                this.NotSupportedText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Set up settings to touch sensitivity control.
        /// </summary>
        private void SetupTouchSensitivity()
        {
            Logging.LogInfo("MainPage.SetupTouchSensitivity(). Setting touch sensitivity control selection items.");
            // Clearing first keeps the list at exactly two items if this runs again.
            this.TouchSensitivity.Items.Clear();
            // Normal stores TOUCH_SENSITIVITY_NORMAL (0) and High stores TOUCH_SENSITIVITY_HIGH
            // (1); the labels are lowercased localized strings.
            this.TouchSensitivity.Items.Add(new MultiValueItem(
                "Normal",
                AppResources.NwwpDisplaytouchsettingsTouchOptionOffText.ToLower(),
                this.TOUCH_SENSITIVITY_NORMAL,
                AppResources.NwwpDisplaytouchsettingsTouchNoteOffText,
                true));
            this.TouchSensitivity.Items.Add(new MultiValueItem(
                "High",
                AppResources.NwwpDisplaytouchsettingsTouchOptionOnText.ToLower(),
                this.TOUCH_SENSITIVITY_HIGH,
                AppResources.NwwpDisplaytouchsettingsTouchNoteOnText,
                false));
        }

        /// <summary>
        /// Setup haptic control visibility, state and read initial haptic value.
        /// </summary>
        /// <returns>True if the haptic setting is supported on this OS build, otherwise false.</returns>
        private bool InitializeHapticControl()
        {
            // haptic supported only on AK+
            int buildVersion = Environment.OSVersion.Version.Build;
            // Build 10492 or higher shows the toggle; a lower build collapses the panel and
            // reports the setting as unsupported.
            if (buildVersion >= this.MINIMUM_HAPTIC_AK)
            {
                int hapticValue;
                // The returned bool is not checked; hapticValue as read becomes the baseline.
                App.Native.GetTouchButtonsVibrate(out hapticValue);

                this.initialHaptic = hapticValue;

                // Any value other than HAPTIC_ON shows the toggle unchecked.
                if (hapticValue == this.HAPTIC_ON)
                {
                    HapticToggle.IsChecked = true;
                    HapticToggle.Content = AppResources.NwwpDisplaytouchsettingsHapticOptionOnText;
                }
                else
                {
                    HapticToggle.IsChecked = false;
                    HapticToggle.Content = AppResources.NwwpDisplaytouchsettingsHapticOptionOffText;
                }

                // Set only after IsChecked has been assigned above, so the events raised by that
                // assignment see false and skip the popup.
                this.hapticInitialized = true;
                this.HapticPanel.Visibility = Visibility.Visible;
                return true;
            }

            this.HapticPanel.Visibility = Visibility.Collapsed;
            return false;
        }

        private void HapticToggle_Checked(object sender, RoutedEventArgs e)
        {
            // The popup opens only when moving away from the starting value; checking back to it
            // just relabels.
            if (this.hapticInitialized && this.initialHaptic != this.HAPTIC_ON)
            {
                this.RestartPopup.IsOpen = true;
            }

            // The label follows the toggle whatever the popup outcome.
            HapticToggle.Content = AppResources.NwwpDisplaytouchsettingsHapticOptionOnText;
        }

        private void HapticToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of the Checked case: unchecking back to a starting value of 0 only relabels.
            if (this.hapticInitialized && this.initialHaptic != this.HAPTIC_OFF)
            {
                this.RestartPopup.IsOpen = true;
            }

            HapticToggle.Content = AppResources.NwwpDisplaytouchsettingsHapticOptionOffText;
        }

        private void RestartMessageBoxYesButton_Click(object sender, EventArgs e)
        {
            try
            {
                int value;
                // The toggle's current state is the value the user just confirmed.
                if (this.HapticToggle.IsChecked.Value)
                {
                    value = this.HAPTIC_ON;
                }
                else
                {
                    value = this.HAPTIC_OFF;
                }

                // A failed write is caught and logged, and the code still continues to the reboot
                // below.
                App.Native.SetTouchButtonsVibrate(value);
            }
            catch (Exception exception)
            {
                Logging.LogError("MainPage.RestartMessageBoxYesButton_Click(): failed to set haptic button vibrate.", exception);
            }

            // Set before the reboot call, so the back key stays blocked even if InitiateReboot
            // fails.
            this.rebootStarted = true;
            
            // Logged now rather than waiting for a navigation away from the page.
            LogAnalytics();
            this.RestartPopup.IsOpen = false;
            // The popup is closed first and the progress panel takes its place while the reboot is
            // requested.
            this.RebootProgressPanel.Visibility = System.Windows.Visibility.Visible;

            try
            {
                App.Native.InitiateReboot();
            }
            catch (Exception exception)
            {
                Logging.LogError("MainPage.RestartMessageBoxYesButton_Click(): failed to initiate reboot.", exception);
            }
        }

        private void RestartMessageBoxNoButton_Click(object sender, EventArgs e)
        {
            // Same revert as the back-key path; the handler it raises sees the toggle equal to
            // initialHaptic and does not reopen the popup.
            if (this.initialHaptic == this.HAPTIC_OFF && this.HapticToggle.IsChecked != false)
            {
                this.HapticToggle.IsChecked = false;
            }

            if (this.initialHaptic == this.HAPTIC_ON && this.HapticToggle.IsChecked != true)
            {
                this.HapticToggle.IsChecked = true;
            }

            this.RestartPopup.IsOpen = false;
        }
    }
}
