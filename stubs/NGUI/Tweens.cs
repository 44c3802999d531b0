// Stand-in for the NGUI 2.x tweens: UITweener and TweenPosition, TweenScale, TweenRotation, TweenColor, TweenAlpha.
// A tween runs while enabled, on game time: it waits `delay`, advances over `duration`, applies the eased value,
// and at the end applies the final value, calls onFinished(this) and disables itself (unless a handler restarted it).
using System;
using UnityEngine;

/// <summary>
/// NGUI's style (Loop, PingPong) and ignoreTimeScale are absent here: every tween plays once, and a
/// timeScale of 0 stops it.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;

	bool mStarted;
	float mWait;
	float mFactor;

	// protected, so that the engine finds it on the subclasses
	protected void Update()
	{
		float dt = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mWait = delay;
		}
		if (mWait > 0f)
		{
			mWait -= dt;
			if (mWait > 0f) return;
			dt = -mWait;
		}
		mFactor += duration > 0f ? dt / duration : 1f;
		if (mFactor < 1f)
		{
			Sample(mFactor);
			return;
		}
		mFactor = 1f;
		Sample(1f);
		if (onFinished != null) onFinished(this);
		if (mStarted && mFactor >= 1f) enabled = false;
	}

	// Back to the start value; the tween plays again (with its delay) while enabled.
	public void Reset()
	{
		mStarted = false;
		mFactor = 0f;
		Sample(0f);
	}

	void Sample(float f)
	{
		switch (method)
		{
			case Method.EaseIn: f = 1f - (float)Math.Sin(0.5f * Mathf.PI * (1f - f)); break;
			case Method.EaseOut: f = (float)Math.Sin(0.5f * Mathf.PI * f); break;
			case Method.EaseInOut: f = f - (float)Math.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI); break;
		}
		OnUpdate(f);
	}

	protected abstract void OnUpdate(float f);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	protected static T Done<T>(T comp) where T : UITweener
	{
		if (comp.duration > 0f) return comp;
		comp.Sample(1f);
		comp.enabled = false;
		return comp;
	}

	protected static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float f) { transform.localPosition = Lerp(from, to, f); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return Done(comp);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float f) { transform.localScale = Lerp(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return Done(comp);
	}
}

// from and to are Euler angles in degrees.
public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Euler(Lerp(from, to, f)); }
}

// Tints the widgets on its object.
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	/// <summary>
	/// Only widgets on this object are tinted; NGUI's TweenColor can also tint a Light or a
	/// renderer's material.
	/// </summary>
	protected override void OnUpdate(float f)
	{
		Color c = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f, from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
		foreach (UIWidget w in gameObject.GetComponents<UIWidget>()) w.color = c;
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		comp.from = w != null ? w.color : color;
		comp.to = color;
		return Done(comp);
	}
}

// Fades the widgets on its object, or its UIPanel.
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	protected override void OnUpdate(float f)
	{
		float a = from + (to - from) * f;
		foreach (UIWidget w in gameObject.GetComponents<UIWidget>()) w.alpha = a;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.alpha = a;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		UIPanel p = go.GetComponent<UIPanel>();
		comp.from = w != null ? w.alpha : p != null ? p.alpha : 1f;
		comp.to = alpha;
		return Done(comp);
	}
}
