// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour. Unity messages (Awake, OnEnable, Start, Update, ...)
// are found by reflection and called by the frame loop (Engine, StandIn); coroutines and Invoke run on the loop's clock.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; if (go != null) Engine.Refresh(go, false); }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started;


        public Coroutine StartCoroutine(IEnumerator routine) => Loop.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            // A method that is missing or returns no IEnumerator gives null here with nothing
            // logged; Unity logs an error that the coroutine couldn't be started.
            var r = Engine.Call(this, methodName, value) as IEnumerator;
            return r == null ? null : Loop.Start(this, r, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Loop.Stop(this, routine, null, null);
        public void StopCoroutine(string methodName) => Loop.Stop(this, null, null, methodName);
        public void StopAllCoroutines() => Loop.Stop(this, null, null, null);

        public void Invoke(string methodName, float time) => Loop.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Loop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Loop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Loop.CancelInvoke(this, methodName);
        public bool IsInvoking() => Loop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Loop.IsInvoking(this, methodName);
    }
}
