// Stand-in for the LeanTween tweening library: only the calls that the game makes. Tweens run on the
// stand-in engine's frames, through a kept GameObject, ease, call back and complete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutElastic, easeInOutBack }

public class LTDescr
{
    internal GameObject target;
    internal float time, elapsed;
    internal bool ignoreTimeScale, loopClamp;
    internal LeanTweenType ease;
    internal Action<float> step;
    internal Action<float> onUpdateFloat;
    internal Action<Color> onUpdateColor;
    internal Action onComplete;

    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);
    public LTDescr setEaseInOutBack() => setEase(LeanTweenType.easeInOutBack);
    public LTDescr setEaseLinear() => setEase(LeanTweenType.linear);
    public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }
    public LTDescr setLoopClamp() { loopClamp = true; return this; }

    internal float Eased(float t)
    {
        const float c = 1.70158f * 1.525f;
        switch (ease)
        {
            case LeanTweenType.easeOutElastic:
                return t >= 1f ? 1f : MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * 2f * MathF.PI / 3f) + 1f;
            case LeanTweenType.easeInOutBack:
                return t < 0.5f ? MathF.Pow(2f * t, 2f) * ((c + 1f) * 2f * t - c) / 2f
                    : (MathF.Pow(2f * t - 2f, 2f) * ((c + 1f) * (2f * t - 2f) + c) + 2f) / 2f;
            default:
                return t;
        }
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;

    static LTDescr Add(GameObject target, float time, Action<float> step)
    {
        if (runner == null)
        {
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
            DontDestroyOnLoad(runner);
        }
        var tween = new LTDescr { target = target, time = time, step = step };
        tweens.Add(tween);
        return tween;
    }

    static float Lerp(float a, float b, float t) => a + (b - a) * t;

    static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));

    public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, delayTime, null).setOnComplete(callback);

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = null;
        return tween = Add(gameObject, time, t => tween.onUpdateFloat?.Invoke(Lerp(from, to, t)));
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr tween = null;
        return tween = Add(gameObject, time, t => tween.onUpdateColor?.Invoke(
            new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t))));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localScale;
        return Add(gameObject, time, t => transform.localScale = Lerp(from, to, t));
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time) => scale(rectTransform.gameObject, to, time);

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.localScale.y;
        return Add(gameObject, time, t => transform.localScale = transform.localScale with { y = Lerp(from, to, t) });
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.localEulerAngles.z;
        return Add(gameObject, time, t => transform.localEulerAngles = transform.localEulerAngles with { z = Lerp(from, to, t) });
    }

    /// <summary>
    /// Lerps the Euler angles toward from plus axis × add, while LeanTween turns the object about
    /// the axis, so the two differ for a tilted axis.
    /// </summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localEulerAngles;
        return Add(gameObject, time, t => transform.localEulerAngles = Lerp(from, new Vector3(from.x + axis.x * add, from.y + axis.y * add, from.z + axis.z * add), t));
    }

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(tween => ReferenceEquals(tween.target, gameObject));

    void OnDestroy() => tweens.Clear();

    /// <summary>Advances every tween; one whose object is gone is dropped.</summary>
    void Update()
    {
        foreach (LTDescr tween in tweens.ToList())
        {
            if (!tweens.Contains(tween)) continue;
            if (!ReferenceEquals(tween.target, null) && tween.target == null)
            {
                tweens.Remove(tween);
                continue;
            }
            tween.elapsed += tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = tween.time > 0f ? Math.Min(tween.elapsed / tween.time, 1f) : 1f;
            tween.step?.Invoke(tween.Eased(t));
            if (t < 1f) continue;
            if (tween.loopClamp)
            {
                tween.elapsed = 0f;
                continue;
            }
            tweens.Remove(tween);
            tween.onComplete?.Invoke();
        }
    }
}
