/*
 * Drives the configuration library end to end against one INI file, taken from the first argument
 * or a temp path. AppSettings reads each property through GetConfigDef or GetObjectConfigDef with
 * a fallback and writes through AddConfig or AddObjectConfig, so the second printout shows the
 * values just assigned. A ConfigCollection of ints is then saved into the History section of the
 * same file and read into a new instance. Finally a ConfigFile lists every section, key and value
 * the file now holds.
 */
using System;
using System.IO;
using Jalvavik.Core.Configuration;

// Writes an application's settings, a list and reads the file back.
var path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "jalvavik-example.ini");

var settings = new AppSettings(path);
Console.WriteLine($"Read at start (defaults when the file is new): {settings.UserName}, volume {settings.Volume}, window {settings.MainWindow}");
settings.UserName = "ann";
settings.Volume = 80;
settings.MainWindow = new Window { Width = 1024, Height = 768 };
Console.WriteLine($"Read back: {settings.UserName}, volume {settings.Volume}, window {settings.MainWindow}");

var recent = new ConfigCollection<int>("Recent", "History");
recent.AddConfigs([3, 1, 2]);
recent.SaveToFile(path);
var loaded = new ConfigCollection<int>("Recent", "History");
loaded.LoadFromFile(path);
Console.WriteLine($"Recent: {string.Join(", ", loaded)}");

using (var file = new ConfigFile(path))
{
    Console.WriteLine($"{path}:");
    foreach (var entry in file.ToArray())
        Console.WriteLine($"  [{entry.Section}] {entry.Name} = {entry.Value}");
}

public class Window
{
    public int Width { get; set; } = 800;
    public int Height { get; set; } = 600;

    public override string ToString() => $"{Width}x{Height}";
}

public class AppSettings(string path) : BaseConfig
{
    public override string ConfigFilePath => path;

    /// <summary>
    /// Sets MainWindow through its own setter, so the first-time file gets an 800x600 window
    /// written by AddObjectConfig.
    /// </summary>
    public override void WriteFirstTimeConfigFileToDisk() => MainWindow = new Window();

    public override void ConfigChanged(string configName) => Console.WriteLine($"Changed: {configName}");

    protected override void RaiseError(string message) => Console.WriteLine($"Error: {message}");

    public string UserName { get => GetConfigDef("UserName", "App", "guest", ""); set => AddConfig("UserName", "App", value); }

    public int Volume { get => GetConfigDef("Volume", "App", 50, null); set => AddConfig("Volume", "App", value); }

    public Window MainWindow { get => GetObjectConfigDef("MainWindow", "App", new Window(), new Window()); set => AddObjectConfig("MainWindow", "App", value); }
}
