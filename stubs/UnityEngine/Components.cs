// Stand-in for the Unity engine (UnityEngine), not the real engine: the built-in components the scripts use.
// Nothing is drawn; the components keep their state so the player can print it. Camera maths is orthographic,
// Physics.Raycast tests axis-aligned BoxColliders along the camera's forward axis.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // the first enabled camera tagged MainCamera
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && go.tag == "MainCamera" && cam.isActiveAndEnabled) return cam;
                }
                return null;
            }
        }

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            // Only orthographic maths, with the camera's rotation ignored and position.z simply
            // added to the camera's z, unlike Unity, which also handles perspective cameras and
            // rotated views.
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * UnitsPerPixel, cam.y + (position.y - Screen.height / 2f) * UnitsPerPixel, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) / UnitsPerPixel + Screen.width / 2f, (position.y - cam.y) / UnitsPerPixel + Screen.height / 2f, position.z - cam.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always points along world forward from 0.3 units in front, whatever the
            // camera's rotation or near clip plane, unlike Unity, which starts it on the near
            // plane along the camera's view.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f)), Vector3.forward);
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public static class Physics
    {
        // The nearest box in front of the origin whose x/y extent (size x scale) holds the ray; zero size is never hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            // The direction argument is ignored and only enabled BoxColliders are tested, as
            // unrotated boxes; Unity casts along the direction against every collider type and
            // does not report a collider that contains the origin, which this stub does.
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in Engine.Objects)
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box == null || !box.enabled || !go.activeInHierarchy) continue;
                Vector3 scale = go.transform.lossyScale;
                Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
                Vector3 center = go.transform.position + Vector3.Scale(box.center, scale);
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                if (half.x == 0f || half.y == 0f) continue;
                if (Math.Abs(origin.x - center.x) > half.x || Math.Abs(origin.y - center.y) > half.y) continue;
                float distance = center.z - half.z - origin.z;
                if (center.z + half.z < origin.z || distance >= best) continue;
                best = distance;
                hitInfo.collider = box;
                hitInfo.point = new Vector3(origin.x, origin.y, Math.Max(origin.z, center.z - half.z));
            }
            return hitInfo.collider != null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextMesh : Component
    {
        public string text = "";
        public TextAnchor anchor;
        public Color color = Color.white;
    }

    // Keeps what it played and at which volume, for the player and the tests.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public readonly List<KeyValuePair<AudioClip, float>> Played = new List<KeyValuePair<AudioClip, float>>();

        public void Play()
        {
            Played.Add(new KeyValuePair<AudioClip, float>(clip, volume));
        }

        public void PlayOneShot(AudioClip oneShot) { Played.Add(new KeyValuePair<AudioClip, float>(oneShot, volume)); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // the last label drawn, for the player to print
        public static string LastLabel;

        public static void Label(Rect position, string text, GUIStyle style) { LastLabel = text; }
    }

    public static class ColorUtility
    {
        private static Dictionary<string, string> named = new Dictionary<string, string>
        {
            { "red", "FF0000" }, { "cyan", "00FFFF" }, { "blue", "0000FF" }, { "darkblue", "0000A0" }, { "lightblue", "ADD8E6" },
            { "purple", "800080" }, { "yellow", "FFFF00" }, { "lime", "00FF00" }, { "fuchsia", "FF00FF" }, { "white", "FFFFFF" },
            { "silver", "C0C0C0" }, { "grey", "808080" }, { "black", "000000" }, { "orange", "FFA500" }, { "brown", "A52A2A" },
            { "maroon", "800000" }, { "green", "008000" }, { "olive", "808000" }, { "navy", "000080" }, { "teal", "008080" },
            { "aqua", "00FFFF" }, { "magenta", "FF00FF" },
        };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color();
            if (string.IsNullOrEmpty(htmlString)) return false;
            string hex;
            if (htmlString[0] == '#') hex = htmlString.Substring(1);
            else if (!named.TryGetValue(htmlString.ToLowerInvariant(), out hex)) return false;
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(ch => new string(ch, 2)));
            if (hex.Length == 6) hex += "FF";
            uint value;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return false;
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// These members are numbered from zero in declaration order, unlike Unity, where many keys
        /// carry their character code (Space is 32, A is 97), so casts between int and KeyCode
        /// differ.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }
}

namespace UnityEngine.Rendering
{
    // Placeholder: src only names this namespace in a using.
    internal static class RenderingPlaceholder
    {
    }
}
