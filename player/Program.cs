// The LineArt player: builds the Main, Game or Admin scene as Unity would, then reads commands from stdin.
// Usage: dotnet run --project player -- SCENE [--prefs FILE] [--data DIR]
using System;
using System.IO;
using UnityEngine;

namespace LineArtPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Main";
            string prefs = null;
            string data = Path.Combine(Host.RepoRoot(), "src");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs") prefs = Path.GetFullPath(args[++i]);
                else if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
                else scene = args[i];
            }
            Host.Launch(scene, data, prefs);
            string line;
            while ((line = Console.ReadLine()) != null && Host.Run(line))
            {
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
