// Stand-in for NGUI's tweens: a tween that plays runs over frames for its duration, applies its
// value, then stops and runs onFinished. A blank tween waits to be played.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Forward = 1 }
}

public class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    [SerializeField] float mFactor;
    [SerializeField] float mAmountPerDelta = 1f;

    /// <summary>
    /// Starts disabled, so the tween runs only after Play; in NGUI a tween enabled in the scene
    /// starts playing on its own.
    /// </summary>
    public UITweener() { enabled = false; }

    public AnimationOrTween.Direction direction
    {
        get { return mAmountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        enabled = true;
        Update();
    }

    public void ResetToBeginning()
    {
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    void Update()
    {
        // Steps linearly by deltaTime over duration and stops at either end, with no curve, delay
        // or loop style as NGUI's tweens have.
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor += step * Mathf.Sign(mAmountPerDelta);
        if (mFactor >= 1f || mFactor <= 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(mFactor, false);
    }

    public void Sample(float factor, bool isFinished) { OnUpdate(factor, isFinished); }

    protected virtual void OnUpdate(float factor, bool isFinished) { }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (from != null && to != null) transform.position = from.position * (1f - factor) + to.position * factor;
    }
}
