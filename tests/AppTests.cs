/*
 * Runs the app against stubbed phone services and checks what it shows, writes and reports. xUnit
 * builds a new instance for each test, so the constructor clears the resolution variable, the
 * touch-settings stub, the analytics call log and the static screen name before every test. A test
 * may change the stub registry or environment first. It then calls Start, drives the page's
 * controls or the frame, and asserts on the stub's registry, Writes and reboot state, on the tile
 * title and on AnalyticsHandle.Calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Nokia.Analytics;
using Nokia.TouchSettings;
using TouchSettings.L10n.Resx;
using TouchSettings_WinPRTComponent;
using Xunit;

// The app and the phone keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The app's jobs on the phone that stubs/phone sets up: every touch setting, sensitivity
    /// normal, wake-up on, key vibration on, on an OS that offers key vibration.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Keys in the stubbed registry; removing one hides the matching control, as the theory
        /// below checks.
        /// </summary>
        private const string Sensitivity = @"Software\OEM\Nokia\Touch\Improved\Enabled";
        private const string Wakeup = @"Software\OEM\Nokia\Touch\WakeupGesture\Enabled";

        public AppTests()
        {
            // as a new process of the app finds the phone
            Environment.SetEnvironmentVariable("PHONE_RESOLUTION", null);
            // Without these resets, Writes and Calls would still hold entries from an earlier
            // test, and the Assert.Empty and exact-sequence checks would fail.
            CTouchSettingsWinPRT.Reset();
            AnalyticsHandle.Reset();
            // The session test expects "Session.Start appStartScreen", so the static screen name
            // an earlier test left behind must be put back.
            App.currentScreen = "appStartScreen";
        }

        private static Uri MainPageUri
        {
            get
            {
                return new Uri("/MainPage.xaml", UriKind.Relative);
            }
        }

        /// <summary>
        /// Starts the app as the phone does and returns its first page.
        /// </summary>
        private static MainPage Start()
        {
            // Same order as a launch on the phone: build the App, raise Launch, then navigate; the
            // cast expects the page to be in the frame's Content as soon as Navigate returns.
            new App();
            PhoneApplicationService.Current.Launch();
            App.RootFrame.Navigate(MainPageUri);
            return (MainPage)App.RootFrame.Content;
        }

        [Fact]
        public void Opens_with_the_settings_the_phone_has()
        {
            MainPage page = Start();

            Assert.Equal(Visibility.Visible, page.TouchSensitivity.Visibility);
            Assert.Equal(Visibility.Visible, page.WakeupGesture.Visibility);
            Assert.Equal(Visibility.Visible, page.HapticPanel.Visibility);
            Assert.Equal(Visibility.Collapsed, page.NotSupportedText.Visibility);
            Assert.Equal(0, page.TouchSensitivity.ValuePicker.SelectedIndex);
            Assert.True(page.WakeupGesture.ValueSwitch.IsChecked);
            Assert.True(page.HapticToggle.IsChecked);
            // With both settings present the title is Alt3, the same as the theory row where only
            // sensitivity is present.
            Assert.Equal(AppResources.AppTileStringAlt3, ShellTile.ActiveTiles.First().Data.Title);
        }

        /// <summary>
        /// The row with both values present is the opening test above. A value is dropped by
        /// removing its key, not by writing 0.
        /// </summary>
        [Theory]
        [InlineData(false, false, "AppTileStringAlt1")]
        [InlineData(false, true, "AppTileStringAlt2")]
        [InlineData(true, false, "AppTileStringAlt3")]
        public void Tile_subtitle_follows_the_two_registry_values(bool sensitivity, bool wakeup, string subtitle)
        {
            if (!sensitivity)
            {
                CTouchSettingsWinPRT.Registry.Remove(Sensitivity);
            }

            if (!wakeup)
            {
                CTouchSettingsWinPRT.Registry.Remove(Wakeup);
            }

            MainPage page = Start();

            // GetString looks the resource up by its key name, so each InlineData string is a
            // resource key, not the displayed text.
            Assert.Equal(AppResources.ResourceManager.GetString(subtitle), ShellTile.ActiveTiles.First().Data.Title);
            Assert.Equal(sensitivity ? Visibility.Visible : Visibility.Collapsed, page.TouchSensitivity.Visibility);
            Assert.Equal(wakeup ? Visibility.Visible : Visibility.Collapsed, page.WakeupGesture.Visibility);
        }

        [Fact]
        public void Picking_a_sensitivity_writes_it_shows_the_note_and_is_reported_on_leaving()
        {
            // Stored value 1 opens with item 1 selected, so here the item index equals the stored
            // value.
            CTouchSettingsWinPRT.Registry[Sensitivity] = 1;
            MainPage page = Start();
            Assert.Equal(1, page.TouchSensitivity.ValuePicker.SelectedIndex);

            // Picking item 0 writes 0 at once and shows the note with the off text; the analytics
            // entry appears only after the back key.
            page.TouchSensitivity.ValuePicker.SelectedIndex = 0;

            Assert.Equal(0, CTouchSettingsWinPRT.Registry[Sensitivity]);
            Assert.Equal(Visibility.Visible, page.TouchSensitivity.NoteTextBlock.Visibility);
            Assert.Equal(AppResources.NwwpDisplaytouchsettingsTouchNoteOffText, page.TouchSensitivity.NoteTextBlock.Text);
            // True means the page let the back navigation through; the sensitivity choice is
            // logged at that point.
            Assert.True(App.RootFrame.PressBackKey());
            Assert.Contains("LogUserActivity MainPage TouchSensitivity_Normal", AnalyticsHandle.Calls);
        }

        [Fact]
        public void A_sensitivity_that_no_item_holds_selects_normal_and_is_not_written()
        {
            // No item holds 5, so the picker falls back to item 0 (normal).
            CTouchSettingsWinPRT.Registry[Sensitivity] = 5;
            MainPage page = Start();

            Assert.Equal(0, page.TouchSensitivity.ValuePicker.SelectedIndex);
            App.RootFrame.PressBackKey();
            // Neither that fallback nor leaving the page writes the registry or logs a user
            // action.
            Assert.Empty(CTouchSettingsWinPRT.Writes);
            Assert.DoesNotContain(AnalyticsHandle.Calls, call => call.StartsWith("LogUserActivity"));
        }

        [Fact]
        public void Turning_wakeup_off_writes_it_and_is_reported_on_leaving()
        {
            MainPage page = Start();

            page.WakeupGesture.ValueSwitch.IsChecked = false;

            Assert.Equal(0, CTouchSettingsWinPRT.Registry[Wakeup]);
            Assert.Equal(AppResources.NwwpDisplaytouchsettingsDoubleTapOffText, page.WakeupGesture.ValueSwitch.Content);
            App.RootFrame.PressBackKey();
            Assert.Contains("LogUserActivity MainPage WakeupGesture_Off", AnalyticsHandle.Calls);
        }

        [Fact]
        public void Wakeup_turned_back_is_not_reported()
        {
            MainPage page = Start();

            page.WakeupGesture.ValueSwitch.IsChecked = false;
            // The switch ends the visit at its starting value. It writes 0 then 1, yet nothing is
            // logged on leaving.
            page.WakeupGesture.ValueSwitch.IsChecked = true;

            Assert.Equal(1, CTouchSettingsWinPRT.Registry[Wakeup]);
            App.RootFrame.PressBackKey();
            Assert.DoesNotContain(AnalyticsHandle.Calls, call => call.StartsWith("LogUserActivity"));
        }

        [Fact]
        public void Key_vibration_yes_writes_it_restarts_and_locks_the_page()
        {
            MainPage page = Start();

            // Unchecking does not write right away; it opens the restart popup and waits for an
            // answer.
            page.HapticToggle.IsChecked = false;

            Assert.True(page.RestartPopup.IsOpen);
            Assert.Equal(AppResources.NwwpDisplaytouchsettingsRestartTitleText, page.RestartMessageBox.MessageBoxTitleText.Text);
            Assert.Equal(AppResources.NwwpDisplaytouchsettingsRestartYesText, page.RestartMessageBox.Button1.Content);
            // Button1 is the yes button whose text is checked just above.
            page.RestartMessageBox.Button1.PerformClick();

            Assert.Equal(0, CTouchSettingsWinPRT.Vibrate);
            Assert.True(CTouchSettingsWinPRT.RebootInitiated);
            Assert.False(page.RestartPopup.IsOpen);
            Assert.Equal(Visibility.Visible, page.RebootProgressPanel.Visibility);
            Assert.Contains("LogUserActivity MainPage WindowsKeysHapticSetting_WindowsKeysHapticOff", AnalyticsHandle.Calls);
            // False: once the reboot has started, the back key no longer leaves the page.
            Assert.False(App.RootFrame.PressBackKey());
        }

        /// <summary>
        /// Both rows must undo the switch: one answers no with Button2, the other presses back
        /// while the popup is open.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Key_vibration_no_or_back_puts_the_switch_back_and_writes_nothing(bool backKey)
        {
            MainPage page = Start();
            page.HapticToggle.IsChecked = false;

            if (backKey)
            {
                // While the popup is open the back key only closes it, so the frame reports it was
                // not let through.
                Assert.False(App.RootFrame.PressBackKey());
            }
            else
            {
                page.RestartMessageBox.Button2.PerformClick();
            }

            Assert.False(page.RestartPopup.IsOpen);
            Assert.True(page.HapticToggle.IsChecked);
            Assert.Equal(AppResources.NwwpDisplaytouchsettingsHapticOptionOnText, page.HapticToggle.Content);
            Assert.Empty(CTouchSettingsWinPRT.Writes);
            // With the popup closed, back leaves the page normally again.
            Assert.True(App.RootFrame.PressBackKey());
        }

        [Fact]
        public void Analytics_follows_the_session()
        {
            Start();
            // A suspend and resume between launch and leaving; each adds one entry naming
            // MainPage.
            PhoneApplicationService.Current.Deactivate();
            PhoneApplicationService.Current.Activate();
            App.RootFrame.PressBackKey();

            Assert.Equal(AnalyticsConsentStatus.Opt_in, App.Analytics.PrivacyInfo.ApplicationSpecificConsent);
            Assert.Equal("en", App.Analytics.Configuration.ApplicationLanguage);
            // Exact equality, so no other analytics call may happen during the session, including
            // user-activity entries.
            Assert.Equal(
                new[] { "Session.Start appStartScreen", "Deactivate MainPage", "Activate MainPage", "Session.Stop appCloseScreen" },
                AnalyticsHandle.Calls);
        }

        [Theory]
        [InlineData("1080x1920", 16, true)]
        [InlineData("720x1280", 20, false)]
        public void Full_hd_shrinks_the_fonts_and_takes_the_hd_template(string resolution, double fontSize, bool hdTemplate)
        {
            // Set before Start so the app finds it at startup. 1080x1920 gives 16 and the HD
            // template; 720x1280 gives 20 and no template (null).
            Environment.SetEnvironmentVariable("PHONE_RESOLUTION", resolution);
            MainPage page = Start();

            Assert.Equal(fontSize, page.HapticHeader.FontSize);
            Assert.Equal(fontSize, page.RestartMessageBox.MessageBoxTitleText.FontSize);
            Assert.Equal(fontSize, page.RestartMessageBox.MessageBoxButton2.FontSize);
            // The resource key is used as spelled in the page resources.
            Assert.Equal(hdTemplate ? page.Resources["ToogleSwitchContentTemplateHD"] : null, page.HapticToggle.ContentTemplate);
        }

        [Fact]
        public void A_failed_navigation_is_logged_and_ends_the_app()
        {
            Start();
            // Captures Trace output, which both error handlers write to.
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                // The missing page makes Navigate throw; before it reaches the test, the
                // navigation-failed and unhandled-exception handlers each log one line.
                Assert.Throws<InvalidOperationException>(() => App.RootFrame.Navigate(new Uri("/Missing.xaml", UriKind.Relative)));
            }
            finally
            {
                // Trace.Listeners is static, so removing the listener in finally keeps it from
                // catching output from later tests.
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("ERROR: App.RootFrame_NavigationFailed(). System.InvalidOperationException", log.ToString());
            Assert.Contains("ERROR: App.Application_UnhandledException(). System.InvalidOperationException", log.ToString());
        }

        [Fact]
        public void A_reset_navigation_clears_the_back_stack_on_the_next_new_one()
        {
            Start();
            App.RootFrame.Navigate(MainPageUri);
            // Start's navigation leaves nothing behind, so the second one pushes exactly one
            // entry.
            Assert.Single(App.RootFrame.BackStack);

            // The reset navigation leaves the stack as it is; the new navigation after it clears
            // it, so the count drops from 1 to 0.
            App.RootFrame.Navigate(MainPageUri, NavigationMode.Reset);
            App.RootFrame.Navigate(MainPageUri);

            Assert.Empty(App.RootFrame.BackStack);
        }
    }
}
