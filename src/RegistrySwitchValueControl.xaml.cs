using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Nokia.TouchSettings
{
    /// <summary>
    /// Turns a registry value on (1) or off (0) with a switch.
    /// </summary>
    public partial class RegistrySwitchValueControl : UserControl
    {
        /// <summary>
        /// Stays false until Initialize has set the switch from the registry, so that setting is not written.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// The state read at Initialize, the baseline for analytics.
        /// </summary>
        private bool initialState;

        public RegistrySwitchValueControl()
        {
            InitializeComponent();
        }

        public string HeaderText
        {
            get
            {
                return this.HeaderTextBlock.Text;
            }
            set
            {
                this.HeaderTextBlock.Text = value;
            }
        }

        public string Description
        {
            get
            {
                return this.DescriptionTextBlock.Text;
            }
            set
            {
                this.DescriptionTextBlock.Text = value;
            }
        }

        public string StateLabelChecked { get; set; }

        public string StateLabelUnchecked { get; set; }

        public string RegistryKey { get; set; }

        public string RegistryName { get; set; }

        private bool IsOn
        {
            get
            {
                return this.ValueSwitch.IsChecked == true;
            }
        }

        /// <summary>
        /// Sets the switch from the registry value: 1 is on, anything else off.
        /// </summary>
        public void Initialize()
        {
            this.initialState = App.Native.GetRegistryValue(this.RegistryKey, this.RegistryName) == 1;
            this.ValueSwitch.IsChecked = this.initialState;
            this.ValueSwitch.Content = this.IsOn ? this.StateLabelChecked : this.StateLabelUnchecked;
            this.initialized = true;
        }

        /// <summary>
        /// Adds an event with "On" or "Off" when the state differs from the one read at Initialize.
        /// </summary>
        public void ReportChanges(string format, List<string> events)
        {
            if (this.initialized && this.IsOn != this.initialState)
            {
                events.Add(string.Format(format, this.Name, this.IsOn ? "On" : "Off"));
            }
        }

        private void ValueSwitch_Changed(object sender, RoutedEventArgs e)
        {
            this.ValueSwitch.Content = this.IsOn ? this.StateLabelChecked : this.StateLabelUnchecked;
            if (this.initialized)
            {
                App.Native.SetRegistryValue(this.RegistryKey, this.RegistryName, this.IsOn ? 1 : 0);
            }
        }
    }
}
