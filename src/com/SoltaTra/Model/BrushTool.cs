/*
 * Defines serializable brush and stroke data, where a stroke pairs one brush with a list of
 * segments. The Serializable wrappers copy Unity Color and Vector2 into plain float fields.
 * Implicit conversions both ways let callers assign Unity values directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace com.SoltaTra.Model
{
    [Serializable]
    public class BrushTool
    {
        public float width=20;
        public float hardness = 80;
        /// <summary>
        /// The implicit conversion builds a new SerializableColor here, so each BrushTool gets its
        /// own colour object.
        /// </summary>
        public SerializableColor Color = UnityEngine.Color.white;
    }

    [Serializable]
    public class StrokeSegment
    {
        public SerializableVector2 Start, End;
    }

    [Serializable]
    public class Stroke
    {
        public BrushTool Brush; public List<StrokeSegment> Segments;
    }

    [Serializable]
    public class SerializableColor
    {
        public float r, g, b, a;
        public SerializableColor(Color c) { r = c.r; g = c.g; b = c.b; a = c.a; }
        public static implicit operator SerializableColor(Color color) { return new SerializableColor(color); }
        public static implicit operator Color(SerializableColor c) { return new Color(c.r, c.g, c.b, c.a); }
    }

    [Serializable]
    public class SerializableVector2
    {
        public float x, y;
        public SerializableVector2(Vector2 vector) { x = vector.x; y = vector.y; }
        public static implicit operator SerializableVector2(Vector2 vector) { return new SerializableVector2(vector); }
        public static implicit operator Vector2(SerializableVector2 v) { return new Vector2(v.x, v.y); }
    }
}
