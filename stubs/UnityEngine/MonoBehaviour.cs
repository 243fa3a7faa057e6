// A stand-in for the Unity engine's scripts and coroutines, written from what the project's
// scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A script. The frame loop in Host calls its Awake, OnEnable, Start, Update, LateUpdate,
    /// OnGUI, OnDisable and OnDestroy, and steps its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal int guiDepth;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Awake and OnEnable, once, when the object is active.</summary>
        internal void Wake()
        {
            if (awoken || destroyed || !go.activeInHierarchy) return;
            awoken = true;
            Host.Call(this, "Awake");
            if (enabled && !destroyed && go.activeInHierarchy) Host.Call(this, "OnEnable");
        }

        internal void Disable()
        {
            if (awoken && enabled) Host.Call(this, "OnDisable");
            StopAllCoroutines();
        }

        internal override void Teardown()
        {
            if (awoken && !destroyed) Host.Call(this, "OnDestroy");
            StopAllCoroutines();
            destroyed = true;
        }

        /// <summary>Runs the routine to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        /// <summary>Starts the named method (given value, if it takes one) as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var method = Host.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            var c = new Coroutine { routine = routine, owner = this, methodName = methodName };
            coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>Stops the coroutines started by this name.</summary>
        public void StopCoroutine(string methodName)
        {
            coroutines.FindAll(c => c.methodName == methodName).ForEach(c => c.Stop());
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }
    }

    /// <summary>
    /// Base of the values a coroutine may yield to wait.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits for scaled (simulated) time to pass.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A yield value that holds its coroutine while keepWaiting is true (WWW is one).
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// A running coroutine: stepped once per frame once what it yielded is over. A yielded
    /// IEnumerator runs as a coroutine of its own that this one waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        object waitFor;
        int waitFrame;
        float waitUntil;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (done || Time.frameCount <= waitFrame) return false;
            if (waitFor is WaitForSeconds) return Time.time >= waitUntil;
            if (waitFor is CustomYieldInstruction y) return !y.keepWaiting;
            return !(waitFor is Coroutine c) || c.done;
        }

        internal void Step()
        {
            bool more = false;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Host.LogException(e);
            }
            if (!more)
            {
                Stop();
                return;
            }
            waitFor = routine.Current;
            waitFrame = Time.frameCount;
            if (waitFor is WaitForSeconds w) waitUntil = Time.time + w.seconds;
            else if (waitFor is IEnumerator nested) waitFor = owner.StartCoroutine(nested);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
