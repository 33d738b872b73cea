using System;
using System.IO;
using System.Linq;
using Example;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>The example's start in a fresh data folder, for one test.</summary>
public class Session : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "games-tests-" + Guid.NewGuid().ToString("N"));
    public readonly ExampleSession Example;

    /// <param name="prepare">Runs on the data folder before the start, to lay config files there.</param>
    public Session(Action<string>? prepare = null)
    {
        prepare?.Invoke(DataPath);
        Example = new ExampleSession(DataPath);
    }

    public GameHost Host => Example.Host;

    /// <summary>Runs the lines; returns what the last one printed, joined.</summary>
    public string Run(params string[] lines)
    {
        string last = "";
        foreach (var line in lines) last = string.Join("\n", Example.Run(line));
        return last;
    }

    public string ConfigFile(string name) => File.ReadAllText(Path.Combine(DataPath, "ModConfig", name));

    public void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}

/// <summary>A fact that is skipped, with the reason, where ImGui's native library cannot load.</summary>
public sealed class ImGuiFactAttribute : FactAttribute
{
    public ImGuiFactAttribute()
    {
        if (ImGuiFrame.Unavailable is string why) Skip = why;
    }
}
