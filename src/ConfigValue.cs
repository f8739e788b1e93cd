namespace Jalvavik.Core.Configuration
{
    /// <summary>
    /// Holds a config (as key=value pair) and its section 
    /// </summary>
    public sealed class ConfigValue
    {
        public string Section { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// The parameterless constructor leaves all three properties null.
        /// </summary>
        public ConfigValue() { }

        public ConfigValue(string section, string name, string value)
        {
            this.Section = section;
            this.Name = name;
            this.Value = value;
        }
    }
}
