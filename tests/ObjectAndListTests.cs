/*
 * Tests how ConfigFile stores whole objects and lists: an object becomes one Name.Member key per
 * property or field, a list of objects becomes numbered keys holding JSON, and a list of values
 * reads back in its order. Each test writes in ReadWriteOp, disposes to save, then reads through a
 * new ConfigFile.
 */
using System.Linq;
using Xunit;

namespace Jalvavik.Core.Configuration.Tests;

public class ObjectAndListTests : TempFolder
{
    [Fact]
    public void StoresAnObjectsMembersAsNameDotMemberKeys()
    {
        var path = PathOf("o.ini");

        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp))
        {
            c.AddObjectConfig("Win", new Win { Width = 640, Title = "Main", State = Mode.Maximized }, "UI");
            // Reading Other returns the default because lookup goes by name, and MainWin's keys
            // are not taken for Win.
            c.AddObjectConfig("MainWin", new Win { Width = 9, Title = "Other" }, "UI");
            // A name holding a dot is stored and read back too.
            c.AddObjectConfig("UI.Win", new Win { Width = 7 }, "UI");
        }

        using var read = new ConfigFile(path);
        Assert.Equal("640", read["Win.Width", "UI"]);
        var win = read.GetObjectConfigDef("Win", "UI", new Win());
        Assert.Equal(640, win.Width);
        Assert.Equal("Main", win.Title);
        Assert.Equal(Mode.Maximized, win.State);
        Assert.Equal(3, read.GetObjectConfigDef("Other", "UI", new Win { Width = 3 }).Width);
        Assert.Equal(7, read.GetObjectConfigDef("UI.Win", "UI", new Win()).Width);
    }

    [Fact]
    public void NullAndEmptyMembersAreNotStored()
    {
        var path = PathOf("null.ini");

        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp))
        {
            c.AddObjectConfig("Win", new Win { Width = 1, Title = "old" });
            // The null Title drops the earlier Win.Title, so the read falls back to def; an empty
            // Title is not stored either.
            c.AddObjectConfig("Win", new Win { Width = 5, Title = null });
            c.AddObjectConfig("Empty", new Win { Width = 5, Title = "" });
        }

        var win = new ConfigFile(path).GetObjectConfigDef("Win", ConfigFile.GlobalSectionName, new Win { Title = "def" });
        Assert.Equal((5, "def"), (win.Width, win.Title));
        Assert.False(new ConfigFile(path).ContainsConfig("Empty.Title"));
    }

    [Fact]
    public void StoresAListOfObjectsAsJsonLines()
    {
        var path = PathOf("ol.ini");

        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp))
            c.AddObjectListConfig("Wins", new[] { new Win { Width = 1, Title = "a=b" }, new Win { Width = 2 } }, "UI");

        using var read = new ConfigFile(path);
        Assert.StartsWith("{", read["Wins.1", "UI"]);
        var wins = read.GetObjectListConfig<Win>("Wins", "UI").ToList();
        Assert.Equal(new[] { 1, 2 }, wins.Select(w => w.Width));
        Assert.Equal("a=b", wins[0].Title);
        Assert.Empty(read.GetObjectListConfig<Win>("Wins", "NoSection"));
    }

    [Fact]
    public void StoresAListOfValues()
    {
        var path = PathOf("l.ini");

        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp))
        {
            // Value lists, enums included, are expected to read back in their written order.
            c.AddListConfig("Nums", new[] { 3, 1, 2 });
            c.AddListConfig("Modes", new[] { Mode.Maximized, Mode.Normal });
            c.AddListConfig("OldNums", new[] { 7 });
        }

        using var read = new ConfigFile(path);
        Assert.Equal(new[] { 3, 1, 2 }, read.GetListConfig<int>("Nums", ConfigFile.GlobalSectionName));
        Assert.Equal(new[] { Mode.Maximized, Mode.Normal }, read.GetListConfig<Mode>("Modes", ConfigFile.GlobalSectionName));
    }
}
