/*
 * Base for settings classes that read and write typed values in the file at ConfigFilePath through
 * ConfigFileUtils, for strings, value types and class objects. Each reader returns the caller's
 * default when the file does not exist or the read throws. Each writer tells the subclass about a
 * change through ConfigChanged. Exceptions from either are caught and handed, as a message, to
 * RaiseError.
 */
using System;
using System.IO;
using System.Text.Json;

namespace Jalvavik.Core.Configuration
{
    /// <summary>
    /// Base class for handling configuration file operations. This class provides methods for reading and starting configuration files,
    /// as also methods for handling sub class (child class) configuration management.
    /// </summary>
    public abstract class BaseConfig
    {
        public abstract string ConfigFilePath { get; }

        public abstract void WriteFirstTimeConfigFileToDisk();

        public abstract void ConfigChanged(string configName);

        protected abstract void RaiseError(string message);

        /// <summary>
        /// Checks for the file first, so a missing file yields defValue without calling
        /// ConfigFileUtils. If the read throws, the message goes to RaiseError, and once that
        /// returns, defValue is returned as well.
        /// </summary>
        protected string GetConfigDef(string configName, string section, string defValue, string refValue)
        {
            if (File.Exists(ConfigFilePath))
            {
                try
                {
                    return ConfigFileUtils.GetConfigDef(configName, section, defValue, ConfigFilePath);
                }
                catch (Exception ex)
                {
                    RaiseError("Error reading config file: " + ex.Message);
                }
            }

            return defValue;
        }

        /// <summary>
        /// ConfigChanged runs only when the write did not throw, so subclasses hear only of changes
        /// that ConfigFileUtils accepted. The input value is returned whether or not the write
        /// succeeded.
        /// </summary>
        protected string AddConfig(string configName, string section, string value)
        {
            try
            {
                ConfigFileUtils.AddConfig(configName, section, value, ConfigFilePath);
                ConfigChanged(configName);
            }
            catch (Exception ex)
            {
                RaiseError("Error setting config file: " + ex.Message);
            }
            return value;
        }

        /// <summary>
        /// Same flow as the string reader, applied to value types.
        /// </summary>
        protected T GetConfigDef<T>(string configName, string section, T defValue, T? refValue) where T : struct
        {
            if (File.Exists(ConfigFilePath))
            {
                try
                {
                    return ConfigFileUtils.GetConfigDef(configName, section, defValue, ConfigFilePath);
                }
                catch (Exception ex)
                {
                    RaiseError("Error reading config file: " + ex.Message);
                }
            }

            return defValue;
        }

        protected T AddConfig<T>(string configName, string section, T value) where T : struct
        {
            try
            {
                ConfigFileUtils.AddConfig(configName, section, value, ConfigFilePath);
                ConfigChanged(configName);
            }
            catch (Exception ex)
            {
                RaiseError("Error setting config file: " + ex.Message);
            }
            return value;
        }

        /// <summary>
        /// For objects, a missing file or a failed read returns the very instance passed as
        /// defValue.
        /// </summary>
        protected T GetObjectConfigDef<T>(string configName, string section, T defValue, T refValue) where T : class, new()
        {
            if (File.Exists(ConfigFilePath))
            {
                try
                {
                    return ConfigFileUtils.GetObjectConfigDef(configName, section, defValue, ConfigFilePath);
                }
                catch (Exception ex)
                {
                    RaiseError("Error reading config file: " + ex.Message);
                }
            }

            return defValue;
        }

        /// <summary>
        /// Unlike the object reader, this does not require T to have a parameterless constructor.
        /// </summary>
        protected T AddObjectConfig<T>(string configName, string section, T value) where T : class
        {
            try
            {
                ConfigFileUtils.AddObjectConfig(configName, section, value, ConfigFilePath);
                ConfigChanged(configName);
            }
            catch (Exception ex)
            {
                RaiseError("Error setting config file: " + ex.Message);
            }
            return value;
        }
    }
}
