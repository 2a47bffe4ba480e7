// Runs the player's commands in-process, as `dotnet run --project player` would, and returns what it printed.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LineArtPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time (see the assembly attribute), since Host, PlayerPrefs, Camera.main and
/// Console.Out are shared by every run.
/// </summary>
public static class Play
{
    // src/ of this checkout, as the test project was built from it
    public static string Source
    {
        get
        {
            // RepoRoot is written into the test assembly's metadata when it is built.
            string root = typeof(Play).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
            return Path.GetFullPath(Path.Combine(root, "src"));
        }
    }

    // A fresh launch of scene, then the commands (one a line); prefs saved to the file as the player does on exit.
    public static string Run(string scene, string commands, string prefs = null, string data = null)
    {
        return Capture(() =>
        {
            // Without data, runs read src directly, so any run that saves must pass a CopyData
            // directory.
            Host.Launch(scene, data ?? Source, prefs);
            RunLines(commands);
        });
    }

    // More commands in the running session.
    public static string More(string commands)
    {
        return Capture(() => RunLines(commands));
    }

    // A copy of src/Resources for a run that writes data (the editor saves into dataPath).
    public static string CopyData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "lineart-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(Path.Combine(Source, "Resources"), "*", SearchOption.AllDirectories))
        {
            // The path relative to Source keeps "Resources/..." so the copy has the layout Stages
            // and the player expect.
            string target = Path.Combine(dir, Path.GetRelativePath(Source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        return dir;
    }

    private static void RunLines(string commands)
    {
        foreach (string line in commands.Split('\n'))
        {
            // A false return stops the remaining lines, but the prefs are still saved.
            if (!Host.Run(line)) break;
        }
        // Saved after every batch, so the prefs file always matches the session for the next Run.
        PlayerPrefs.Save();
    }

    private static string Capture(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Restored even when the action throws, so later output is not captured into a dead
            // writer.
            Console.SetOut(old);
        }
        return output.ToString();
    }
}
