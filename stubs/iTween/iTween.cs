// Stand-in for iTween (global namespace): MoveTo and ValueTo add an iTween component to the target object that runs in
// its Update on the engine's clock: MoveTo moves the object to "position" (world space) over "time" seconds; ValueTo
// goes from "from" to "to" and sends each value to the "onupdate" method of the object. A new tween of the same kind on
// an object replaces the running one. Only the linear ease is called.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    string kind;
    float time = 1, elapsed, from, to;
    Vector3 start, end;
    string onUpdate;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = Launch(target, "move", args);
        var p = args["position"];
        t.end = p is Transform tr ? tr.position : (Vector3)p;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var t = Launch(target, "value", args);
        t.from = System.Convert.ToSingle(args["from"]);
        t.to = System.Convert.ToSingle(args["to"]);
        t.onUpdate = args["onupdate"] as string;
    }

    static iTween Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>())
            if (old.kind == kind) Destroy(old);
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        if (args.ContainsKey("time")) t.time = System.Convert.ToSingle(args["time"]);
        t.start = target.transform.position;
        return t;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float p = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
        if (kind == "move") transform.position = start + (end - start) * p;
        else if (onUpdate != null) SendMessage(onUpdate, from + (to - from) * p, SendMessageOptions.DontRequireReceiver);
        if (p >= 1) Destroy(this);
    }
}
