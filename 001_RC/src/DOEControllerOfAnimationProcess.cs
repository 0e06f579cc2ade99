using System;
using System.Collections;

using UnityEngine;

using DG.Tweening.Core;

/// <summary>
/// This contains general code of functional of DOTween process
/// </summary>
public class DOEControllerOfAnimationProcess <T> where T : MonoBehaviour, IDOEExecutable
{
	/// <summary>
	/// Returns the running time in seconds; read once when a fresh run starts its completion timer.
	/// </summary>
	public DOGetter<float> Duration;

	/// <summary>
	/// Raised when a run ends, and also when a run is refused because the object is inactive.
	/// </summary>
	public System.Action ComplateTween;

	/// <summary>
	/// Negative loops without end, zero stops, positive counts down once per rewind.
	/// </summary>
	public int CountOfLoop;

	T executable;

	DOEAbstractManager manager;
	Coroutine coroutine;
	bool isPlaying, isLooping;
	/// <summary>
	/// Time.time at which the current completion timer began.
	/// </summary>
	float startCoroutine = 0f;
	
	public DOEControllerOfAnimationProcess(T executable)
	{
		this.executable = executable;
	}
	
	// Property block /////////////////////////////
	
	public bool IsPlaying
	{ get {
			return isPlaying;
		}
	}
	public bool IsLooping
	{ get {
			return isLooping;
		}
	}
	
	// Callback method block ////////////////////////////
	
	/// <summary>
	/// should called if before executing of DOEExecutable
	/// If object deactivate return false.
	/// </summary>
	public bool TryRun()
	{
		// An inactive object cannot run coroutines, so the run is reported as completed at once.
		if(!executable.gameObject.activeInHierarchy)
		{
			if(ComplateTween != null)
				ComplateTween();
			return false;
		}
		
		// for save me - if source will be changed then  call DOEStoped for old manager with this executable
		if(this.manager  != executable.Source && this.manager != null)
			this.manager.ManagerOfDOEExecutableChanged(executable);
		
		// The source is taken over and cleared, so each Source assignment applies to one run only.
		DOEAbstractManager previousManager = this.manager;
		this.manager = executable.Source;
		executable.Source = null;
		
		// for save me
		if(isPlaying)
		{
			if(coroutine != null)
				executable.StopCoroutine(coroutine);
			
			if(this.manager != previousManager && this.manager != null)
				this.manager.DOEStarted(executable);
			
			// A run already in progress restarts its timer with the elapsed time, e.g. started at
			// 10s, rerun at 12s waits 2s; the manager is not told a second time.
			coroutine = executable.StartCoroutine(onComplateCoroutine(Time.time - startCoroutine));
			return true;
		}
		
		// The manager's start notice is sent only on the first run, so every start has exactly one
		// matching stop in FinishPlayDOE.
		isPlaying = true;
		
		if(this.manager != null)
		{
			this.manager.DOEStarted(executable);
		}
		
		coroutine = executable.StartCoroutine(onComplateCoroutine(Duration()));
		
		return true;
	}
	/// <summary>
	/// should called if before executing loop of DOEExecutable
	/// </summary>
	public bool TryRunLoop(float duration, int countOfLoop, System.Action rewind)
	{
		if(!executable.gameObject.activeInHierarchy || IsLooping || countOfLoop == 0)
			return false;
		
		CountOfLoop = countOfLoop;
		executable.StartCoroutine(loopWithCounterCoroutine(duration, rewind));
		return true;
	}
	
	/// <summary>
	/// stop looping
	/// </summary>
	public void FinishLoop()
	{
		CountOfLoop = 0;
	}
	/// <summary>
	/// should called after finish of playing to reset the process state
	/// and call DOEStoped of the manager
	/// </summary>
	public void FinishPlayDOE() 
	{
		// Reset control field
		DOEAbstractManager tEmP = this.manager;
		// Fields are cleared before the callbacks so a callback that starts a new run finds a
		// clean state.
		this.manager = null;
		this.coroutine = null;
		this.isPlaying = false;
		
		if(ComplateTween != null)
			ComplateTween();
		if(tEmP != null)
			tEmP.DOEStoped(executable);
	}

	/// <summary>
	/// Stop coroutine
	/// </summary>
	public void ForceStop()
	{
		if(coroutine == null)
			return;
		executable.StopCoroutine(coroutine);
		coroutine = null;
	}
	
	/// <summary>
	/// Waits as long as has already played, so a run reversed partway finishes when it is back at
	/// the start.
	/// </summary>
	public void Reverse()
	{
		ForceStop();
		
		coroutine = executable.StartCoroutine(onComplateCoroutine(Time.time - startCoroutine));
	}
	
	// Not public method block /////////////////////////////////////
	
	IEnumerator onComplateCoroutine(float seconds)
	{
		this.startCoroutine = Time.time;
		
		yield return new WaitForSeconds(seconds);
		
		FinishPlayDOE();
	}
	
	IEnumerator loopWithCounterCoroutine(float seconds, Action rewind)
	{
		isLooping = true;
		// Rewinds after every wait until the counter reaches zero, counting down only when
		// positive.
		while(CountOfLoop != 0)
		{
			yield return new WaitForSeconds(seconds);
			rewind();
			if(CountOfLoop > 0)
				CountOfLoop--;
		}
		isLooping = false;
	}
}
