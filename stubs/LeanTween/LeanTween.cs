// Stand-in for LeanTween (tweening library), written for this project from its callers in src/:
// tweens move, rotate, scale, fade and count values over the Unity stand-in's loop time, driven
// by a hidden GameObject whose Update advances them, with delay, ease, loops and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The eases the game names; `linear` (0) is what an unset inspector field holds, `once` eases
// as linear.
public enum LeanTweenType
{
    linear,
    once,
    easeOutQuad,
    easeInOutQuad,
    easeInBack,
    easeOutBack,
    easeInBounce,
    easeOutBounce,
    easeOutElastic,
    easeInOutElastic
}

public class LTDescr
{
    public Action onComplete;
    internal GameObject target;
    internal float time, delay, passed;
    internal LeanTweenType ease;
    internal bool pingPong, backward, ignoreTimeScale, destroyOnComplete, paused, done;
    internal int loops = 1, loopsDone; // loops < 0: forever; a ping-pong loop is there and back
    internal bool loopsSet;
    internal Func<Action<float>> begin; // called when the delay is over: reads the start values
    internal Action<float> apply;
    internal Action<float> onUpdate;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }
    public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }
    public LTDescr setDestroyOnComplete(bool destroy) { destroyOnComplete = destroy; return this; }
    public LTDescr setRepeat(int count) { loops = count; loopsSet = true; return this; }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        if (!loopsSet)
            loops = -1;
        return this;
    }

    // Advances by dt seconds; returns false once the tween has finished.
    internal bool Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
                return true;
            dt = -delay;
            delay = 0f;
        }
        if (apply == null)
            apply = begin();
        passed += dt;
        float r = time > 0f ? Mathf.Min(passed / time, 1f) : 1f;
        apply(LeanTween.Ease(ease, backward ? 1f - r : r));
        if (r < 1f)
            return true;
        passed = time > 0f ? passed - time : 0f;
        if (pingPong && !backward)
        {
            backward = true;
            return true;
        }
        backward = false;
        loopsDone++;
        return loops < 0 || loopsDone < loops;
    }
}

