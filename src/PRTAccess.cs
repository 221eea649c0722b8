/*
 * Thin wrapper that forwards registry reads and writes, the touch-button vibrate setting and the
 * reboot request to one native TouchSettings_WinPRTComponent.CTouchSettingsWinPRT object, passing
 * its results back unchanged.
 */
namespace Nokia.TouchSettings
{
    public class PRTAccess
    {
        /// <summary>
        /// Static, so every PRTAccess instance shares the one native object.
        /// </summary>
        private static TouchSettings_WinPRTComponent.CTouchSettingsWinPRT WinPRT;

        public PRTAccess()
        {
            // Created by the first PRTAccess constructed, and later instances reuse it; every
            // method relies on a constructor having run first.
            if (WinPRT == null) WinPRT = new TouchSettings_WinPRTComponent.CTouchSettingsWinPRT();
        }

        public bool RegistryValueExists(string key, string name)
        {
            return WinPRT.RegistryValueExists(key, name);
        }

        public int GetRegistryValue(string key, string name)
        {
            return WinPRT.GetRegistryValue(key, name);
        }

        public bool SetRegistryValue(string key, string name, int value)
        {
            return WinPRT.SetRegistryValue(key, name, value);
        }

        public bool RegistryStringExists(string key, string name)
        {
            return WinPRT.RegistryStringExists(key, name);
        }

        public string GetRegistryString(string key, string name)
        {
            return WinPRT.GetRegistryString(key, name);
        }

        public bool SetRegistryString(string key, string name, string value)
        {
            return WinPRT.SetRegistryString(key, name, value);
        }

        public bool GetTouchButtonsVibrate(out int value)
        {
            // The setting comes back through the out parameter, and the bool result is passed
            // through as is.
            return WinPRT.GetTouchButtonsVibrate(out value);
        }

        public bool SetTouchButtonsVibrate(int value)
        {
            return WinPRT.SetTouchButtonsVibrate(value);
        }

        /// <summary>
        /// Helper method that initiates phone reboot.
        /// </summary>
        public void InitiateReboot()
        {
            WinPRT.InitiateReboot();
        }
    }
}
