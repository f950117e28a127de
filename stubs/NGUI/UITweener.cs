// Stand-in for NGUI's UITweener: the base of TweenPosition, TweenScale, TweenRotation and TweenAlpha.
// It does NGUI's work: an enabled tweener waits `delay` seconds (counted from when it was started, reset or
// re-enabled), then moves its factor from 0 to 1 (forward) or 1 to 0 (reverse) over `duration` seconds, in
// unscaled time unless ignoreTimeScale is false, and samples the value every frame
// (value = from + (to - from) * curve(factor); animationCurve is linear 0..1 unless set, as in NGUI, and a null
// curve counts as linear).
// Style Once: past the end it samples the end value, disables itself and calls onFinished.
// Loop restarts from the beginning; PingPong turns back at each end.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mForward = true;
	bool mStarted;
	float mStartTime;
	float mFactor;

	public void Play()
	{
		Play(true);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	// As NGUI: sets the direction, enables the tweener (its delay counts from now if it was disabled)
	// and updates it at once.
	public void Play(bool forward)
	{
		mForward = forward;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		DoUpdate();
	}

	// Back to the start of the current direction (factor 0 forward, 1 reverse), sampled at once;
	// the delay counts again from the next update.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	protected void Update()
	{
		DoUpdate();
	}

	protected void OnDisable()
	{
		mStarted = false;
	}

	void DoUpdate()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;

		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		if (duration <= 0f) mFactor = mForward ? 2f : -1f;
		else mFactor += (mForward ? delta : -delta) / duration;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mForward = false;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mForward = true;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finished();
		}
		else Sample(mFactor, false);
	}

	// As NGUI: the delegates run from the list as it was; meanwhile onFinished is a fresh list, which the
	// callbacks may change; afterwards the delegates that ran are added back to it, each once.
	void Finished()
	{
		List<EventDelegate> finished = onFinished;
		if (finished == null) return;
		onFinished = new List<EventDelegate>();

		for (int i = 0; i < finished.Count; i++)
		{
			if (finished[i] == null) continue;
			try
			{
				finished[i].Execute();
			}
			catch (Exception e)
			{
				// Logged like any script callback's exception; the other delegates still run.
				EngineLoop.Report(e);
			}
		}

		for (int i = 0; i < finished.Count; i++)
		{
			EventDelegate.Add(onFinished, finished[i]);
		}
	}

	void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	// Sets the tweened value for this (curved) factor.
	protected abstract void OnUpdate(float factor, bool isFinished);
}
