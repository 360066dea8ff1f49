// Replacement for the LeanTween plug-in: tweens that advance every frame in a hidden MonoBehaviour's Update
// (move, value, rotate, alpha, delayed call), with repeat, ease, unscaled time and cancel.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { linear, easeInOutQuad }

public class LTDescr
{
    internal GameObject target;
    internal float from, to, time, passed;
    internal int repeat = 1;
    internal bool ignoreTimeScale;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> apply, onUpdate;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }
    public LTDescr setIgnoreTimeScale(bool ignoreTimeScale) { this.ignoreTimeScale = ignoreTimeScale; return this; }

    /// <summary>Moves the tween on; true once it has ended.</summary>
    internal bool Advance()
    {
        passed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = time > 0 ? Math.Min(passed / time, 1f) : 1f;
        if (ease == LeanTweenType.easeInOutQuad) t = t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
        float value = from + (to - from) * t;
        if (apply != null) apply(value);
        if (onUpdate != null) onUpdate(value);
        if (passed < time) return false;
        if (--repeat > 0) { passed = 0; return false; }
        return true;
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;

    static LTDescr Add(GameObject target, float from, float to, float time, Action<float> apply)
    {
        if (runner == null) runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        var tween = new LTDescr { target = target, from = from, to = to, time = time, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr moveLocalY(GameObject target, float to, float time)
    {
        var t = target.transform;
        return Add(target, t.localPosition.y, to, time, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z));
    }

    /// <summary>
    /// In this stub a target without a SpriteRenderer keeps its look, since from equals to and
    /// apply does nothing; LeanTween also fades the material colours of other renderers.
    /// </summary>
    public static LTDescr alpha(GameObject target, float to, float time)
    {
        var sprite = target.GetComponent<SpriteRenderer>();
        float from = sprite != null ? sprite.color.a : to;
        return Add(target, from, to, time, a => { if (sprite != null) sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, a); });
    }

    public static LTDescr value(GameObject target, float from, float to, float time) { return Add(target, from, to, time, null); }

    public static LTDescr rotateAround(GameObject target, Vector3 axis, float add, float time)
    {
        var t = target.transform;
        Vector3 start = t.localEulerAngles;
        return Add(target, 0, add, time, a => t.localEulerAngles = start + axis * a);
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return Add(null, 0, 0, delayTime, null).setOnComplete(callback); }

    public static void cancel(GameObject target) { tweens.RemoveAll(t => t.target == target); }

    public static void cancelAll(bool callComplete)
    {
        var all = tweens.ToList();
        tweens.Clear();
        if (callComplete) foreach (var t in all) if (t.onComplete != null) t.onComplete();
    }

    void Update()
    {
        foreach (var tween in tweens.ToList())
            if (tweens.Contains(tween) && tween.Advance())
            {
                tweens.Remove(tween);
                if (tween.onComplete != null) tween.onComplete();
            }
    }
}
