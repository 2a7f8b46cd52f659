// Stand-in for the NGUI 2.x UI plug-in (IgnoreTimeScale): a behaviour that measures its own real-time frame delta,
// so it keeps moving while the game's time scale is 0.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mRt;
	float mTimeStart;
	float mTimeDelta;
	float mActual;
	bool mTimeStarted;

	protected virtual void OnEnable()
	{
		mTimeStarted = true;
		mTimeDelta = 0f;
		mTimeStart = Time.realtimeSinceStartup;
	}

	/// <summary>Works out the real time since the last call (at most a second).</summary>
	protected float UpdateRealTimeDelta()
	{
		mRt = Time.realtimeSinceStartup;
		if (mTimeStarted)
		{
			float delta = mRt - mTimeStart;
			mActual += Mathf.Max(0f, delta);
			mTimeDelta = 0.001f * Mathf.Round(mActual * 1000f);
			mActual -= mTimeDelta;
			if (mTimeDelta > 1f) mTimeDelta = 1f;
			mTimeStart = mRt;
		}
		else
		{
			mTimeStarted = true;
			mTimeStart = mRt;
			mTimeDelta = 0f;
		}
		return mTimeDelta;
	}
}
