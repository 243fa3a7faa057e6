// A stand-in for the Unity engine's Transform, written from what the project's scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of a GameObject, relative to its parent; enumerates its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentField;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentField; } set { SetParent(value, true); } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>A child by name, or by a "a/b" path of names; inactive children count.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        /// <summary>
        /// Internal in this stub, so the project's scripts cannot call it, while Unity's
        /// SetParent(Transform, bool) is public.
        /// </summary>
        internal void SetParent(Transform value, bool worldPositionStays)
        {
            if (value == parentField) return;
            var position = this.position;
            var rotation = this.rotation;
            var scale = lossyScale;
            Host.ChangeActivation(gameObject, () =>
            {
                Unlink();
                parentField = value;
                if (value != null) value.children.Add(this);
            });
            if (!worldPositionStays) return;
            this.position = position;
            this.rotation = rotation;
            localScale = value == null ? scale : Divide(scale, value.lossyScale);
        }

        internal void Unlink()
        {
            if (parentField != null) parentField.children.Remove(this);
            parentField = null;
        }

        /// <summary>
        /// Internal in this stub, while Unity's lossyScale is a public read-only property.
        /// </summary>
        internal Vector3 lossyScale { get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.position + parentField.rotation * Vector3.Scale(parentField.lossyScale, localPosition); }
            set { localPosition = parentField == null ? value : Divide(Quaternion.Inverse(parentField.rotation) * (value - parentField.position), parentField.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public void LookAt(Vector3 worldPosition)
        {
            var forward = worldPosition - position;
            if (forward != Vector3.zero) rotation = Quaternion.LookRotation(forward);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
