// The player's host part: starts a scene, runs frames at a fixed step and carries out the commands of one line
// each (wait, tap, tapat, drag, pinch, key, hold, release, click, type, call, scene, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DigitalRuby.FastLineRenderer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LineArtPlayer
{
    /// <summary>
    /// Drives the player one text command at a time. Every input is fed through Input.SetTouches or
    /// the key calls, followed by one or more Engine.Step calls, so its effect shows up in the
    /// frames that follow.
    /// </summary>
    public static class Host
    {
        // A fresh launch: the engine, and the statics of the game and the service stand-ins, as a new process has them.
        public static void Launch(string scene, string dataPath, string prefsFile)
        {
            // The order matters: the engine and the statics are cleared first, then the paths are
            // set, then the prefs are read, and the scene builder is installed before the first
            // LoadScene needs it.
            Engine.Reset();
            ResetStatics(typeof(DataBase).Assembly.GetTypes());
            // In Engine's assembly, types without a namespace, DG.Tweening types and UnityEngine
            // types are left alone. UnityEngine.Purchasing is the one UnityEngine namespace that
            // is reset.
            ResetStatics(typeof(Engine).Assembly.GetTypes().Where(t => t.Namespace != null && t.Namespace != "DG.Tweening" && (!t.Namespace.StartsWith("UnityEngine") || t.Namespace == "UnityEngine.Purchasing")));
            Application.dataPath = dataPath;
            // Set before PlayerPrefs.Load so the load reads the given file.
            PlayerPrefs.filePath = prefsFile;
            PlayerPrefs.Load();
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene(scene);
        }

        // References and flags back to null and false; numbers are the scripts' constants (DrawLineBtn.myColliderSize).
        private static void ResetStatics(IEnumerable<Type> types)
        {
            foreach (Type type in types)
            {
                // Open generic types are skipped because their static fields cannot be set through
                // reflection.
                if (type.ContainsGenericParameters) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Constants and readonly fields are skipped. Value types other than bool are
                    // skipped too, so a static int or Vector3 keeps its current value, a static
                    // bool becomes false and a static reference becomes null. DeclaredOnly visits
                    // each field once, under the type that declares it.
                    if (field.IsLiteral || field.IsInitOnly || (field.FieldType.IsValueType && field.FieldType != typeof(bool))) continue;
                    field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
                }
            }
        }

        // the folder that holds src/LineArt.csproj, above the working folder or above the program
        public static string RepoRoot()
        {
            // Tries the working folder first and then the program's folder, walking up each
            // through its parents until Parent is null. When neither holds src/LineArt.csproj, the
            // result is the working folder.
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "src", "LineArt.csproj"))) return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        public static void Wait(float seconds)
        {
            // Rounds the time to whole frames. With a FrameTime of 0.02, a wait of 0.5 gives 25
            // steps. Zero or negative time gives no step, and so does a time under half a frame.
            int frames = (int)Math.Round(seconds / Engine.FrameTime);
            for (int i = 0; i < frames; i++) Engine.Step();
        }

        // Runs one command line; false when it asks to quit.
        public static bool Run(string line)
        {
            // Splitting drops empty entries, so repeated spaces between words do not shift the
            // argument positions. Arguments are read by position from w[1] onwards.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing and are not echoed.
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            Console.WriteLine("> " + line.Trim());
            switch (w[0])
            {
                case "wait": Wait(F(w[1])); break;
                case "tap": Tap(new Vector2(F(w[1]), F(w[2]))); break;
                // Turns a world point at z 0 into a screen point through Camera.main, then taps
                // there like tap does.
                case "tapat": Tap(Camera.main.WorldToScreenPoint(new Vector3(F(w[1]), F(w[2]), 0f))); break;
                case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
                case "pinch": Pinch(new Vector2(F(w[1]), F(w[2])), F(w[3])); break;
                // The press is followed by one step so that it is seen in a frame. hold and
                // release take no step and take effect at the next one.
                case "key": Input.PressKey(Key(w[1])); Engine.Step(); break;
                case "hold": Input.HoldKey(Key(w[1]), true); break;
                case "release": Input.HoldKey(Key(w[1]), false); break;
                case "click": Click(w[1]); break;
                // The text is everything after the object name and one space, with its inner
                // spaces kept. "type KeyInput hello world" gives "hello world". With no text after
                // the name, the field is emptied.
                case "type": Find(w[1]).GetComponent<InputField>().text = w.Length > 2 ? line.Trim().Substring(line.Trim().IndexOf(w[1]) + w[1].Length + 1) : ""; break;
                case "call": Call(w[1], w[2], w.Skip(3).ToArray()); break;
                case "scene": SceneManager.LoadScene(w[1]); Engine.Step(); break;
                case "show": Show(w.Length > 1 ? w[1] : null); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
            return true;
        }

        /// <summary>
        /// Parsed with the invariant culture, so "0.5" means one half whatever the machine's
        /// locale.
        /// </summary>
        private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        /// <summary>
        /// Case-insensitive, so "space" and "Space" both give KeyCode.Space.
        /// </summary>
        private static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

        private static Touch Finger(int id, Vector2 pos, Vector2 delta, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = pos, deltaPosition = delta, phase = phase, tapCount = 1 };
        }

        private static void Tap(Vector2 pos)
        {
            // A tap takes three frames: pressed, lifted, and then one frame with no touches, so no
            // touch carries over into the next command.
            Input.SetTouches(Finger(0, pos, Vector2.zero, TouchPhase.Began));
            Engine.Step();
            Input.SetTouches(Finger(0, pos, Vector2.zero, TouchPhase.Ended));
            Engine.Step();
            Input.SetTouches();
            Engine.Step();
        }

        private static void Drag(Vector2 from, Vector2 to)
        {
            Move(new[] { from }, new[] { to });
        }

        private static void Pinch(Vector2 center, float factor)
        {
            // Two fingers start 100 pixels either side of the centre on the horizontal axis, and
            // their gap is scaled by factor. Centre (400, 300) with factor 2 moves them from 300
            // and 500 to 200 and 600. A factor below 1 pinches in.
            Vector2 gap = new Vector2(100f, 0f);
            Move(new[] { center - gap, center + gap }, new[] { center - gap * factor, center + gap * factor });
        }

        // fingers press at from, move there over ten frames and lift
        private static void Move(Vector2[] from, Vector2[] to)
        {
            const int steps = 10;
            // Finger ids are the array indexes, so a pinch uses fingers 0 and 1.
            Input.SetTouches(from.Select((p, i) => Finger(i, p, Vector2.zero, TouchPhase.Began)).ToArray());
            Engine.Step();
            for (int s = 1; s <= steps; s++)
            {
                // At step s each finger is s/10 of the way to its target, and every Moved frame
                // reports the same delta of one tenth of the distance. The tenth step lands
                // exactly on the target. With the Began, Ended and empty frames, a move lasts 13
                // steps.
                Input.SetTouches(from.Select((p, i) => Finger(i, Vector2.Lerp(p, to[i], s / (float)steps), (to[i] - p) / steps, TouchPhase.Moved)).ToArray());
                Engine.Step();
            }
            Input.SetTouches(to.Select((p, i) => Finger(i, p, Vector2.zero, TouchPhase.Ended)).ToArray());
            Engine.Step();
            Input.SetTouches();
            Engine.Step();
        }

        // NAME, or NAME#k for the k-th object of that name; active objects first
        public static GameObject Find(string name)
        {
            string[] part = name.Split('#');
            // "Dot#2" gives index 1, the second match. A name without # gives the first match.
            int index = part.Length > 1 ? int.Parse(part[1]) - 1 : 0;
            // OrderBy keeps the original order within each group, so active objects come first in
            // Engine.Objects order, followed by inactive ones in the same order.
            List<GameObject> found = Engine.Objects.Where(go => go.name == part[0]).OrderBy(go => go.activeInHierarchy ? 0 : 1).ToList();
            if (index >= found.Count) throw new ArgumentException("no object " + name);
            return found[index];
        }

        private static void Click(string name)
        {
            Button button = Find(name).GetComponent<Button>();
            // Only Button.Press decides the result. A missing Button prints the same "not
            // pressable" line.
            Console.WriteLine(button != null && button.Press() ? "clicked " + name : name + " is not pressable");
        }

        private static void Call(string name, string method, string[] args)
        {
            foreach (Component c in Find(name).GetComponents<Component>())
            {
                // Takes the first public method with that name and argument count, on the first
                // component that has one. Overloads are told apart only by their number of
                // parameters.
                MethodInfo info = c.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (info == null) continue;
                // Enum arguments are parsed by name, and everything else is converted with the
                // invariant culture. "call AdminManager ButtonPositionSetting 2" passes the int 2.
                object[] values = info.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                object result = info.Invoke(c, values);
                if (info.ReturnType != typeof(void)) Console.WriteLine(method + " -> " + (result ?? "null"));
                return;
            }
            Console.WriteLine(name + " has no method " + method);
        }

        // active objects with what they show, then the camera and the coins
        public static void Show(string name)
        {
            // With no name, printing starts from every root object. With a name, it starts from
            // the object that Find picks.
            IEnumerable<GameObject> roots = name != null ? new[] { Find(name) } : Engine.Objects.Where(go => go.transform.parent == null);
            foreach (GameObject root in roots) Print(root, 0);
            Camera cam = Camera.main;
            if (cam != null) Console.WriteLine("camera " + cam.transform.position + " ortho " + Num(cam.orthographicSize));
            if (DataBase.GetInstance != null) Console.WriteLine("coins " + DataBase.GetInstance.Coin);
            // The last GUI label is printed only for a full show, and only while a FrameCount
            // component exists.
            if (name == null && GUI.LastLabel != null && UnityEngine.Object.FindObjectOfType<FrameCount>() != null) Console.WriteLine("gui \"" + GUI.LastLabel + "\"");
        }

        private static void Print(GameObject go, int depth)
        {
            // An inactive object ends the walk, so none of its children are printed, even active
            // ones.
            if (!go.activeInHierarchy) return;
            Console.WriteLine(new string(' ', depth * 2) + Describe(go));
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
        }

        /// <summary>
        /// Up to two decimals, with trailing zeros dropped: 2 prints "2" and 0.333 prints "0.33".
        /// </summary>
        private static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

        public static string Describe(GameObject go)
        {
            List<string> s = new List<string> { go.name };
            // UI objects report their anchored position, and other objects their world position.
            s.Add(go.transform is RectTransform rect ? "at " + rect.anchoredPosition : "at " + go.transform.position);
            if (go.transform.localScale != Vector3.one) s.Add("scale " + go.transform.localScale);
            Text text = go.GetComponent<Text>();
            if (text != null) s.Add("text \"" + text.text + "\"");
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null) s.Add("text \"" + mesh.text + "\"");
            Image image = go.GetComponent<Image>();
            // The colour is listed only when it is not white, and the fill only when it is below
            // 1.
            if (image != null) s.Add("sprite " + (image.sprite == null ? "none" : image.sprite.name) + (image.color != Color.white ? " colour " + image.color : "") + (image.fillAmount < 1f ? " fill " + Num(image.fillAmount) : ""));
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null) s.Add("sprite " + (sr.sprite == null ? "none" : sr.sprite.name) + " colour " + sr.color);
            BoxCollider box = go.GetComponent<BoxCollider>();
            // The collider's size is scaled by the world scale and the z is dropped. A size of (1,
            // 1, 0.2) under a scale of (2, 3, 1) prints (2.0, 3.0).
            if (box != null) s.Add("collider " + (Vector2)Vector3.Scale(box.size, go.transform.lossyScale));
            foreach (AudioSource audio in go.GetComponents<AudioSource>()) s.Add("audio " + (audio.clip == null ? "none" : audio.clip.name) + " volume " + Num(audio.volume));
            Button button = go.GetComponent<Button>();
            // Pressable needs both interactable and enabled.
            if (button != null) s.Add(button.interactable && button.enabled ? "pressable" : "not pressable");
            InputField input = go.GetComponent<InputField>();
            if (input != null) s.Add("input \"" + input.text + "\"");
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null) s.Add("alpha " + Num(group.alpha));
            FastLineRenderer line = go.GetComponent<FastLineRenderer>();
            if (line != null) s.Add("segments " + line.Segments.Count + string.Concat(line.Segments.Select(seg => " [" + (Vector2)seg.Start + "-" + (Vector2)seg.End + " " + seg.Color + "]")));
            return string.Join(" ", s);
        }
    }
}
