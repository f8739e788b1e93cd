/*
 * Tests the convenience layers over ConfigFile: the static ConfigFileUtils, which takes the file
 * path on every call; a BaseConfig subclass whose properties read with defaults and write through
 * AddConfig; and the ConfigCollection and ObjectConfigCollection classes that save and load a
 * named list in one section. The Settings subclass records each ConfigChanged name and RaiseError
 * message so the tests can assert on notifications.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Jalvavik.Core.Configuration.Tests;

public class HelperTests : TempFolder
{
    private sealed class Settings(string path) : BaseConfig
    {
        public readonly List<string> Changed = [];
        public readonly List<string> Errors = [];

        public override string ConfigFilePath => path;
        public override void WriteFirstTimeConfigFileToDisk() { }
        public override void ConfigChanged(string configName) => Changed.Add(configName);
        protected override void RaiseError(string message) => Errors.Add(message);

        public string Name { get => GetConfigDef("Name", "App", "guest", ""); set => AddConfig("Name", "App", value); }
        public int Volume { get => GetConfigDef("Volume", "App", 50, null); set => AddConfig("Volume", "App", value); }
        /// <summary>
        /// Two defaults are passed, and a fresh file yields Width 800, the first one.
        /// </summary>
        public Win Window { get => GetObjectConfigDef("Window", "App", new Win { Width = 800 }, new Win()); set => AddObjectConfig("Window", "App", value); }
    }

    [Fact]
    public void UtilsReadAndWriteOneSettingPerCall()
    {
        var path = PathOf("u.ini");

        ConfigFileUtils.AddConfig("Name", "S", "v", path);
        ConfigFileUtils.AddConfig("Count", "S", 4, path);
        ConfigFileUtils.AddObjectConfig("Win", "S", new Win { Width = 9 }, path);
        ConfigFileUtils.AddObjectListConfig("Wins", "S", new[] { new Win { Width = 1 } }, path);

        Assert.Equal("v", ConfigFileUtils.GetConfigDef("Name", "S", "d", path));
        Assert.Equal("d", ConfigFileUtils.GetConfigDef("None", "S", "d", path));
        Assert.Equal(4, ConfigFileUtils.GetConfigDef("Count", "S", 0, path));
        Assert.Equal(9, ConfigFileUtils.GetObjectConfigDef("Win", "S", new Win(), path).Width);
        Assert.Equal(1, ConfigFileUtils.GetObjectListConfig<Win>("Wins", "S", path).Single().Width);
        // An empty list replaces the stored one, so the next read returns nothing.
        ConfigFileUtils.AddObjectListConfig("Wins", "S", new Win[0], path);
        Assert.Empty(ConfigFileUtils.GetObjectListConfig<Win>("Wins", "S", path));
    }

    [Fact]
    public void SettingsReadDefaultsThenWriteAndNotify()
    {
        var settings = new Settings(PathOf("app.ini"));
        Assert.Equal("guest", settings.Name);
        Assert.Equal(50, settings.Volume);
        Assert.Equal(800, settings.Window.Width);

        settings.Name = "ann";
        settings.Volume = 7;
        settings.Window = new Win { Width = 1024 };

        // A second instance on the same path sees the saved values, and Changed lists the names in
        // the order they were set.
        var again = new Settings(settings.ConfigFilePath);
        Assert.Equal("ann", again.Name);
        Assert.Equal(7, again.Volume);
        Assert.Equal(1024, again.Window.Width);
        Assert.Equal(new[] { "Name", "Volume", "Window" }, settings.Changed);
        Assert.Empty(settings.Errors);
    }

    [Fact]
    public void SettingsHearOfFailures()
    {
        // A directory as the path makes the write fail: one error is reported and ConfigChanged is
        // not called.
        var folder = PathOf("dir.ini");
        Directory.CreateDirectory(folder);
        var unwritable = new Settings(folder);
        unwritable.Name = "x";
        Assert.Single(unwritable.Errors);
        Assert.Empty(unwritable.Changed);

        // A file holding only a separator-less line makes the read fall back to 50 and report one
        // error.
        var unreadable = new Settings(Write("bad.ini", "no separator"));
        Assert.Equal(50, unreadable.Volume);
        Assert.Single(unreadable.Errors);
    }

    [Fact]
    public void CollectionsAreSavedAndLoaded()
    {
        var path = Write("c.ini", "[Other]", "A=1");
        var eleven = Enumerable.Range(1, 11).ToList();
        IConfigCollection<int> nums = new ConfigCollection<int>("Nums", "Lists");
        nums.AddConfigs(eleven);
        nums.SaveToFile(path);
        nums.RemoveConfigs([2, 3]);
        // Saving again after the removal replaces the stored list rather than adding to it, while
        // section Other stays intact.
        nums.SaveToFile(path);
        var wins = new ObjectConfigCollection<Win>("Wins", "Lists");
        wins.AddConfigs(eleven.Select(i => new Win { Width = i }));
        wins.SaveToFile(path);
        // ToList takes the matches before RemoveConfigs runs, so wins is not changed while it is
        // still being enumerated.
        wins.RemoveConfigs(wins.Where(w => w.Width is 2 or 3).ToList());
        wins.SaveToFile(path);

        var loadedNums = new ConfigCollection<int>("Nums", "Lists");
        loadedNums.LoadFromFile(path);
        var loadedWins = new ObjectConfigCollection<Win>("Wins", "Lists");
        loadedWins.LoadFromFile(path);

        eleven.RemoveAll(i => i is 2 or 3);
        // Eleven items run past nine, and the loaded order is expected as 1, 4, 5 through 11.
        Assert.Equal(eleven, loadedNums);
        Assert.Equal(eleven, loadedWins.Select(w => w.Width));
        Assert.Equal("1", new ConfigFile(path)["A", "Other"]);
    }
}
