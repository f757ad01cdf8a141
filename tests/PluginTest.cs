using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Configuration;
using ExtendedSecurityFootageWindow;
using TMPro;
using Xunit;

// The patches and the plugin's state are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The plugin loaded once for the test process, as the loader does, with one setting edited in its
/// file beforehand; each test gets a window of its own in a new session, and its settings put back.
/// </summary>
public abstract class PluginTest : IDisposable
{
    protected const string ConfigPath = "BepInEx/config/" + Plugin.PLUGIN_GUID + ".cfg";
    protected static readonly StringWriter Log = new();
    private readonly List<Action> _putBack = new();
    protected readonly Window W;

    static PluginTest()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.WriteAllText(ConfigPath, "[Debug]\nVerboseLogging = true\n");
        Console.SetOut(Log);
        new Plugin().Load();
    }

    protected PluginTest() => W = new Window();

    /// <summary>Runs the host's commands, each the game's own call.</summary>
    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Assert.True(W.Run(command), command);
    }

    protected void Set<T>(ConfigEntry<T> entry, T value)
    {
        T old = entry.Value;
        _putBack.Add(() => entry.Value = old);
        entry.Value = value;
    }

    /// <summary>The label of the button at that place in the panel.</summary>
    protected TextMeshProUGUI Label(int child) => W.Panel.GetChild(child).gameObject.GetComponentInChildren<TextMeshProUGUI>();

    /// <summary>Where the button at that place in the panel has its top left corner.</summary>
    protected (double, double) At(int child)
    {
        var rect = (UnityEngine.RectTransform)W.Panel.GetChild(child);
        return (Math.Round(rect.anchoredPosition.x, 4), Math.Round(rect.anchoredPosition.y, 4));
    }

    protected string LogOf(Action action)
    {
        int start = Log.GetStringBuilder().Length;
        action();
        return Log.ToString()[start..];
    }

    public void Dispose() => _putBack.ForEach(putBack => putBack());
}
