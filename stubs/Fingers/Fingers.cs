// Stand-in for Fingers - Touch Gestures (DigitalRubyShared): a small working gesture library, not the real package.
// Only the members that src/ uses. FingersScript (a scene object) reads UnityEngine.Input touches every frame
// and feeds them to its tap, pan and scale gestures, which raise StateUpdated on Began, Executing and Ended.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState { Possible, Began, Executing, Ended, Failed }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    // One touch as the gestures see it in a frame: Began on its first frame, Ended on its last.
    internal struct GestureTouch
    {
        public int Id;
        public float X;
        public float Y;
        public bool Began;
        public bool Ended;
    }

    public abstract class GestureRecognizer
    {
        public GestureRecognizerState State { get; private set; } = GestureRecognizerState.Possible;
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        // Average touch position in screen pixels, and its change since the last update.
        public float FocusX { get; protected set; }
        public float FocusY { get; protected set; }
        public float DeltaX { get; protected set; }
        public float DeltaY { get; protected set; }

        internal abstract void ProcessTouches(List<GestureTouch> touches);

        // Began, Executing and Ended are reported; after Ended the gesture is Possible again.
        protected void SetState(GestureRecognizerState state)
        {
            State = state;
            if (state == GestureRecognizerState.Began || state == GestureRecognizerState.Executing || state == GestureRecognizerState.Ended)
            {
                StateUpdated?.Invoke(this);
            }
            if (state == GestureRecognizerState.Ended)
            {
                State = GestureRecognizerState.Possible;
            }
        }

        protected static float InchesToPixels(float inches)
        {
            float dpi = Screen.dpi > 0f ? Screen.dpi : 200f;
            return inches * dpi;
        }

        internal static List<GestureTouch> Down(List<GestureTouch> touches)
        {
            return touches.FindAll(t => !t.Ended);
        }

        internal static void Average(List<GestureTouch> touches, out float x, out float y)
        {
            x = 0f;
            y = 0f;
            foreach (GestureTouch t in touches)
            {
                x += t.X;
                y += t.Y;
            }
            x /= touches.Count;
            y /= touches.Count;
        }

        // True when the touches are the same fingers as last time; remembers them.
        internal static bool SameFingers(List<GestureTouch> touches, List<int> ids)
        {
            bool same = touches.Count == ids.Count && touches.TrueForAll(t => ids.Contains(t.Id));
            ids.Clear();
            touches.ForEach(t => ids.Add(t.Id));
            return same;
        }

        protected static float Distance(float x, float y)
        {
            return MathF.Sqrt(x * x + y * y);
        }
    }

    // One finger pressed and released without moving past ThresholdUnits: Ended at the release point.
    public class TapGestureRecognizer : GestureRecognizer
    {
        public float ThresholdUnits { get; set; } = 0.35f;

        private bool tracking;
        private bool failed;
        private float startX;
        private float startY;

        internal override void ProcessTouches(List<GestureTouch> touches)
        {
            if (touches.Count == 0)
            {
                return;
            }
            if (!tracking)
            {
                // only a press that starts from no touches at all
                if (!touches.TrueForAll(t => t.Began))
                {
                    return;
                }
                tracking = true;
                failed = false;
                Average(touches, out startX, out startY);
            }
            float x;
            float y;
            Average(touches, out x, out y);
            if (touches.Count > 1 || Distance(x - startX, y - startY) > InchesToPixels(ThresholdUnits))
            {
                failed = true;
            }
            if (Down(touches).Count > 0)
            {
                return;
            }
            tracking = false;
            if (failed)
            {
                return;
            }
            FocusX = x;
            FocusY = y;
            DeltaX = 0f;
            DeltaY = 0f;
            SetState(GestureRecognizerState.Ended);
        }
    }

    // One or more fingers moved past ThresholdUnits: Began, then Executing on each move, Ended when they lift.
    public class PanGestureRecognizer : GestureRecognizer
    {
        public int MinimumNumberOfTouchesToTrack { get; set; } = 1;
        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;
        public float ThresholdUnits { get; set; } = 0.2f;

        private readonly List<int> fingers = new List<int>();
        private bool tracking;
        private bool waitForLift;
        private float startX;
        private float startY;

        internal override void ProcessTouches(List<GestureTouch> touches)
        {
            List<GestureTouch> down = Down(touches);
            bool running = State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing;
            if (down.Count == 0 || down.Count < MinimumNumberOfTouchesToTrack || down.Count > MaximumNumberOfTouchesToTrack)
            {
                if (running)
                {
                    DeltaX = 0f;
                    DeltaY = 0f;
                    SetState(GestureRecognizerState.Ended);
                    // too many fingers: wait until all are up before panning again
                    waitForLift = down.Count > 0;
                }
                tracking = false;
                fingers.Clear();
                if (down.Count == 0)
                {
                    waitForLift = false;
                }
                return;
            }
            if (waitForLift)
            {
                return;
            }
            float x;
            float y;
            Average(down, out x, out y);
            if (!SameFingers(down, fingers) || !tracking)
            {
                // a finger came or went: the focus jumps, which is not a move
                if (!tracking)
                {
                    startX = x;
                    startY = y;
                }
                else if (State == GestureRecognizerState.Possible)
                {
                    startX += x - FocusX;
                    startY += y - FocusY;
                }
                tracking = true;
                FocusX = x;
                FocusY = y;
                DeltaX = 0f;
                DeltaY = 0f;
                return;
            }
            DeltaX = x - FocusX;
            DeltaY = y - FocusY;
            FocusX = x;
            FocusY = y;
            if (State == GestureRecognizerState.Possible)
            {
                if (Distance(x - startX, y - startY) >= InchesToPixels(ThresholdUnits))
                {
                    SetState(GestureRecognizerState.Began);
                }
            }
            else if (DeltaX != 0f || DeltaY != 0f)
            {
                SetState(GestureRecognizerState.Executing);
            }
        }
    }

    // Two fingers: Began once their distance has changed by more than ScaleThresholdPercent, then Executing
    // on each move with ScaleMultiplier = distance / previous distance, Ended when a finger lifts.
    public class ScaleGestureRecognizer : GestureRecognizer
    {
        public float ScaleMultiplier { get; private set; } = 1f;
        public float ScaleThresholdPercent { get; set; } = 0.15f;
        public float ZoomSpeed { get; set; } = 3f;

        private readonly List<int> fingers = new List<int>();
        private bool tracking;
        private float startDistance;
        private float previousDistance;

        internal override void ProcessTouches(List<GestureTouch> touches)
        {
            List<GestureTouch> down = Down(touches);
            if (down.Count != 2)
            {
                ScaleMultiplier = 1f;
                if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
                {
                    DeltaX = 0f;
                    DeltaY = 0f;
                    SetState(GestureRecognizerState.Ended);
                }
                tracking = false;
                fingers.Clear();
                return;
            }
            float x;
            float y;
            Average(down, out x, out y);
            float distance = Distance(down[0].X - down[1].X, down[0].Y - down[1].Y);
            if (!SameFingers(down, fingers) || !tracking)
            {
                tracking = true;
                startDistance = distance;
                previousDistance = distance;
                ScaleMultiplier = 1f;
                FocusX = x;
                FocusY = y;
                DeltaX = 0f;
                DeltaY = 0f;
                return;
            }
            DeltaX = x - FocusX;
            DeltaY = y - FocusY;
            FocusX = x;
            FocusY = y;
            if (State == GestureRecognizerState.Possible)
            {
                ScaleMultiplier = 1f;
                if (startDistance > 0f && MathF.Abs(distance - startDistance) / startDistance > ScaleThresholdPercent)
                {
                    previousDistance = distance;
                    SetState(GestureRecognizerState.Began);
                }
                return;
            }
            bool moved = distance != previousDistance || DeltaX != 0f || DeltaY != 0f;
            ScaleMultiplier = previousDistance > 0f && distance > 0f ? distance / previousDistance : 1f;
            previousDistance = distance;
            if (moved)
            {
                SetState(GestureRecognizerState.Executing);
            }
        }
    }

    // The scene object that reads the touches each frame and drives the gestures added to it.
    public class FingersScript : MonoBehaviour
    {
        private static FingersScript instance;

        // The live one: set in Awake; found again if that one was destroyed.
        public static FingersScript Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<FingersScript>();
                }
                return instance;
            }
        }

        // Kept only: the engine's mouse follows the first touch, so touches are all there is.
        public bool TreatMousePointerAsFinger { get; set; } = true;

        // Asked each frame that has touches (with no object: there is no UI raycast); true ignores that frame's touches.
        public Func<GameObject, bool?> CaptureGestureHandler;

        private readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();
        // Fingers down as of the last frame that was handed to the gestures, and where they were.
        private readonly Dictionary<int, Vector2> known = new Dictionary<int, Vector2>();

        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || gestures.Contains(gesture))
            {
                return false;
            }
            gestures.Add(gesture);
            return true;
        }

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            Touch[] touches = Input.touches;
            if (touches.Length == 0 && known.Count == 0)
            {
                return;
            }
            if (touches.Length > 0 && CaptureGestureHandler != null && CaptureGestureHandler(null) == true)
            {
                return;
            }
            List<GestureTouch> frame = new List<GestureTouch>();
            HashSet<int> seen = new HashSet<int>();
            foreach (Touch touch in touches)
            {
                bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                bool isKnown = known.ContainsKey(touch.fingerId);
                if (ended && !isKnown)
                {
                    // an ended touch still listed after its last frame
                    continue;
                }
                seen.Add(touch.fingerId);
                frame.Add(new GestureTouch { Id = touch.fingerId, X = touch.position.x, Y = touch.position.y, Began = !isKnown, Ended = ended });
            }
            // fingers that vanished without an Ended phase end where they were last seen
            foreach (KeyValuePair<int, Vector2> pair in known)
            {
                if (!seen.Contains(pair.Key))
                {
                    frame.Add(new GestureTouch { Id = pair.Key, X = pair.Value.x, Y = pair.Value.y, Ended = true });
                }
            }
            known.Clear();
            foreach (GestureTouch t in frame)
            {
                if (!t.Ended)
                {
                    known[t.Id] = new Vector2(t.X, t.Y);
                }
            }
            foreach (GestureRecognizer gesture in gestures.ToArray())
            {
                gesture.ProcessTouches(frame);
            }
        }
    }
}
