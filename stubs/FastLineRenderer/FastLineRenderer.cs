// Stand-in for Fast Line Renderer (DigitalRuby.FastLineRenderer): a line renderer, not rebuilt.
// Nothing is drawn: the renderer keeps the segments added since Reset (start, end, colour) in
// Segments, for the player to print. A segment added with a life time (LifeTime.z > 0) drops out of
// Segments once Time.timeSinceLevelLoad passes its creation time (LifeTime.x, which
// AddCreationTimeSeconds moves on) plus LifeTime.z; other segments stay until Reset.
// Only the members that src/ (DrawLineManager.cs, LineManager.cs) uses, plus Segments for the host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
    public enum FastLineRendererLineJoin
    {
        None
    }

    public class FastLineRendererProperties
    {
        public Vector3 Start;
        public Vector3 End;
        public Color Color = Color.white;
        public float Radius = 4.0f;
        public FastLineRendererLineJoin LineJoin;

        // x = creation time (seconds since the level loaded), z = seconds the line lives after it (0 = for ever).
        public Vector4 LifeTime;

        public void AddCreationTimeSeconds(float seconds)
        {
            LifeTime.x += seconds;
        }
    }

    public class FastLineRenderer : MonoBehaviour
    {
        // One drawn segment, as it was when added.
        public class Segment
        {
            internal Segment(Vector3 start, Vector3 end, Color color, float expiresAt)
            {
                Start = start;
                End = end;
                Color = color;
                ExpiresAt = expiresAt;
            }

            public Vector3 Start { get; private set; }
            public Vector3 End { get; private set; }
            public Color Color { get; private set; }

            // Time.timeSinceLevelLoad after which the segment is gone; infinity for a lasting one.
            public float ExpiresAt { get; private set; }
        }

        private List<Segment> segments;

        // Host-only (not in the real package): the segments drawn now, without the expired ones.
        public IReadOnlyList<Segment> Segments
        {
            get
            {
                List<Segment> list = SegmentList();
                float now = Time.timeSinceLevelLoad;
                list.RemoveAll(segment => now > segment.ExpiresAt);
                return list;
            }
        }

        // A new list, so that a copy made by Instantiate never shares the original's.
        public void Reset()
        {
            segments = new List<Segment>();
        }

        public void AddLine(FastLineRendererProperties props, bool startCap, bool endCap)
        {
            float expiresAt = props.LifeTime.z > 0f ? props.LifeTime.x + props.LifeTime.z : float.PositiveInfinity;
            SegmentList().Add(new Segment(props.Start, props.End, props.Color, expiresAt));
        }

        // Adds a segment from each point to the next, calling the callback just before each one is added
        // (as the real package does: DrawLineManager's animation pieces then all expire together).
        public void AddLine(FastLineRendererProperties props, IEnumerable<Vector3> points,
            Action<FastLineRendererProperties> callback, bool startCap, bool endCap)
        {
            bool first = true;
            foreach (Vector3 point in points)
            {
                if (!first)
                {
                    props.End = point;
                    if (callback != null)
                    {
                        callback(props);
                    }
                    AddLine(props, startCap, endCap);
                }
                props.Start = point;
                first = false;
            }
        }

        // The real renderer uploads its mesh here; nothing to do.
        public void Apply()
        {
        }

        private List<Segment> SegmentList()
        {
            if (segments == null)
            {
                segments = new List<Segment>();
            }
            return segments;
        }
    }
}
