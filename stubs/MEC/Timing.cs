// Stand-in for MEC (MovementEffects.Timing): coroutines of type IEnumerator<float> that run on the stand-in engine's
// frame loop (StandIn.EachFrame), tied to no object. A coroutine's first step runs at once; each value it yields is the
// Timing.LocalTime to wait for (WaitForSeconds gives now + seconds; 0 or a past time waits one frame).
// KillCoroutine stops the coroutine that is that very enumerator.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        sealed class Running { public IEnumerator<float> routine; public float until; public int frame; }

        static readonly List<Running> running = new List<Running>();
        static bool hooked;

        public static float LocalTime => Time.time;

        public static float WaitForSeconds(float waitTime) => LocalTime + waitTime;

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null) return null;
            if (!hooked)
            {
                hooked = true;
                StandIn.EachFrame += Advance;
                StandIn.Resetting += running.Clear;
            }
            var r = new Running { routine = coroutine };
            running.Add(r);
            Step(r);
            return coroutine;
        }

        public static bool KillCoroutine(IEnumerator<float> coroutine) => running.RemoveAll(r => ReferenceEquals(r.routine, coroutine)) > 0;

        static void Advance()
        {
            foreach (var r in running.ToArray())
                if (running.Contains(r) && LocalTime >= r.until && Time.frameCount > r.frame) Step(r);
        }

        static void Step(Running r)
        {
            bool more;
            try { more = r.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { running.Remove(r); return; }
            r.until = r.routine.Current;
            r.frame = Time.frameCount;
        }
    }
}
