// Builds a scene by name, as the scene file would hold it.
using System;

namespace LineArtPlayer
{
    public static class Scenes
    {
        public static void Build(string name)
        {
            switch (name)
            {
                case "Main": MainScene.Build(); break;
                case "Game": GameScene.Build(); break;
                case "Admin": AdminScene.Build(); break;
                default: throw new ArgumentException("no scene " + name);
            }
        }
    }
}
