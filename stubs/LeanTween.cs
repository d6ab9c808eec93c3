// Stand-in for the LeanTween package: moves and turns an object over the given time, one step a
// frame, and calls setOnComplete's action at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time, elapsed;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.position;
        return Add(gameObject, time, k => gameObject.transform.position = Vector3.Lerp(from, to, k));
    }

    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        Vector3 from = gameObject.transform.position;
        return Add(gameObject, time, k => gameObject.transform.position = Vector3.Lerp(from, to.position, k));
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Quaternion from = gameObject.transform.rotation;
        return Add(gameObject, time, k => gameObject.transform.rotation = Quaternion.Slerp(from, Quaternion.Euler(to), k));
    }

    private static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        var tween = new LTDescr { target = target, time = time, apply = apply };
        _tweens.Add(tween);
        return tween;
    }

    internal static void Step()
    {
        foreach (LTDescr tween in _tweens.ToList())
        {
            if (tween.target == null)
            {
                _tweens.Remove(tween);
                continue;
            }
            tween.elapsed += Time.deltaTime;
            float k = Math.Min(1, tween.elapsed / tween.time);
            tween.apply(k);
            if (k < 1) continue;
            _tweens.Remove(tween);
            // An exception from the completion action is caught and logged here, so the remaining
            // tweens still step this frame; the library calls the action without such a catch.
            if (tween.onComplete != null) Engine.Try(tween.onComplete);
        }
    }
}
