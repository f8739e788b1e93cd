using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UtfUnknown;

namespace Jalvavik.Core.Configuration;

// Simple config file reader
// File composition example:

//[Section name 1]
//Var1=1
//Var2=199
//Var3=ccc
//[Section name 2]
//Var1=145

// !!! Important notice !!! If config file with the same structure and section name is found, 
// the methods GetConfig(...) will return the config value that was read first, 
// no matter it is configured in the config file.

[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
public sealed class ConfigFile : IDisposable
{
    /// <summary>
    /// Used as-is for reading, encoding detection and the final write.
    /// </summary>
    private readonly string _fileName;
    private readonly DetectionResult? _fileEncodingDetectionResult;
    private readonly CFAccessMode _accessMode;
    /// <summary>
    /// Maps section name to its entries. The Global section is always created first, so lines
    /// before any header have somewhere to go.
    /// </summary>
    private readonly IDictionary<string, ConfigSectionData> _pConfigs;
    private CFLastError _lastError;
    /// <summary>
    /// The error that opening the file met, checked again by Save under StrictParserRulesOnSave.
    /// </summary>
    private CFLastError _openError;
    private bool _isFileOpened;

    /// <summary>
    /// Default configuration separator. It separates config name from the config value.
    /// </summary>
    public const char DefaultConfigSeparator = '=';


    public const string GlobalSectionName = "Global";

    /// <summary>
    /// Defaults to false. When set, Save throws FileNotOpenedException and writes nothing if
    /// opening the file met an error that the non-strict rules let pass.
    /// </summary>
    public bool StrictParserRulesOnSave { get; set; }

    /// <summary>
    /// Default object ctor.
    /// </summary>
    /// <param name="fileName">The config file name.</param>
    public ConfigFile(string fileName)
        : this(fileName, CFAccessMode.ReadOp, DefaultConfigSeparator)
    {
    }

    /// <summary>
    /// Opens the file in mentioned access mode. 
    /// </summary>
    /// <param name="fileName">The config file name.</param>
    /// <param name="accessMode">File access mode.</param>
    public ConfigFile(string fileName, CFAccessMode accessMode)
        : this(fileName, accessMode, DefaultConfigSeparator)
    {
    }

    /// <summary>
    /// Dispose calls Save, which throws if the file was not opened or was already saved. After an
    /// explicit Save, set this to false or avoid disposing.
    /// </summary>
    public bool SaveOnDispose { get; set; } = true;

    /// <summary>
    /// Opens the file in mentioned access mode. 
    /// </summary>
    /// <param name="fileName">The config file name.</param>
    /// <param name="accessMode">File access mode.</param>
    public ConfigFile(string fileName, CFAccessMode accessMode, char configSeparator)
    {
        _fileName = fileName;
        // Global is added before parsing so ProcessFile can write to it without a lookup check.
        _pConfigs = new Dictionary<string, ConfigSectionData> { { GlobalSectionName, new ConfigSectionData() } };

        _accessMode = accessMode;
        ConfigSeparator = configSeparator;

        // Detection runs before OpenFile because the detected encoding is used to read the lines.
        _fileEncodingDetectionResult = DetectEncoding(_fileName);

        OpenFile(accessMode);
    }



    /// <summary>
    /// Direct access to config value. Example: Configs["VarName", "Section name"] or Configs["VarName"]
    /// </summary>
    public string this[string config, string section = GlobalSectionName]
    {
        get
        {
            _lastError = CFLastError.ErrorOk;

            // A missing key returns an empty string and sets ConfigNotFound, so check LastError to
            // tell it apart from a stored empty value.
            if (_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData) && sectionData.Configs.TryGetValue(config, out string? configValue))
                return configValue;
            else
            {
                _lastError = CFLastError.ConfigNotFound;
                return string.Empty;
            }
        }
        // The setter only replaces existing keys; it never creates a key or a section. Use
        // AddConfig for that.
        set
        {
            _lastError = CFLastError.ErrorOk;

            if (_accessMode == CFAccessMode.ReadOp)
            {
                _lastError = CFLastError.WrongAccessMode;
                return;
            }

            if ((_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData)) && (sectionData.Configs.ContainsKey(config)))
            {
                sectionData.Configs[config] = value;
            }
            else
                _lastError = CFLastError.ConfigNotFound;
        }
    }


    /// <summary>
    /// Gets info of the last error.
    /// </summary>
    public CFLastError LastError => _lastError;


    public DetectionResult? FileEncodingDetectionResult => _fileEncodingDetectionResult;


    /// <summary>
    /// Falls back to UTF-8 when there is no file or the detector found nothing.
    /// </summary>
    public Encoding DetectedEncoding => _fileEncodingDetectionResult?.Detected?.Encoding ?? Encoding.UTF8;


    /// <summary>
    /// Gets or sets the separator that is used for config element separation.
    /// </summary>
    public char ConfigSeparator { get; set; }


    public bool SurroundSeparatorWithSpaces { get; set; }


    /// <summary>
    /// Returns null for a missing file, which DetectedEncoding turns into UTF-8.
    /// </summary>
    private DetectionResult? DetectEncoding(string fileName)
    {
        if (File.Exists(fileName))
        {
            return CharsetDetector.DetectFromFile(fileName);
        }

        return null;
    }



    private void OpenFile(CFAccessMode accessMode)
    {
        _lastError = CFLastError.ErrorOk;

        switch (accessMode)
        {
            case CFAccessMode.ReadOp:
            case CFAccessMode.ReadWriteOp:

                if (File.Exists(_fileName))
                {
                    try
                    {
                        // Any read or parse exception is caught and becomes FailedToOpenFile
                        // rather than propagating from the constructor.
                        var data = File.ReadAllLines(_fileName, encoding: DetectedEncoding);
                        ProcessFile(data);
                    }
                    catch (Exception)
                    {
                        _lastError = CFLastError.FailedToOpenFile;
                    }
                }
                else
                {
                    // A missing file is an error only for reading. ReadWriteOp starts empty and
                    // creates the file on Save.
                    if (accessMode == CFAccessMode.ReadOp)
                    {
                        _lastError = CFLastError.FileNotFound;
                        break;
                    }
                }

                break;

            // WriteOp never reads the file, so Save replaces the whole file with only the entries
            // added in this session.
            case CFAccessMode.WriteOp:
                break;

            default:
                _lastError = CFLastError.UnknownAccessMode;
                break;
        }

        // Decides whether Add, Delete and Save may run. Any hard error leaves the instance
        // unusable, and those calls throw FileNotOpenedException.
        _openError = _lastError;
        _isFileOpened = (_lastError == CFLastError.ErrorOk) || IsIgnoreStrictParserRules();
    }


    private bool IsIgnoreStrictParserRules()
    {
        return StrictParserRulesOnSave ? false : _lastError switch
        {
            CFLastError.FileNotFound => false,
            CFLastError.FailedToOpenFile => false,
            CFLastError.WrongAccessMode => false,
            CFLastError.BadConfigStructure => false,
            CFLastError.UnknownAccessMode => false,
            CFLastError.ErrorOk => true,
            CFLastError.FileEmpty => true,
            CFLastError.ConfigNotFound => true,
            CFLastError.SectionNotFound => true,
            CFLastError.ConfigExist => true,
            CFLastError.FileCorruptConfigIgnored => _pConfigs.Keys.Count > 1 || _pConfigs[GlobalSectionName].Configs.Count > 0,
            _ => false,
        };
    }


    /// <summary>
    /// Blank lines and lines starting with '#', ';' or '//' are skipped. Later duplicate keys in a
    /// section are ignored because TryAdd keeps the first value.
    /// </summary>
    private void ProcessFile(string[] configs)
    {
        _lastError = CFLastError.ErrorOk;

        if (configs.Length > 0)
        {
            // Значения до первой секции считаются в глбальной секции

            // Setting a first default section            
            string currentSection = GlobalSectionName;
            string currentSectionHeader = "[" + GlobalSectionName + "]";

            foreach (var item in configs)
            {
                var config = item.Trim();

                if (!string.IsNullOrEmpty(config) && !config.StartsWith('#') && !config.StartsWith(';') && !config.StartsWith("//"))
                {
                    // ЭТО ВСЁ-ТАКИ СЕКЦИЯ:
                    if (config.StartsWith('[') && config.EndsWith(']'))
                    {
                        // Making sure that we are not adding a first default section again (or first default section)
                        // Мы не добавляем новую секцию, если ей только-только предшествовала дефолтная секция.
                        if (config != currentSectionHeader && config != currentSection)
                        {
                            // Strips the brackets, so "[Display]" becomes section "Display". A
                            // repeated header reuses the existing section instead of resetting it.
                            currentSection = config[1..^1];
                            currentSectionHeader = config;
                            
                            // Мы не добавляем новую секцию, если она уже была до этого
                            _pConfigs.TryAdd(currentSection, new ConfigSectionData());
                        }

                        continue;
                    }

                    // It is a params line.
                    var pair = config.Split(ConfigSeparator, 2);
                    // Only the first separator splits, so "a=b=c" is key "a" with value "b=c"; a
                    // line without the separator is treated as corrupt.
                    if (pair.Length != 2)
                    {
                        // It is a corrupt config file!!
                        _lastError = CFLastError.FileCorruptConfigIgnored;

                        // We should skip corrupted config line...
                        _pConfigs[currentSection].IgnoredConfigs.Add(config);

                        // Go to the next config value...
                        continue;
                    }
                    else
                    {
                        // Both name and value are trimmed, so "Var1 = 5" is read as key "Var1"
                        // with value "5".
                        _pConfigs[currentSection].Configs.TryAdd(pair[0].Trim(), pair[1].Trim());
                    }
                }
            }
        }
        else
            _lastError = CFLastError.FileEmpty;
    }


    private FileNotOpenedException GenerateFileNotOpenedException([CallerMemberName] string? methodName = null)
    {
        return new(methodName, _fileName, DetectedEncoding, _lastError);
    }


    // Setting new config value


    public void AddConfig(string configName, int configValue, string section = GlobalSectionName)
    {
        // Numbers are formatted with the current culture; GetConfigDef<T> parses with
        // Convert.ChangeType, which also uses the current culture.
        AddConfig(configName, $"{configValue}", section);
    }


    public void AddConfig(string configName, decimal configValue, string section = GlobalSectionName)
    {
        AddConfig(configName, $"{configValue}", section);
    }


    public void AddConfig(string configName, double configValue, string section = GlobalSectionName)
    {
        AddConfig(configName, $"{configValue}", section);
    }


    public void AddConfig(string configName, bool configValue, string section = GlobalSectionName)
    {
        AddConfig(configName, $"{configValue}", section);
    }


    public void AddConfig<T>(string configName, T configValue, string section = GlobalSectionName)
        where T : struct
    {
        AddConfig(configName, $"{configValue}", section);
    }


    /// <exception cref="FileNotOpenedException">AddConfig</exception>
    [SuppressMessage("", "IDE0305")]
    public void AddConfig(string configName, string configValue, string section = GlobalSectionName)
    {
        // An empty value is rejected too, so stored values are never empty through this method.
        if (string.IsNullOrEmpty(configValue))
            throw new ArgumentNullException(nameof(configValue));
        if (string.IsNullOrEmpty(configName))
            throw new ArgumentNullException(nameof(configName));
        if (string.IsNullOrEmpty(section))
            throw new ArgumentNullException(nameof(section));

        if (!_isFileOpened)
            throw GenerateFileNotOpenedException();

        // A new section is created even when the access mode then rejects the write, so ReadOp can
        // leave an empty section in memory.
        if (!_pConfigs.ContainsKey(section))
            _pConfigs.Add(section, new ConfigSectionData());

        _lastError = CFLastError.ErrorOk;

        switch (_accessMode)
        {
            case CFAccessMode.ReadOp:
                _lastError = CFLastError.WrongAccessMode;
                return;

            case CFAccessMode.ReadWriteOp:
                // Overwrites an existing key. Line breaks are removed so the value stays on a
                // single line in the file.
                _pConfigs[section].Configs[configName] = configValue.Replace("\r", "").Replace("\n", "");
                return;

            case CFAccessMode.WriteOp:
                {
                    // WriteOp never overwrites: a second add of the same key keeps the first value
                    // and sets ConfigExist.
                    bool isCreated = _pConfigs[section].Configs.TryAdd(configName, configValue.Replace("\r", "").Replace("\n", ""));
                    if (!isCreated)
                        _lastError = CFLastError.ConfigExist;
                    else
                        return;
                }
                break;

            default:
                _lastError = CFLastError.WrongAccessMode;
                break;
        }
    }


    /// <summary>
    /// Returns the first match by ordinal substring search across all sections, or null when
    /// nothing matches.
    /// </summary>
    public ConfigValue? GetConfigThatContains(string valueSubStr)
    {
        foreach (var sectKey in _pConfigs.Keys)
        {
            if (_pConfigs[sectKey].Configs.Count > 0)
            {
                foreach (var cfgKey in _pConfigs[sectKey].Configs.Keys)
                {
                    string value = _pConfigs[sectKey].Configs[cfgKey];

                    if (value.Contains(valueSubStr, StringComparison.Ordinal))
                    {
                        return new ConfigValue()
                        {
                            Name = cfgKey,
                            Value = value,
                            Section = sectKey
                        };
                    }
                }
            }
        }

        return null;
    }



    // Getting config value by config name or default value in case if config name is not found - with no exception!


    public string GetConfigDef(string configName, string section, string defValue)
    {
        if (_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData) && sectionData.Configs.TryGetValue(configName, out string? configValue))
        {
            // A key present with an empty value is treated like a missing key.
            if (string.IsNullOrEmpty(configValue))
                return defValue;

            return configValue;
        }

        return defValue;
    }


    public T GetConfigDef<T>(string configName, string section, T defValue)
        where T : struct
    {
        if (_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData) && sectionData.Configs.TryGetValue(configName, out string? configValue))
        {
            if (string.IsNullOrEmpty(configValue))
                return defValue;

            try
            {
                // Enum.Parse accepts a member name or its numeric text; any parse failure falls
                // back to defValue.
                if (defValue is Enum)
                    return (T)Enum.Parse(typeof(T), configValue);

                return (T)Convert.ChangeType(configValue, typeof(T));
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        return defValue;
    }



    // ObjectConfig - support to deal with the complex Objects

    /// <exception cref="FileNotOpenedException">AddObjectConfig</exception>
    public void AddObjectConfig<T>(string configName, T configValue, string section = GlobalSectionName)
        where T : class
    {
        var props = GetObjectProperties(configValue);
        foreach (var prop in props)
        {
            // A null or empty member is not stored, and an entry stored earlier under its key is
            // removed.
            var text = $"{prop.Value}";
            if (string.IsNullOrEmpty(text))
                DeleteConfig(configName + "." + prop.Name, section);
            else
                AddConfig(configName + "." + prop.Name, text, section);
        }
    }


    public T GetObjectConfigDef<T>(string configName, string section, T defValue)
        where T : class
    {
        try
        {
            if (_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData))
            {
                // Takes what follows the name and its dot as the member name, so "App.Window.Width"
                // maps to member "Width" of "App.Window".
                var props = sectionData.Configs
                    .Where(c => c.Key.StartsWith(configName + ".", StringComparison.Ordinal))
                    .Select(c => new ObjectProperty(c.Key[(configName.Length + 1)..], c.Value))
                    .ToList();
                if (props.Any())
                {
                    // Fills and returns the passed defValue itself, so the caller's object is
                    // modified in place.
                    return FillObjectPropertiesFromFields(defValue, props);
                }
            }
        }
        catch (Exception) { }

        return defValue;
    }


    /// <exception cref="FileNotOpenedException">AddObjectListConfig</exception>
    public void AddObjectListConfig<T>(string configName, IEnumerable<T> configValues, string section = GlobalSectionName)
        where T : class
    {
        var i = 0;
        foreach (var val in configValues)
        {
            // Non-indented JSON keeps each item on one line, as the line-based parser requires.
            var serialized = JsonSerializer.Serialize(val, new JsonSerializerOptions() { WriteIndented = false });
            AddConfig($"{configName}.{i}", serialized, section);

            ++i;
        }

        // Entries past the new last index are removed, so the new list replaces the stored one.
        while (ContainsConfig($"{configName}.{i}", section))
            DeleteConfig($"{configName}.{i++}", section);
    }


    public IEnumerable<T> GetObjectListConfig<T>(string configName, string section)
        where T : class
    {
        try
        {
            if (_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData))
            {
                // Only values wrapped in braces are treated as JSON objects; other matching keys
                // are skipped.
                return sectionData.Configs
                    .Where(c => c.Key.StartsWith(configName + ".", StringComparison.Ordinal) && c.Value.StartsWith('{') && c.Value.EndsWith('}'))
                    // Keys share the prefix, so by length and then text is index order.
                    .OrderBy(c => c.Key.Length).ThenBy(c => c.Key, StringComparer.Ordinal)
                    .Select(c => JsonSerializer.Deserialize<T>(c.Value)!)
                    .ToList();
            }
        }
        catch (Exception) { }

        return [];
    }



    // plain list config

    /// <exception cref="FileNotOpenedException">AddListConfig</exception>
    public void AddListConfig<T>(string configName, IEnumerable<T> configValues, string section = GlobalSectionName)
        where T : struct
    {
        var i = 0;
        foreach (var val in configValues)
        {
            AddConfig($"{configName}.{i}", $"{val}", section);
            i++;
        }

        // Entries past the new last index are removed, so the new list replaces the stored one.
        while (ContainsConfig($"{configName}.{i}", section))
            DeleteConfig($"{configName}.{i++}", section);
    }


    public IEnumerable<T> GetListConfig<T>(string configName, string section)
        where T : struct
    {
        try
        {
            return _pConfigs.TryGetValue(section, out ConfigSectionData? sectionData)
                ? sectionData.Configs
                    .Where(c => c.Key.StartsWith(configName + ".", StringComparison.Ordinal))
                    // Keys share the prefix, so by length and then text is index order.
                    .OrderBy(c => c.Key.Length).ThenBy(c => c.Key, StringComparer.Ordinal)
                    .Select(c =>
                    {
                        try
                        {
                            if (typeof(T).IsEnum)
                                return (T)Enum.Parse(typeof(T), c.Value);

                            return (T)Convert.ChangeType(c.Value, typeof(T));
                        }
                        catch (Exception) { }

                        // A value that cannot be converted yields default(T) for that position
                        // rather than failing the list.
                        return default;
                    })
                    .ToList()
                : [];
        }
        catch (Exception) { }

        return [];
    }



    // MANIPULATORS

    private record ObjectProperty(string Name, object Value);


    private IEnumerable<ObjectProperty> GetObjectProperties<T>(T aObj) where T : class
    {
        List<ObjectProperty> result = [];

        var fields = typeof(T).GetFields();
        foreach (var field in fields)
        {
            // Null member values are kept here despite the null-forgiving operator; AddObjectConfig does
            // not store them.
            result.Add(new ObjectProperty(field.Name, field.GetValue(aObj)!));
        }
        var properties = typeof(T).GetProperties();
        foreach (var property in properties)
        {
            result.Add(new ObjectProperty(property.Name, property.GetValue(aObj)!));
        }
        return result;
    }


    /// <summary>
    /// Properties are matched first; a field is tried only when no property has the name.
    /// Conversion failures leave that member unchanged.
    /// </summary>
    private T FillObjectPropertiesFromFields<T>(T aObj, IEnumerable<ObjectProperty> dataFields)
        where T : class
    {
        bool hasProperty;
        foreach (var dataField in dataFields)
        {
            hasProperty = false;
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                if (property.Name == dataField.Name)
                {
                    try
                    {
                        if (property.PropertyType.IsEnum)
                        {
                            property.SetValue(aObj, Enum.Parse(property.PropertyType, $"{dataField.Value}"));
                        }
                        else
                        {
                            property.SetValue(aObj, Convert.ChangeType(dataField.Value, property.PropertyType));
                        }
                    }
                    catch (Exception) { }
                    hasProperty = true;
                    break;
                }
            }
            if (!hasProperty)
            {
                var fields = typeof(T).GetFields();
                foreach (var field in fields)
                {
                    if (field.Name == dataField.Name)
                    {
                        try
                        {
                            if (field.FieldType.IsEnum)
                            {
                                field.SetValue(aObj, Enum.Parse(field.FieldType, $"{dataField.Value}"));
                            }
                            else
                            {
                                field.SetValue(aObj, Convert.ChangeType(dataField.Value, field.FieldType));
                            }
                        }
                        catch (Exception) { }
                        break;
                    }
                }
            }
        }
        return aObj;
    }


    /// <exception cref="FileNotOpenedException">DeleteConfig</exception>
    public void DeleteConfig(string configName, string section = GlobalSectionName)
    {
        // Checked before the access mode, so even a ReadOp instance that failed to open throws
        // here.
        if (!_isFileOpened)
            throw GenerateFileNotOpenedException();

        _lastError = CFLastError.ErrorOk;

        switch (_accessMode)
        {
            case CFAccessMode.ReadOp:
                _lastError = CFLastError.WrongAccessMode;
                return;

            case CFAccessMode.ReadWriteOp:
            case CFAccessMode.WriteOp:
                {
                    // A missing section leaves LastError as ErrorOk, and removing an absent key is
                    // not reported either.
                    if (_pConfigs.TryGetValue(section, out ConfigSectionData? sectionData))
                    {
                        sectionData.Configs.Remove(configName);
                        return;
                    }
                }
                break;

            default:
                _lastError = CFLastError.WrongAccessMode;
                return;
        }
    }


    /// <exception cref="FileNotOpenedException">DeleteSection</exception>
    public void DeleteSection(string section)
    {
        if (!_isFileOpened)
            throw GenerateFileNotOpenedException();

        _lastError = CFLastError.ErrorOk;

        switch (_accessMode)
        {
            case CFAccessMode.ReadOp:
                _lastError = CFLastError.WrongAccessMode;
                return;

            case CFAccessMode.ReadWriteOp:
            case CFAccessMode.WriteOp:
                {
                    // Removes the section with all its entries, including corrupt lines kept for
                    // it.
                    var removed = _pConfigs.Remove(section);
                    if (!removed)
                        _lastError = CFLastError.SectionNotFound;

                    return;
                }

            default:
                _lastError = CFLastError.WrongAccessMode;
                return;
        }
    }


    public bool ContainsConfig(string configName, string section = GlobalSectionName)
    {
        return _pConfigs.ContainsKey(section) && _pConfigs[section].Configs.ContainsKey(configName);
    }


    public bool ContainsSection(string section)
    {
        return _pConfigs.ContainsKey(section);
    }


    /// <summary>
    /// Returns an array with file data.
    /// </summary>
    /// <returns>An array of ConfigValue struct.</returns>
    public ConfigValue[] ToArray()
    {
        // Sized to the total entry count, so every slot is filled by the loops below.
        var result = new ConfigValue[_pConfigs.Values.Sum(s => s.Configs.Count)];
        int count = 0;
        foreach (var sectKey in _pConfigs.Keys)
        {
            if (_pConfigs[sectKey].Configs.Count > 0)
            {
                foreach (var cfgKey in _pConfigs[sectKey].Configs.Keys)
                {
                    result[count] = new ConfigValue(sectKey, cfgKey, _pConfigs[sectKey].Configs[cfgKey]);
                    ++count;
                }
            }
        }

        return result;
    }


    /// <exception cref="FileNotOpenedException">Save</exception>
    public void Save()
    {
        // The strict rules are usually set after the constructor opened the file, so they are
        // applied here to the error that opening met.
        if (StrictParserRulesOnSave && _openError != CFLastError.ErrorOk)
        {
            _lastError = _openError;
            throw GenerateFileNotOpenedException();
        }

        if (!_isFileOpened)
            throw GenerateFileNotOpenedException();

        switch (_accessMode)
        {
            case CFAccessMode.ReadOp:
                return;

            case CFAccessMode.ReadWriteOp:
            case CFAccessMode.WriteOp:
                {
                    List<string> lines = [];

                    foreach (var sectKey in _pConfigs.Keys)
                    {
                        // Global is always written as the first header, even when it is empty.
                        lines.Add("[" + sectKey + "]");
                        if (_pConfigs[sectKey].Configs.Count > 0)
                        {
                            foreach (var cfgKey in _pConfigs[sectKey].Configs.Keys)
                            {
                                // With SurroundSeparatorWithSpaces a line reads "Var1 = 5"; the
                                // parser trims both sides, so either form reads back the same.
                                lines.Add($"{cfgKey}{(!SurroundSeparatorWithSpaces ? $"{ConfigSeparator}" : $" {ConfigSeparator} ")}{_pConfigs[sectKey].Configs[cfgKey]}");
                            }
                        }
                        if (_pConfigs[sectKey].IgnoredConfigs.Count > 0)
                        {
                            lines.AddRange(_pConfigs[sectKey].IgnoredConfigs);
                        }
                        lines.Add(string.Empty);
                    }

                    // Always written as UTF-8 regardless of the encoding detected on open.
                    File.WriteAllLines(_fileName, lines, Encoding.UTF8);

                    // Clears all data and marks the instance closed; any later Add, Delete or Save
                    // throws FileNotOpenedException.
                    _pConfigs.Clear();
                    _pConfigs.Add(GlobalSectionName, new ConfigSectionData());

                    _isFileOpened = false;

                    return;
                }

            default:
                _lastError = CFLastError.WrongAccessMode;
                break;
        }
    }


    /// <summary>
    /// Saves only when SaveOnDispose is true; Save's exceptions propagate from Dispose.
    /// </summary>
    public void Dispose()
    {
        if (SaveOnDispose)
        {
            Save();
        }
    }
}
