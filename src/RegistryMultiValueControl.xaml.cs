using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Nokia.TouchSettings
{
    /// <summary>
    /// Lets the user pick one of several values of a registry value.
    /// </summary>
    public partial class RegistryMultiValueControl : UserControl
    {
        /// <summary>
        /// The item selected at Initialize, the baseline for analytics.
        /// </summary>
        private MultiValueItem initialItem;

        public RegistryMultiValueControl()
        {
            InitializeComponent();
            this.Items = new List<MultiValueItem>();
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

        public string RegistryKey { get; set; }

        public string RegistryName { get; set; }

        public List<MultiValueItem> Items { get; private set; }

        private MultiValueItem SelectedItem
        {
            get
            {
                return this.Items[this.ValuePicker.SelectedIndex];
            }
        }

        /// <summary>
        /// Shows the items and selects the one with the registry's value, else the default item.
        /// </summary>
        public void Initialize()
        {
            int value = App.Native.GetRegistryValue(this.RegistryKey, this.RegistryName);
            this.ValuePicker.Items.Clear();
            this.ValuePicker.Items.AddRange(this.Items.Select(item => item.Label));
            MultiValueItem selected = this.Items.FirstOrDefault(item => item.Value == value) ?? this.Items.First(item => item.IsDefault);
            this.ValuePicker.SelectedIndex = this.Items.IndexOf(selected);
            this.initialItem = selected;
        }

        /// <summary>
        /// Adds an event with the selected item's name when the selection has changed since Initialize.
        /// </summary>
        public void ReportChanges(string format, List<string> events)
        {
            if (this.initialItem != null && this.SelectedItem != this.initialItem)
            {
                events.Add(string.Format(format, this.Name, this.SelectedItem.Name));
            }
        }

        private void ValuePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection made by Initialize is not written.
            if (this.initialItem == null)
            {
                return;
            }

            App.Native.SetRegistryValue(this.RegistryKey, this.RegistryName, this.SelectedItem.Value);
            this.NoteTextBlock.Text = this.SelectedItem.Note;
            this.NoteTextBlock.Visibility = Visibility.Visible;
        }
    }
}
