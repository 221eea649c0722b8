namespace Nokia.TouchSettings
{
    /// <summary>
    /// One choice of a RegistryMultiValueControl.
    /// </summary>
    public class MultiValueItem
    {
        public MultiValueItem(string name, string label, int value, string note, bool isDefault)
        {
            this.Name = name;
            this.Label = label;
            this.Value = value;
            this.Note = note;
            this.IsDefault = isDefault;
        }

        /// <summary>
        /// The name reported to analytics.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The text the list shows.
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// The value the registry holds for this choice.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// The text shown under the list once this choice is picked.
        /// </summary>
        public string Note { get; private set; }

        /// <summary>
        /// Chosen when the registry holds no item's value.
        /// </summary>
        public bool IsDefault { get; private set; }
    }
}
