using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

/// <summary>
/// DOTweenAnimation that reports to its Source manager when it starts and when it stops, so a
/// manager can tell when a whole group of animations has finished.
/// </summary>
public class DOEAnimation : DOTweenAnimation, IDOEExecutable
{
	DOEAbstractManager sourceCache;
	bool isPlayingDOE;
	Tween hookedTween;

	// Property block /////////////////////////////////////////

	public DOEAbstractManager Source
	{ get {
			return sourceCache;
		}
		set {
			if(sourceCache == value)
				return;
			// A playing animation is handed over: the old manager stops counting it and the new
			// one starts.
			if(isPlayingDOE)
			{
				if(sourceCache != null)
					sourceCache.ManagerOfDOEExecutableChanged(this);
				if(value != null)
					value.DOEStarted(this);
			}
			sourceCache = value;
		}
	}

	// Static method block ////////////////////////////////////

	/// <summary>
	/// Keeps value in cache; the tween cached before is killed unless it is the same one.
	/// </summary>
	public static void SetTween(ref Tween cache, Tween value)
	{
		if(cache != null && cache != value)
			cache.Kill();
		cache = value;
	}

	// Callback method block /////////////////////////////////

	public void DOERestart()
	{
		if(!prepareTween())
			return;
		// Restart may report a rewind first, so the start is counted after it.
		tween.Restart();
		reportStarted();
	}

	public void DOERestartOrFlip()
	{
		if(!prepareTween())
			return;
		if(tween.IsPlaying())
		{
			// A playing animation turns back the way it came.
			tween.Flip();
		}
		else
		{
			DOERestart();
		}
	}

	public void DOEPlayBackwards()
	{
		if(!prepareTween())
			return;
		tween.PlayBackwards();
		reportStarted();
	}

	public void DOERewind()
	{
		if(tween != null)
			tween.Rewind();
		reportStopped();
	}

	public void DOEComplete()
	{
		if(tween != null)
			tween.Complete();
		reportStopped();
	}

	public void DOERestartById(string id)
	{
		if(this.id == id)
			DOERestart();
	}

	/// <summary>
	/// Copies the animation settings onto other. A target on this object becomes the component of
	/// the same type on the other's object.
	/// </summary>
	public void CopyFields(DOEAnimation other)
	{
		other.animationType = animationType;
		other.id = id;
		other.duration = duration;
		other.endValueFloat = endValueFloat;
		other.isFrom = isFrom;
		other.autoPlay = autoPlay;
		other.autoKill = autoKill;

		Component copyTarget = target;
		if(target != null && target.gameObject == gameObject)
		{
			Component own = other.GetComponent(target.GetType());
			if(own != null)
				copyTarget = own;
		}
		other.target = copyTarget;
	}

	// Private method block ////////////////////////////////

	bool prepareTween()
	{
		if(tween == null)
			CreateTween();
		if(tween == null)
			return false;
		if(hookedTween != tween)
		{
			// Reaching either end stops the animation for its manager.
			hookedTween = tween;
			tween.OnComplete(reportStopped);
			tween.OnRewind(reportStopped);
		}
		return true;
	}

	void reportStarted()
	{
		if(isPlayingDOE)
			return;
		isPlayingDOE = true;
		if(sourceCache != null)
			sourceCache.DOEStarted(this);
	}

	void reportStopped()
	{
		if(!isPlayingDOE)
			return;
		isPlayingDOE = false;
		if(sourceCache != null)
			sourceCache.DOEStoped(this);
	}
}
