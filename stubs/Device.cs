// Stand-in for the phone's native component (the device): its registry of int and string values
// by key and name, first read from PHONE_REGISTRY (KEY\NAME=VALUE entries joined by ';'), the
// touch keys' vibration, first read from PHONE_VIBRATE, and the restart. Each write and the
// restart print a line. The state is shared by all instances.
using System;
using System.Collections.Generic;

namespace TouchSettings_WinPRTComponent
{
    public sealed class CTouchSettingsWinPRT
    {
        static CTouchSettingsWinPRT()
        {
            Reset();
        }

        /// <summary>
        /// The registry's values by "KEY\NAME": an int or a string.
        /// </summary>
        public static Dictionary<string, object> Registry { get; private set; }

        /// <summary>
        /// The touch keys' vibration; null where the device does not tell it.
        /// </summary>
        public static int? Vibrate { get; set; }

        public static bool RebootInitiated { get; private set; }

        /// <summary>
        /// The lines printed for the writes and the restart, in order.
        /// </summary>
        public static List<string> Writes { get; private set; }

        /// <summary>
        /// Puts the device back to where a start of the phone finds it.
        /// </summary>
        public static void Reset()
        {
            Registry = new Dictionary<string, object>();
            foreach (string entry in (Environment.GetEnvironmentVariable("PHONE_REGISTRY") ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('=', 2);
                int number;
                Registry[parts[0]] = int.TryParse(parts[1], out number) ? number : parts[1];
            }

            int vibrate;
            Vibrate = int.TryParse(Environment.GetEnvironmentVariable("PHONE_VIBRATE"), out vibrate) ? vibrate : null;
            RebootInitiated = false;
            Writes = new List<string>();
        }

        public bool RegistryValueExists(string key, string name)
        {
            return Read(key, name) is int;
        }

        public int GetRegistryValue(string key, string name)
        {
            return Read(key, name) as int? ?? 0;
        }

        public bool SetRegistryValue(string key, string name, int value)
        {
            return Write(key, name, value);
        }

        public bool RegistryStringExists(string key, string name)
        {
            return Read(key, name) is string;
        }

        public string GetRegistryString(string key, string name)
        {
            return Read(key, name) as string;
        }

        public bool SetRegistryString(string key, string name, string value)
        {
            return Write(key, name, value);
        }

        public bool GetTouchButtonsVibrate(out int value)
        {
            value = Vibrate ?? 0;
            return Vibrate.HasValue;
        }

        public bool SetTouchButtonsVibrate(int value)
        {
            Vibrate = value;
            Print("device: touch keys vibrate = " + value);
            return true;
        }

        public void InitiateReboot()
        {
            RebootInitiated = true;
            Print("device: restarting");
        }

        private static object Read(string key, string name)
        {
            object value;
            Registry.TryGetValue(key + "\\" + name, out value);
            return value;
        }

        private static bool Write(string key, string name, object value)
        {
            Registry[key + "\\" + name] = value;
            Print("device: " + key + "\\" + name + " = " + value);
            return true;
        }

        private static void Print(string line)
        {
            Writes.Add(line);
            Console.WriteLine(line);
        }
    }
}