public class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
    {
        if (runner == null)
        {
            tweens.Clear();
            GameObject host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr { target = go, time = time, begin = begin };
        tweens.Add(d);
        return d;
    }

    internal static void Tick()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done || d.paused)
                continue;
            if (d.target == null)
            {
                Remove(d);
                continue;
            }
            if (d.Advance(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
                continue;
            Remove(d);
            if (d.destroyOnComplete)
                UnityEngine.Object.Destroy(d.target);
            if (d.onComplete != null)
                d.onComplete();
        }
    }

    static void Remove(LTDescr d)
    {
        d.done = true;
        tweens.Remove(d);
    }

    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in tweens.ToArray())
            if (d.target == go)
                Remove(d);
    }

    public static void pause(GameObject go)
    {
        tweens.ForEach(d => { if (d.target == go) d.paused = true; });
    }

    public static void resume(GameObject go)
    {
        tweens.ForEach(d => { if (d.target == go) d.paused = false; });
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return a + (b - a) * t;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => { Vector3 from = tr.position; return t => tr.position = Lerp(from, to, t); });
    }

    // UI moves work in anchored (canvas) coordinates.
    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        return Add(rt.gameObject, time, () => { Vector3 from = rt.anchoredPosition3D; return t => rt.anchoredPosition3D = Lerp(from, to, t); });
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => { Vector3 from = tr.localPosition; return t => tr.localPosition = Lerp(from, to, t); });
    }

    // A path of cubic Bezier pieces: start, control, control, end for each four points.
    public static LTDescr moveLocal(GameObject go, Vector3[] path, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => t => tr.localPosition = Bezier(path, t));
    }

    // Axis moves read the other axes each frame, so tweens on different axes combine.
    static LTDescr MoveAxis(GameObject go, int axis, bool local, float to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () =>
        {
            float from = (local ? tr.localPosition : tr.position)[axis];
            return t =>
            {
                Vector3 p = local ? tr.localPosition : tr.position;
                p[axis] = from + (to - from) * t;
                if (local)
                    tr.localPosition = p;
                else
                    tr.position = p;
            };
        });
    }

    public static LTDescr moveX(GameObject go, float to, float time) { return MoveAxis(go, 0, false, to, time); }
    public static LTDescr moveY(GameObject go, float to, float time) { return MoveAxis(go, 1, false, to, time); }
    public static LTDescr moveZ(GameObject go, float to, float time) { return MoveAxis(go, 2, false, to, time); }
    public static LTDescr moveLocalX(GameObject go, float to, float time) { return MoveAxis(go, 0, true, to, time); }
    public static LTDescr moveLocalY(GameObject go, float to, float time) { return MoveAxis(go, 1, true, to, time); }

    // Catmull-Rom through points[1..n-2]; the first and last points only shape the ends.
    public static LTDescr moveSpline(GameObject go, Vector3[] points, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => t => tr.position = Spline(points, t));
    }

    public static LTDescr moveSplineLocal(GameObject go, Vector3[] points, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => t => tr.localPosition = Spline(points, t));
    }

    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => { Vector3 from = tr.eulerAngles; return t => tr.eulerAngles = Lerp(from, to, t); });
    }

    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => { Vector3 from = tr.localEulerAngles; return t => tr.localEulerAngles = Lerp(from, to, t); });
    }

    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () =>
        {
            float from = tr.localEulerAngles.z;
            return t => { Vector3 e = tr.localEulerAngles; e.z = from + (to - from) * t; tr.localEulerAngles = e; };
        });
    }

    // Turns by `degrees` about a local axis, adding only this frame's share to the rotation.
    public static LTDescr rotateAroundLocal(RectTransform rt, Vector3 axis, float degrees, float time)
    {
        return Add(rt.gameObject, time, () =>
        {
            float done = 0f;
            return t =>
            {
                rt.localRotation = rt.localRotation * Quaternion.AngleAxis(degrees * t - done, axis);
                done = degrees * t;
            };
        });
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform tr = go.transform;
        return Add(go, time, () => { Vector3 from = tr.localScale; return t => tr.localScale = Lerp(from, to, t); });
    }

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        return scale(rt.gameObject, to, time);
    }

    // Fades every UI graphic on the object and its children.
    public static LTDescr alpha(RectTransform rt, float to, float time)
    {
        return Add(rt.gameObject, time, () =>
        {
            Graphic[] graphics = rt.GetComponentsInChildren<Graphic>();
            float[] from = Array.ConvertAll(graphics, g => g.color.a);
            return t =>
            {
                for (int i = 0; i < graphics.Length; i++)
                {
                    Color c = graphics[i].color;
                    c.a = from[i] + (to - from[i]) * t;
                    graphics[i].color = c;
                }
            };
        });
    }

    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        return Add(rt.gameObject, time, () =>
        {
            Graphic g = rt.GetComponent<Graphic>();
            Color from = g != null ? g.color : to;
            return t => { if (g != null) g.color = from + (to - from) * t; };
        });
    }

    // The value reaches the caller through setOnUpdate.
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(go, time, () => t => { if (d.onUpdate != null) d.onUpdate(from + (to - from) * t); });
        return d;
    }

    public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time)
    {
        return value(go, from, to, time).setOnUpdate(onUpdate);
    }

    static Vector3 Bezier(Vector3[] p, float t)
    {
        int pieces = p.Length / 4;
        float u = Mathf.Clamp(t, 0f, 1f) * pieces;
        int i = Mathf.Min((int)u, pieces - 1);
        float s = u - i, r = 1f - s;
        int k = i * 4;
        return p[k] * (r * r * r) + p[k + 1] * (3f * r * r * s) + p[k + 2] * (3f * r * s * s) + p[k + 3] * (s * s * s);
    }

    static Vector3 Spline(Vector3[] p, float t)
    {
        int pieces = p.Length - 3;
        float u = t * pieces;
        int i = Mathf.Clamp((int)Mathf.Floor(u), 0, pieces - 1);
        float s = u - i;
        Vector3 a = p[i], b = p[i + 1], c = p[i + 2], d = p[i + 3];
        return 0.5f * (2f * b + (c - a) * s + (2f * a - 5f * b + 4f * c - d) * (s * s) + (3f * b - a - 3f * c + d) * (s * s * s));
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float c1 = 1.70158f, c3 = c1 + 1f;
        switch (type)
        {
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInBack:
                return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutBack:
                return 1f + c3 * Pow(t - 1f, 3) + c1 * Pow(t - 1f, 2);
            case LeanTweenType.easeInBounce:
                return 1f - OutBounce(1f - t);
            case LeanTweenType.easeOutBounce:
                return OutBounce(t);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                double s = Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5));
                return (float)(t < 0.5f ? -Math.Pow(2, 20 * t - 10) * s / 2 : Math.Pow(2, -20 * t + 10) * s / 2 + 1);
            default:
                return t;
        }
    }

    static float Pow(float x, int n)
    {
        return (float)Math.Pow(x, n);
    }

    static float OutBounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d)
            return n * t * t;
        if (t < 2f / d)
            return n * (t -= 1.5f / d) * t + 0.75f;
        if (t < 2.5f / d)
            return n * (t -= 2.25f / d) * t + 0.9375f;
        return n * (t -= 2.625f / d) * t + 0.984375f;
    }
}

// The hidden object's behaviour: one tick of every tween a frame.
public class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Tick();
    }
}
