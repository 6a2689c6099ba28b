// Stand-in engine internals (not Unity API): the frame loop. One Step is one frame: Start for new behaviours,
// FixedUpdate, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, due Destroys, then a requested scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
    internal static class Loop
    {
        sealed class Invocation { public MonoBehaviour mb; public string method; public float at, rate; }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        internal static int pendingWeb;     // WWW requests in flight: frames then keep pace with real time
        internal static bool quitSent;

        internal static void Clear() { coroutines.Clear(); invokes.Clear(); quitSent = false; }

        #region coroutines
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Engine.Log(ex); Finish(co); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.frame = Time.frameCount;
                if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        enum Phase { Update, EndOfFrame }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.until && Time.frameCount > co.frame;
                case Coroutine c: return phase == Phase.Update && c.done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update && Time.frameCount > co.frame;
            }
        }

        static void Resume(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && !co.owner.destroyed && Ready(co, phase)) Advance(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine, string method)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && (co == null && routine == null && method == null || c == co || c.routine == routine && routine != null || c.method == method && method != null))
                    Finish(c);
        }
        #endregion

        #region invoke
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float rate) =>
            invokes.Add(new Invocation { mb = mb, method = method, at = Time.time + delay, rate = rate });

        internal static void CancelInvoke(MonoBehaviour mb, string method) =>
            invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour mb, string method) =>
            invokes.Any(i => i.mb == (object)mb && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                if (inv.rate < 0) invokes.Remove(inv);
                else inv.at = inv.rate > 0 ? inv.at + inv.rate : Time.time + 1e-6f;
                if (Engine.Method(inv.mb.GetType(), inv.method) == null)
                    Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called.");
                else Engine.Call(inv.mb, inv.method);
            }
        }
        #endregion

        #region frame
        static void Each(string message, bool startedOnly)
        {
            foreach (var mb in Engine.behaviours.ToArray())
                if (mb.enableSent && !mb.destroyed && (mb.started || !startedOnly)) Engine.Call(mb, message);
        }

        static void StartNew()
        {
            for (int round = 0; round < 8; round++)
            {
                var fresh = Engine.behaviours.Where(mb => mb.enableSent && !mb.started && !mb.destroyed).ToList();
                if (fresh.Count == 0) return;
                foreach (var mb in fresh)
                {
                    if (mb.started || !mb.enableSent || mb.destroyed) continue;
                    mb.started = true;
                    if (Engine.Call(mb, "Start") is IEnumerator r) Start(mb, r, "Start");
                }
            }
        }

        /// <summary>
        /// Frame time comes from the length argument, not from the wall clock, and real time is
        /// waited for only while WWW requests are pending; Unity measures the real time between
        /// frames.
        /// </summary>
        internal static void Step(float length)
        {
            if (pendingWeb > 0)
            {
                var wait = lastFrame + length * 1000 - clock.Elapsed.TotalMilliseconds;
                if (wait > 0) System.Threading.Thread.Sleep((int)Math.Ceiling(wait));
            }
            lastFrame = clock.Elapsed.TotalMilliseconds;
            Time.frameCount++;
            Time.unscaledDeltaTime = length;
            Time.unscaledTime += length;
            Time.deltaTime = Math.Min(length, 1f / 3) * Time.timeScale;
            Time.time += Time.deltaTime;
            StandIn.RaiseEachFrame();
            StartNew();

            float frameDelta = Time.deltaTime;
            for (int n = 0; n < 10 && Time.fixedDeltaTime > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time; n++)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate", true);
            }
            if (Time.fixedTime + Time.fixedDeltaTime <= Time.time) Time.fixedTime = Time.time;
            Time.deltaTime = frameDelta;

            Each("Update", true);
            RunInvokes();
            Resume(Phase.Update);
            Each("LateUpdate", true);
            Resume(Phase.EndOfFrame);
            Engine.DestroyDue();
            SceneManagement.SceneManager.EndOfFrame();
            if (StandIn.QuitRequested && !quitSent)
            {
                quitSent = true;
                Each("OnApplicationQuit", false);
            }
        }
        #endregion
    }
}
