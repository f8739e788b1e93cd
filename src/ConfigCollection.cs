/*
 * Holds an in-memory list of configuration values under one name and section. The list is edited
 * through add, remove and index calls and moves to and from a config file only when LoadFromFile
 * or SaveToFile is called. Each load or save opens its own ConfigFile, whose disposal saves that
 * file, so nothing reaches the disk between those calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Jalvavik.Core.Configuration;

public abstract class ConfigCollectionBase<T> : IConfigCollection<T>
{
    protected readonly string _configName;
    protected readonly string _section;
    protected List<T> _items = new List<T>();
    /// <summary>
    /// Null or empty names throw ArgumentNullException, because both are used to build every stored
    /// key.
    /// </summary>
    public ConfigCollectionBase(string configName, string section)
    {
        if (string.IsNullOrEmpty(configName))
        {
            throw new ArgumentNullException(nameof(configName));
        }
        if (string.IsNullOrEmpty(section))
        {
            throw new ArgumentNullException(nameof(section));
        }
        _configName = configName;
        _section = section;
    }
    public T this[int index] { get { return _items[index]; } set { _items[index] = value; } }
    public void AddConfig(T item)
    {
        _items.Add(item);
    }
    public void AddConfigs(IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            _items.Add(item);
        }
    }
    /// <summary>
    /// List.Remove drops only the first equal item, so each duplicate needs its own call.
    /// </summary>
    public void RemoveConfig(T item)
    {
        _items.Remove(item);
    }
    public void RemoveConfigs(IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            _items.Remove(item);
        }
    }
    public abstract void LoadFromFile(string filePath);
    public abstract void SaveToFile(string filePath);
    public IEnumerator<T> GetEnumerator()
    {
        return _items.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

public class ObjectConfigCollection<T> : ConfigCollectionBase<T> where T : class
{
    public ObjectConfigCollection(string configName, string section) : base(configName, section) { }
    /// <summary>
    /// Replaces the whole list, so any unsaved edits are lost. Only stored values wrapped in braces
    /// are read back as JSON objects.
    /// </summary>
    public override void LoadFromFile(string filePath)
    {
        using (var configFile = new ConfigFile(filePath, CFAccessMode.ReadOp))
        {
            _items = new List<T>(configFile.GetObjectListConfig<T>(_configName, _section));
        }
    }
    public override void SaveToFile(string filePath)
    {
        // Read-write mode keeps the file's other entries. Stored entries past the new list's end
        // are deleted, and disposal writes the file.
        using (var configFile = new ConfigFile(filePath, CFAccessMode.ReadWriteOp))
        {
            configFile.AddObjectListConfig<T>(_configName, _items, _section);
        }
    }
}

public class ConfigCollection<T> : ConfigCollectionBase<T> where T : struct
{
    public ConfigCollection(string configName, string section) : base(configName, section) { }
    public override void LoadFromFile(string filePath)
    {
        using (var configFile = new ConfigFile(filePath, CFAccessMode.ReadOp))
        {
            // Values that fail to convert come back as default(T) instead of being dropped.
            _items = new List<T>(configFile.GetListConfig<T>(_configName, _section));
        }
    }
    public override void SaveToFile(string filePath)
    {
        using (var configFile = new ConfigFile(filePath, CFAccessMode.ReadWriteOp))
        {
            configFile.AddListConfig<T>(_configName, _items, _section);
        }
    }
}
