// A stand-in for the Unity engine's 3D parts (Camera, Physics, Collider, Renderer, Material,
// Shader, Animation), written from what the project's scripts call. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera looking along +z, centred on its transform; the screen's height spans
    /// 2 * orthographicSize world units.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float PixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * PixelsPerUnit, Screen.height / 2f + (position.y - c.y) * PixelsPerUnit, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / PixelsPerUnit, c.y + (position.y - Screen.height / 2f) / PixelsPerUnit, c.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray { origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), direction = Vector3.forward };
        }
    }

    /// <summary>
    /// A half-line from origin along direction.
    /// </summary>
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
    }

    /// <summary>
    /// Where a ray met a collider.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    /// <summary>
    /// Ray tests against the enabled BoxColliders of active objects, as boxes along the axes.
    /// </summary>
    public static class Physics
    {
        /// <summary>The nearest box the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (BoxCollider box in Object.FindAll(typeof(BoxCollider)))
            {
                if (!box.enabled) continue;
                var scale = box.transform.lossyScale;
                var centre = box.transform.position + Vector3.Scale(box.center, scale);
                var half = Vector3.Scale(box.size, scale) / 2;
                float enter = 0, exit = nearest;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = Axis(ray.origin, axis) - Axis(centre, axis), d = Axis(ray.direction, axis), h = Math.Abs(Axis(half, axis));
                    if (d == 0)
                    {
                        if (Math.Abs(o) > h) exit = -1;
                        continue;
                    }
                    enter = Math.Max(enter, Math.Min((-h - o) / d, (h - o) / d));
                    exit = Math.Min(exit, Math.Max((-h - o) / d, (h - o) / d));
                }
                if (enter > exit) continue;
                nearest = enter;
                hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * enter };
            }
            return hitInfo.collider != null;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Once a frame: a box that starts to overlap a trigger box sends OnTriggerEnter to the
        /// scripts of both.
        /// </summary>
        internal static void Simulate()
        {
            var boxes = Object.FindAll(typeof(BoxCollider)).Cast<BoxCollider>().Where(b => b.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in boxes.Where(b => b.isTrigger))
            {
                foreach (var b in boxes)
                {
                    if (a != b && !(b.isTrigger && b.GetInstanceID() < a.GetInstanceID()) && Overlap(a, b)) now.Add((a, b));
                }
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                Send(pair.Item1, pair.Item2);
                Send(pair.Item2, pair.Item1);
            }
            touching = now;
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 ca = a.transform.position + Vector3.Scale(a.center, a.transform.lossyScale), cb = b.transform.position + Vector3.Scale(b.center, b.transform.lossyScale);
            Vector3 ha = Vector3.Scale(a.size, a.transform.lossyScale) / 2, hb = Vector3.Scale(b.size, b.transform.lossyScale) / 2;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(Axis(ca, axis) - Axis(cb, axis)) > Math.Abs(Axis(ha, axis)) + Math.Abs(Axis(hb, axis))) return false;
            }
            return true;
        }

        static void Send(Collider to, Collider other)
        {
            foreach (var m in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (m.enabled && to.gameObject.activeInHierarchy) Host.Call(m, "OnTriggerEnter", other);
            }
        }
    }

    /// <summary>
    /// A shape that rays can hit.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    /// <summary>
    /// A box of size around center, in the local space of its transform.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    /// <summary>
    /// Draws its object with materials; the first use gives this renderer copies of its own.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = { new Material() };
        Renderer owner;

        public Material[] materials
        {
            get
            {
                if (owner != this) shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m));
                owner = this;
                return shared;
            }
            set
            {
                shared = value;
                owner = this;
            }
        }

        public Material material { get { return materials[0]; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Colour, texture and shader of a surface.
    /// </summary>
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            shader = source.shader;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
        }
    }

    /// <summary>
    /// A shader, known by name only.
    /// </summary>
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>
    /// A clip of an Animation as played.
    /// </summary>
    public class AnimationState
    {
        public string name;
        public float length;

        public static implicit operator bool(AnimationState state) { return state != null; }
    }

    /// <summary>
    /// Named clips, as a scene's animation holds them (none are loaded here); PlayQueued gives a
    /// clip's state, or null for an unknown name.
    /// </summary>
    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public int GetClipCount() { return states.Count; }

        public AnimationState PlayQueued(string animation) { return states.Find(s => s.name == animation); }
    }
}
