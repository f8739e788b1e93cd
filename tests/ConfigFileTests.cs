/*
 * Checks ConfigFile against small INI files written to the test's temp folder. Most tests open a
 * file with an access mode and an optional separator, read or change it through the indexer,
 * AddConfig, DeleteConfig or the typed GetConfigDef, then open the file again to see what was
 * saved. LastError is asserted after calls, since read-only misuse and tolerated faults report
 * through it rather than by throwing. FileNotOpenedException is expected when a change, save or
 * dispose meets a file that was not opened, was already saved, or breaks strict parser rules.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Jalvavik.Core.Configuration.Tests;

public class ConfigFileTests : TempFolder
{
    [Fact]
    public void ReadsSectionsGlobalCommentsAndFirstKey()
    {
        // Holds a key before any header, three comment styles, a blank line, padded spaces, a
        // repeated key, a line without a separator and a late explicit [Global] header, which the
        // test expects to merge with the keys above the first header.
        var path = Write("a.ini", "Top = 1", "# c", "; c", "// c", "", "[S]", " K = v ", "K=second", "no separator", "[Global]", "Late=2");

        using var c = new ConfigFile(path);

        // The separator-less line is skipped, and the load reports FileCorruptConfigIgnored
        // instead of failing.
        Assert.Equal(CFLastError.FileCorruptConfigIgnored, c.LastError);
        Assert.Equal("1", c["Top", ConfigFile.GlobalSectionName]);
        Assert.Equal("2", c["Late", ConfigFile.GlobalSectionName]);
        Assert.Equal("v", c["K", "S"]);
        Assert.Equal(CFLastError.ErrorOk, c.LastError);
        Assert.Equal("", c["Missing", "S"]);
        Assert.Equal(CFLastError.ConfigNotFound, c.LastError);
        Assert.True(c.ContainsSection("S"));
        Assert.True(c.ContainsConfig("K", "S"));
        // Neither the separator-less line nor a comment line becomes a key; the one-argument
        // overload looks in the global section.
        Assert.False(c.ContainsConfig("no separator", "S"));
        Assert.False(c.ContainsConfig("# c"));
    }

    [Fact]
    public void MissingAndEmptyFilesAreReported()
    {
        Assert.Equal(CFLastError.FileNotFound, new ConfigFile(PathOf("none.ini")).LastError);
        Assert.Equal(CFLastError.FileEmpty, new ConfigFile(Write("empty.ini")).LastError);
    }

    [Fact]
    public void TypedReadsFallBackToTheDefault()
    {
        // D is interpolated with the current culture, and the test expects 2.5 back; Bad and Empty
        // hold text that no number or enum parses.
        var path = Write("t.ini", "[S]", "I=42", $"D={2.5}", "B=true", "E=Friday", "Bad=x", "Empty=");

        using var c = new ConfigFile(path);

        Assert.Equal(42, c.GetConfigDef("I", "S", 0));
        Assert.Equal(2.5, c.GetConfigDef("D", "S", 0.0));
        Assert.True(c.GetConfigDef("B", "S", false));
        Assert.Equal(DayOfWeek.Friday, c.GetConfigDef("E", "S", DayOfWeek.Monday));
        Assert.Equal(DayOfWeek.Monday, c.GetConfigDef("Bad", "S", DayOfWeek.Monday));
        // With a string default the raw text x comes back, while the int and enum reads of the
        // same key fall back; an empty value falls back even for strings.
        Assert.Equal("x", c.GetConfigDef("Bad", "S", "def"));
        Assert.Equal(7, c.GetConfigDef("Bad", "S", 7));
        Assert.Equal(7, c.GetConfigDef("Empty", "S", 7));
        Assert.Equal("def", c.GetConfigDef("Empty", "S", "def"));
        Assert.Equal(7, c.GetConfigDef("Missing", "S", 7));
        Assert.Equal(7, c.GetConfigDef("I", "NoSection", 7));
    }

    [Fact]
    public void ReadWriteOpKeepsTheFileAndSavesOnDispose()
    {
        var path = Write("rw.ini", "[S]", "A:1", "B:2", "Keep:k");

        // The colon separator with SurroundSeparatorWithSpaces writes A as "A : 5", which the line
        // check after dispose confirms.
        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp, ':') { SurroundSeparatorWithSpaces = true })
        {
            c.AddConfig("A", 5, "S");
            c["B", "S"] = "3";
            // Setting the indexer on a missing key adds nothing and reports ConfigNotFound, while
            // AddConfig on the existing A replaces its value.
            c["New", "S"] = "x";
            Assert.Equal(CFLastError.ConfigNotFound, c.LastError);
            // AddConfig creates section T on demand; the decimal, double, bool and enum values are
            // expected to read back through GetConfigDef.
            c.AddConfig("M", 1.5m, "T");
            c.AddConfig("D", 0.25, "T");
            c.AddConfig("F", true, "T");
            c.AddConfig("E", DayOfWeek.Sunday, "T");
        }

        Assert.Contains("A : 5", File.ReadAllLines(path));
        using var read = new ConfigFile(path, CFAccessMode.ReadOp, ':');
        Assert.Equal("5", read["A", "S"]);
        Assert.Equal("3", read["B", "S"]);
        Assert.Equal("k", read["Keep", "S"]);
        Assert.False(read.ContainsConfig("New", "S"));
        Assert.Equal(1.5m, read.GetConfigDef("M", "T", 0m));
        Assert.Equal(0.25, read.GetConfigDef("D", "T", 0.0));
        Assert.True(read.GetConfigDef("F", "T", false));
        Assert.Equal(DayOfWeek.Sunday, read.GetConfigDef("E", "T", DayOfWeek.Monday));
    }

    [Fact]
    public void AccessModesAndArgumentsAreChecked()
    {
        var path = Write("m.ini", "[S]", "Old=1");

        // Under WriteOp the file's earlier keys are not kept, so Old is gone after dispose; a
        // repeated AddConfig reports ConfigExist and X keeps 1.
        using (var w = new ConfigFile(path, CFAccessMode.WriteOp))
        {
            w.AddConfig("X", "1", "S");
            w.AddListConfig("L", new[] { 1, 2 }, "S");
            w.AddConfig("X", "2", "S");
            Assert.Equal(CFLastError.ConfigExist, w.LastError);
            Assert.Throws<ArgumentNullException>(() => w.AddConfig("", "v"));
            Assert.Throws<ArgumentNullException>(() => w.AddConfig("Y", ""));
            Assert.Throws<ArgumentNullException>(() => w.AddConfig("Y", "v", ""));
        }

        // The default mode only reads: every change tried here sets WrongAccessMode without
        // throwing, and Save leaves the file as it was.
        using var r = new ConfigFile(path);
        Assert.Equal("1", r["X", "S"]);
        Assert.False(r.ContainsConfig("Old", "S"));
        r.AddConfig("X", "3", "S");
        Assert.Equal(CFLastError.WrongAccessMode, r.LastError);
        r.AddListConfig("L", new[] { 3 }, "S");
        Assert.Equal(CFLastError.WrongAccessMode, r.LastError);
        r["X", "S"] = "3";
        Assert.Equal(CFLastError.WrongAccessMode, r.LastError);
        r.DeleteConfig("X", "S");
        Assert.Equal(CFLastError.WrongAccessMode, r.LastError);
        r.DeleteSection("S");
        Assert.Equal(CFLastError.WrongAccessMode, r.LastError);
        r.Save();
        Assert.Equal("1", new ConfigFile(path)["X", "S"]);
    }

    [Fact]
    public void SaveOnDisposeOffWritesNothing()
    {
        var path = Write("n.ini", "A=1");

        // With SaveOnDispose off, the change made in ReadWriteOp is dropped at dispose.
        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp) { SaveOnDispose = false })
            c.AddConfig("A", "2");

        Assert.Equal("1", new ConfigFile(path)["A"]);
    }

    [Fact]
    public void DeletesKeysAndSections()
    {
        var path = Write("d.ini", "[S]", "A=1", "B=2", "[T]", "C=3");

        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp))
        {
            c.DeleteConfig("A", "S");
            c.DeleteSection("T");
            Assert.Equal(CFLastError.ErrorOk, c.LastError);
            c.DeleteSection("T");
            Assert.Equal(CFLastError.SectionNotFound, c.LastError);
        }

        using var read = new ConfigFile(path);
        Assert.False(read.ContainsConfig("A", "S"));
        Assert.Equal("2", read["B", "S"]);
        Assert.False(read.ContainsSection("T"));
    }

    [Fact]
    public void FindsAValueAndListsEveryEntry()
    {
        using var c = new ConfigFile(Write("f.ini", "G=1", "[S]", "A=hello world", "B=world"));

        // The first entry in file order whose value contains the text is returned, so A is found
        // before B; ToArray lists keys above the first header under Global.
        var found = c.GetConfigThatContains("world");
        var all = c.ToArray();

        Assert.Equal(("S", "A", "hello world"), (found!.Section, found.Name, found.Value));
        Assert.Null(c.GetConfigThatContains("none"));
        Assert.Equal(["Global.G=1", "S.A=hello world", "S.B=world"], all.Select(v => $"{v.Section}.{v.Name}={v.Value}"));
    }

    [Fact]
    public void ValuesHoldingTheSeparatorReadBack()
    {
        var path = PathOf("sep.ini");
        // Values holding = or : are written and read back whole, and the reread reports ErrorOk.
        using (var c = new ConfigFile(path, CFAccessMode.ReadWriteOp))
            c.AddConfig("Conn", "Server=a;Pwd=b=");
        var colon = PathOf("colon.ini");
        using (var c = new ConfigFile(colon, CFAccessMode.ReadWriteOp, ':'))
            c.AddConfig("Url", "http://h:1/");

        using var read = new ConfigFile(path);
        Assert.Equal(CFLastError.ErrorOk, read.LastError);
        Assert.Equal("Server=a;Pwd=b=", read["Conn"]);
        using var readColon = new ConfigFile(colon, CFAccessMode.ReadWriteOp, ':');
        Assert.Equal("http://h:1/", readColon["Url"]);
    }

    [Fact]
    public void StrictRulesRefuseToRewriteAToleratedFile()
    {
        string[] lines = ["[S]", "A=1", "bad line"];
        var path = Write("strict.ini", lines);

        // With StrictParserRulesOnSave, Save refuses a file that loaded with a tolerated fault, or
        // an empty one, throwing with the load's LastError and leaving the file untouched; without
        // it the save succeeds and keeps the bad line.
        var strict = new ConfigFile(path, CFAccessMode.ReadWriteOp) { StrictParserRulesOnSave = true };
        strict.AddConfig("B", "2", "S");
        var ex = Assert.Throws<FileNotOpenedException>(strict.Save);
        Assert.Equal(CFLastError.FileCorruptConfigIgnored, ex.LastError);
        Assert.Equal(lines, File.ReadAllLines(path));
        Assert.Throws<FileNotOpenedException>(new ConfigFile(Write("e.ini"), CFAccessMode.ReadWriteOp) { StrictParserRulesOnSave = true }.Save);

        using (var lenient = new ConfigFile(path, CFAccessMode.ReadWriteOp))
            lenient.AddConfig("B", "2", "S");
        Assert.Equal("2", new ConfigFile(path)["B", "S"]);
        Assert.Contains("bad line", File.ReadAllLines(path));
    }

    [Fact]
    public void DetectsALegacyEncoding()
    {
        var text = "Привет, это настройка программы на русском языке для проверки кодировки";
        var path = PathOf("1251.ini");
        // windows-1251 puts А..я at 0xC0..0xFF.
        var bytes = ("[Раздел]\r\nТекст=" + text + "\r\n").Select(ch => ch >= 'А' && ch <= 'я' ? (byte)(ch - 'А' + 0xC0) : (byte)ch);
        File.WriteAllBytes(path, bytes.ToArray());

        using var c = new ConfigFile(path);

        // The test expects ConfigFile to detect code page 1251, expose a detection result, and
        // decode the section, key and value with it.
        Assert.Equal(1251, c.DetectedEncoding.CodePage);
        Assert.NotNull(c.FileEncodingDetectionResult);
        Assert.Equal(text, c["Текст", "Раздел"]);
    }

    [Fact]
    public void ChangingAFileThatWasNotOpenedNamesMethodFileAndError()
    {
        var path = PathOf("missing.ini");
        // The file does not exist, so the later AddConfig, DeleteConfig and Dispose calls throw;
        // the exception carries the method name, path and LastError, each repeated in its message.
        var c = new ConfigFile(path);

        var ex = Assert.Throws<FileNotOpenedException>(() => c.AddConfig("A", "1"));

        Assert.Equal("AddConfig", ex.MethodName);
        Assert.Equal(path, ex.FileName);
        Assert.Equal(CFLastError.FileNotFound, ex.LastError);
        Assert.Contains("AddConfig", ex.Message);
        Assert.Contains(path, ex.Message);
        Assert.Contains("FileNotFound", ex.Message);
        Assert.Throws<FileNotOpenedException>(() => c.DeleteConfig("A"));
        Assert.Throws<FileNotOpenedException>(() => c.Dispose());
    }

    [Fact]
    public void ASavedFileCannotBeChangedAgain()
    {
        // ReadWriteOp accepts a path with no file yet; after Save, both another change and another
        // Save throw.
        var c = new ConfigFile(PathOf("s.ini"), CFAccessMode.ReadWriteOp);
        c.AddConfig("A", "1");
        c.Save();

        Assert.Throws<FileNotOpenedException>(() => c.AddConfig("B", "2"));
        Assert.Throws<FileNotOpenedException>(() => c.Save());
    }
}
