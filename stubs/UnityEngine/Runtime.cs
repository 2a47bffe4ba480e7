// Stand-in for the Unity engine (UnityEngine), not the real engine: time, input fed by the player, screen,
// application, log, PlayerPrefs (in memory, saved to the player's file), Resources read from dataPath/Resources,
// and scene loading handed to the player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double Now;

        public static float deltaTime { get; private set; }
        public static float time { get { return (float)Now; } }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            Now += dt;
            timeSinceLevelLoad += dt;
        }

        internal static void Reset()
        {
            Now = 0;
            deltaTime = 0f;
            timeSinceLevelLoad = 0f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        private static Touch[] current = new Touch[0];
        private static Vector3 mouse;
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Touch GetTouch(int index) { return current[index]; }
        // the mouse follows the first touch
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }

        // Host: the touches seen from the next frame on, until set again.
        public static void SetTouches(params Touch[] touches)
        {
            current = touches;
            if (touches.Length > 0) mouse = touches[0].position;
        }

        // Host: a key pressed for one frame.
        public static void PressKey(KeyCode key) { down.Add(key); }

        // Host: a key held down or released.
        public static void HoldKey(KeyCode key, bool isHeld)
        {
            if (isHeld) held.Add(key);
            else held.Remove(key);
        }

        internal static void EndFrame() { down.Clear(); }

        internal static void Reset()
        {
            current = new Touch[0];
            mouse = Vector3.zero;
            down.Clear();
            held.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280 by 720 at 320 dpi here. Unity reports the real display.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 320f; } }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Russian, Spanish, Unknown }

    public static class Application
    {
        public static string dataPath = "src";
        public static SystemLanguage systemLanguage = OsLanguage();

        /// <summary>
        /// Always Android in this stub, whichever machine runs it.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>
        /// Only logs the address, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        // the machine's language (LANG), as a device reports its own
        internal static SystemLanguage OsLanguage()
        {
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "ko": return SystemLanguage.Korean;
                case "ja": return SystemLanguage.Japanese;
                case "de": return SystemLanguage.German;
                case "fr": return SystemLanguage.French;
                case "es": return SystemLanguage.Spanish;
                case "ru": return SystemLanguage.Russian;
                case "zh": return SystemLanguage.Chinese;
                // Any other language gives English here. Unity reports that language, or Unknown.
                default: return SystemLanguage.English;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class PlayerPrefs
    {
        // Host: the file Save() writes and Load() reads; null keeps the prefs in memory only.
        public static string filePath;
        private static Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        // one line a key: key, type and value separated by tabs
        public static void Save()
        {
            if (filePath == null) return;
            File.WriteAllLines(filePath, values.Select(p => p.Key + "\t" + (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }

        // Host: reads the prefs saved by an earlier run.
        public static void Load()
        {
            values.Clear();
            if (filePath == null || !File.Exists(filePath)) return;
            foreach (string line in File.ReadAllLines(filePath))
            {
                string[] part = line.Split('\t');
                if (part.Length < 3) continue;
                if (part[1] == "int") values[part[0]] = int.Parse(part[2], CultureInfo.InvariantCulture);
                else if (part[1] == "float") values[part[0]] = float.Parse(part[2], CultureInfo.InvariantCulture);
                else values[part[0]] = string.Join("\t", part.Skip(2));
            }
        }
    }

    public static class Resources
    {
        private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        // TextAsset from .xml/.txt, Sprite from .png (the picture itself is not read); null when missing.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            if (systemTypeInstance == typeof(TextAsset))
            {
                // Only .xml and .txt files are looked for. Unity also loads text assets from other
                // extensions such as .json, .bytes and .csv.
                foreach (string ext in new[] { ".xml", ".txt" })
                {
                    // Each call builds a new TextAsset, unlike Unity, which returns the same
                    // loaded asset on later calls.
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            if (systemTypeInstance == typeof(Sprite) && File.Exists(file + ".png"))
            {
                string full = Path.GetFullPath(file);
                if (!sprites.TryGetValue(full, out Sprite sprite)) sprites[full] = sprite = new Sprite { name = Path.GetFileName(path) };
                return sprite;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect and pivot are ignored here. Unity uses them to cut the sprite from the texture
            // and place it.
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is built by the player at the end of the frame, as Unity does.
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
