/*
 * Each method opens a ConfigFile on the given path, delegates one read or write to it, and
 * disposes it when the using block ends. No handle or state is kept between calls, so every call
 * reopens the file. Reads open with CFAccessMode.ReadOp and writes open with ReadWriteOp.
 */
using System.Collections.Generic;

namespace Jalvavik.Core.Configuration
{
    public static class ConfigFileUtils
    {
        #region read
        /// <summary>
        /// Add default if error is occured!
        /// </summary>
        public static string GetConfigDef(string configName, string section, string defValue, string filePath)
        {
            // The default is passed through to ConfigFile.GetConfigDef, which decides when to fall
            // back to it.
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadOp))
                return c.GetConfigDef(configName, section, defValue);
        }

        public static void AddConfig(string configName, string section, string value, string filePath)
        {
            // The arguments are reordered here: ConfigFile.AddConfig takes the value before the
            // section, unlike this method's own signature.
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadWriteOp))
                c.AddConfig(configName, value, section);
        }

        #region primitive
        /// <summary>
        /// This is the value-type overload. The struct constraint keeps it apart from the string
        /// overload when a call is resolved.
        /// </summary>
        public static T GetConfigDef<T>(string configName, string section, T defValue, string filePath) where T : struct
        {
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadOp))
                return c.GetConfigDef<T>(configName, section, defValue);
        }

        public static void AddConfig<T>(string configName, string section, T value, string filePath) where T : struct
        {
            using(ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadWriteOp))
                c.AddConfig<T>(configName, value, section);
        }
        #endregion primitive

        #region object
        /// <summary>
        /// The type must have a parameterless constructor; how the object is built from the file is
        /// left to ConfigFile.GetObjectConfigDef.
        /// </summary>
        public static T GetObjectConfigDef<T>(string configName, string section, T defValue, string filePath)
            where T : class, new()
        {
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadOp))
                return c.GetObjectConfigDef(configName, section, defValue);
        }

        public static void AddObjectConfig<T>(string configName, string section, T value, string filePath)
            where T : class
        {
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadWriteOp))
                c.AddObjectConfig(configName, value, section);
        }

        public static IEnumerable<T> GetObjectListConfig<T>(string configName, string section, string filePath)
            where T : class
        {
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadOp))
                return c.GetObjectListConfig<T>(configName, section);
        }

        /// <summary>
        /// The whole sequence is written under one config name, using the same value-before-section
        /// order as the other add calls.
        /// </summary>
        public static void AddObjectListConfig<T>(string configName, string section, IEnumerable<T> value, string filePath)
            where T : class
        {
            using (ConfigFile c = new ConfigFile(filePath, CFAccessMode.ReadWriteOp))
                c.AddObjectListConfig(configName, value, section);
        }
        #endregion object
        #endregion read
    }
}
