using System.Collections.Generic;

namespace Jalvavik.Core.Configuration
{
    /// <summary>
    /// Holds configs that are in a section
    /// </summary>
    public sealed class ConfigSectionData
    {
        /// <summary>
        /// Configs in a section
        /// </summary>
        public IDictionary<string, string> Configs;
        /// <summary>
        /// configs that have ignore reason in their declaration
        /// </summary>
        public IList<string> IgnoredConfigs;


        /// <summary>
        /// Both collections start empty rather than null, so callers can add to them without
        /// checks.
        /// </summary>
        public ConfigSectionData()
        {
            this.Configs = new Dictionary<string, string>();
            // Holds only names, so a name repeated in the section is kept twice.
            this.IgnoredConfigs = new List<string>();
        }
    }
}
