// Stand-in for the iTween animation library: ScaleTo and ValueTo with the options that the scripts
// pass (time, delay, scale or x/y/z, from/to, easetype, onstart, onupdate, oncomplete with
// oncompleteparams and a target), run as a component on the engine's frames and Time.deltaTime.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInCubic, easeOutCubic, easeInExpo }

    private Hashtable args;
    private bool scaling, begun;
    private float elapsed, fromValue, toValue;
    private Vector3 fromScale, toScale;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, true); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, false); }

    private static void Launch(GameObject target, Hashtable args, bool scaling)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.scaling = scaling;
    }

    private float Number(string key, float otherwise)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    private void Message(string key, object value)
    {
        string method = args[key] as string;
        if (method == null) return;
        GameObject target = args[key + "target"] as GameObject ?? gameObject;
        target.SendMessage(method, value);
    }

    /// <summary>
    /// Only three ease types exist here, and only as enum values. A string name, any other type or
    /// a missing easetype gives a linear curve, whereas iTween accepts string names and defaults to
    /// easeOutExpo.
    /// </summary>
    private float Ease(float t)
    {
        object type = args["easetype"];
        if (type is EaseType.easeInCubic) return t * t * t;
        if (type is EaseType.easeOutCubic) return (t - 1) * (t - 1) * (t - 1) + 1;
        if (type is EaseType.easeInExpo) return (float)Math.Pow(2, 10 * (t - 1));
        return t;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float delay = Number("delay", 0), time = Number("time", 1);
        if (elapsed < delay) return;
        if (!begun)
        {
            begun = true;
            fromScale = transform.localScale;
            toScale = args["scale"] is Vector3 scale ? scale : new Vector3(Number("x", fromScale.x), Number("y", fromScale.y), Number("z", fromScale.z));
            fromValue = Number("from", 0);
            toValue = Number("to", 0);
            Message("onstart", null);
        }
        float t = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
        float eased = t >= 1 ? 1 : Ease(t);
        if (scaling) transform.localScale = fromScale + (toScale - fromScale) * eased;
        else Message("onupdate", fromValue + (toValue - fromValue) * eased);
        if (t >= 1)
        {
            Destroy(this);
            Message("oncomplete", args["oncompleteparams"]);
        }
    }
}
