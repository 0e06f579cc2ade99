/*
 * Fades the alpha of the tk2d sprites and text meshes under this object as one group. On the first
 * enable it adds a DOEAnimation fade component to each of them. Each copies id, duration, end
 * value and direction, and its tween is built paused and then completed. Because needInitializ is
 * serialized, this setup happens once per saved object. Group calls fan out to every child
 * animation and set this component as their Source. A count of running children lets it send one
 * start and one stop to its own source.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using DG.Tweening.Core;

/// <summary>
/// Use this component for Fade effect
/// </summary>
public class DOEFade : MonoBehaviour, DOEAbstractManager, IDOEExecutable
{
	[SerializeField]
	private string id;

	[SerializeField]
	private float endValue;
	[SerializeField]
	private float duration;
	[SerializeField]
	private bool isFrom;
	
	DOEAbstractManager manager;
	
	[SerializeField, HideInInspector]
	tk2dBaseSprite[] allSprite;
	[SerializeField, HideInInspector]
	tk2dTextMesh[] allText;
	
	[SerializeField, HideInInspector]
	List<DOEAnimation> tweens = new List<DOEAnimation>();
	
	DOEAbstractManager source;
	int countOfPlayingDOECache;
	
	[SerializeField,HideInInspector]
	bool needInitializ = true;
	
	// Property block /////////////////////////////////////////
	
	public DOEAbstractManager Source
	{ get {
			return source;
		}
		set {
			this.source = value;
		}
	}
	
	/// <summary>
	/// Setting Duration pushes the new value into every child and calls DOEComplete on it.
	/// </summary>
	public float Duration
	{ get {
			return duration;
		}
		set {
			duration = value;

			foreach(DOEAnimation tween in tweens)
			{
				tween.duration = duration;
				tween.DOEComplete();
			}
		}
	}
	
	public int CountOfPlayingDOE
	{ get {
			return countOfPlayingDOECache;
		}
	}
	
	public bool IsPlaying
	{ get {
			return countOfPlayingDOECache > 0;
		}
	}

	// Unyty method block /////////////////////////////////////////

	void OnEnable()
	{
		if(needInitializ)
		{
			needInitializ = false;
			generatDOTweens();
		}
	}
	// Callback method block /////////////////////////////////
	
	public void DOERestart()
	{
		// Each child gets this component as its source before it starts; DOERewind and DOEComplete
		// leave Source unchanged.
		foreach(DOEAnimation tween in tweens)
		{
			tween.Source = this;
			tween.DOERestart();
		}
	}
	public void DOERestartOrFlip()
	{
		foreach(DOEAnimation tween in tweens)
		{
			tween.Source = this;
			tween.DOERestartOrFlip();
		}
	}
	public void DOEPlayBackwards()
	{
		foreach(DOEAnimation tween in tweens)
		{
			tween.Source = this;
			tween.DOEPlayBackwards();
		}
	}
	public void DOERewind()
	{
		foreach(DOEAnimation tween in tweens)
		{
			tween.DOERewind();
		}
	}
	public void DOEComplete()
	{
		foreach(DOEAnimation tween in tweens)
		{
			tween.DOEComplete();
		}
	}
	/// <summary>
	/// Sets alpha directly on the sprites and texts collected at setup, leaving the tweens
	/// untouched.
	/// </summary>
	public void DOESet(float alpha)
	{
		foreach(tk2dBaseSprite sprite in allSprite)
		{
			Color tomeTimeColor = sprite.color;
			tomeTimeColor.a = alpha;
			sprite.color = tomeTimeColor;
		}
		foreach(tk2dTextMesh text in allText)
		{
			Color tomeTimeColor = text.color;
			tomeTimeColor.a = alpha;
			text.color = tomeTimeColor;
		}
	}
	
	public void DOEStarted(IDOEExecutable executable)
	{
		// Only the first running child, taking the count from 0 to 1, forwards a start. The source
		// is captured in manager so the matching stop goes to the same object.
		if(countOfPlayingDOECache == 0 && source != null)
		{
			manager = source;
			manager.DOEStarted(this);
		}
		
		countOfPlayingDOECache++;
	}
	
	public void DOEStoped(IDOEExecutable executable)
	{
		// Extra stops are ignored and the count is clamped at zero; the last child to stop, taking
		// the count from 1 to 0, forwards a single stop.
		if(countOfPlayingDOECache <= 0)
		{
			countOfPlayingDOECache = 0;
			return;
		}
			
		countOfPlayingDOECache--;
		
		if(countOfPlayingDOECache == 0 && manager != null)
		{
			manager.DOEStoped(this);
		}
	}
	
	public void ManagerOfDOEExecutableChanged(IDOEExecutable executable)
	{
		// A child moving to another manager is counted here as a stop.
		DOEStoped(executable);
	}
	
	// Private method block ////////////////////////////////
	
	void generatDOTweens()
	{
		// GetComponentsInChildren includes this object's own components but skips inactive
		// children.
		allSprite = GetComponentsInChildren<tk2dBaseSprite>();
		foreach(tk2dBaseSprite sprite in allSprite)
		{
			DOEAnimation tween = sprite.gameObject.AddComponent<DOEAnimation>();
			tween.target = sprite;
			tweens.Add(tween);
		}
		
		allText = GetComponentsInChildren<tk2dTextMesh>();
		foreach(tk2dTextMesh sprite in allText)
		{
			DOEAnimation tween = sprite.gameObject.AddComponent<DOEAnimation>();
			tween.target = sprite;
			tweens.Add(tween);
		}
		
		foreach(DOEAnimation tween in tweens)
		{
			tween.animationType = DOTweenAnimationType.Fade;
			tween.id = id;
			
			tween.duration = duration;
			tween.endValueFloat = endValue;
			tween.isFrom = isFrom;
			// With autoPlay and autoKill off, the tweens wait for group calls and survive
			// completion; DOEComplete then leaves each target at its end state.
			tween.autoPlay = false;
			tween.autoKill = false;
			
			tween.CreateTween();
			tween.DOEComplete();
		}
	}
}
