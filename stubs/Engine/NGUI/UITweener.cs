// Stand-in for NGUI's UITweener (not the real library): runs a tween over the frames (Time.deltaTime over duration) and fires onFinished / callWhenFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
		/// <summary>Back and forth pingPongCount times, then finished.</summary>
		PingPongCount,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>Seconds to wait before the tween starts moving.</summary>
	public float delay = 0f;
	/// <summary>Seconds from start to end.</summary>
	public float duration = 1f;
	/// <summary>Whether the easing curves are made steeper.</summary>
	public bool steeperCurves = false;
	/// <summary>The group number that a TweenGroup plays.</summary>
	public int tweenGroup = 0;
	/// <summary>How many legs a PingPongCount tween runs (one leg is start to end or end to start).</summary>
	public int pingPongCount = 1;
	/// <summary>The object that gets callWhenFinished when the tween ends.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;
	/// <summary>Called when the tween ends.</summary>
	public OnFinished onFinished;

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1f;
	float mFactor = 0f;
	int mLegs = 0;

	/// <summary>The change of the factor per second: 1/duration, negative when playing in reverse.</summary>
	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	void Start() { Update(); }

	void Update()
	{
		float time = Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mLegs = 0;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * Time.deltaTime;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong || style == Style.PingPongCount)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
				++mLegs;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
				++mLegs;
			}
		}

		bool pingPongDone = style == Style.PingPongCount && mLegs >= pingPongCount;
		if ((style == Style.Once || pingPongDone) && (mFactor > 1f || mFactor < 0f || pingPongDone))
		{
			// At the end: the last sample, then the listeners; the tween stops unless a listener restarted it.
			if (pingPongDone) mFactor = (mLegs % 2 == 0) ? 0f : 1f;
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			if (pingPongDone || (mAmountPerDelta > 0f && mFactor == 1f) || (mAmountPerDelta < 0f && mFactor == 0f))
				enabled = false;
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the tween at this point (0 start, 1 end) through the easing method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		const float halfPi = Mathf.PI * 0.5f;
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(halfPi * (1f - val));
				if (steeperCurves) val *= val;
				break;
			case Method.EaseOut:
				val = Mathf.Sin(halfPi * val);
				if (steeperCurves) { float rest = 1f - val; val = 1f - rest * rest; }
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				if (steeperCurves)
				{
					float centred = val * 2f - 1f;
					float sign = Mathf.Sign(centred);
					float rest = 1f - Mathf.Abs(centred);
					val = sign * (1f - rest * rest) * 0.5f + 0.5f;
				}
				break;
			case Method.BounceIn:
				val = 1f - Bounce(1f - val);
				break;
			case Method.BounceOut:
				val = Bounce(val);
				break;
		}
		OnUpdate(val, isFinished);
	}

	/// <summary>A ball dropped from 1 to 0 that bounces three times, as a 0-1 curve.</summary>
	static float Bounce(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f) return k * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	/// <summary>Plays the tween toward its end (forward) or back toward its start.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>Puts the tween back at its start (its end when it plays in reverse), to start over after its delay.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = (mAmountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Applies the eased factor (0 start, 1 end) to what this tween changes.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The object's tween of this kind (added when it has none), set to play once over duration from its start.</summary>
	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.mAmountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
