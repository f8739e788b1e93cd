using System;
using System.IO;

namespace Jalvavik.Core.Configuration.Tests;

/// <summary>
/// Gives each test class instance a temp folder of its own and deletes it afterwards.
/// </summary>
public abstract class TempFolder : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("cfgtests").FullName;

    protected string PathOf(string name) => Path.Combine(_folder, name);

    protected string Write(string name, params string[] lines)
    {
        var path = PathOf(name);
        File.WriteAllLines(path, lines);
        return path;
    }

    public void Dispose() => Directory.Delete(_folder, true);
}

public enum Mode { Normal, Maximized }

public class Win
{
    public int Width { get; set; }
    public string? Title { get; set; }
    public Mode State;
}
