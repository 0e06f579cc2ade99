using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Component that runs a UnityEvent of DOE animations and counts the ones still playing.
/// </summary>
public abstract class DOEExecutorComponent : MonoBehaviour, DOEAbstractManager
{
	/// <summary>
	/// Raised by a subclass when the last playing animation has stopped.
	/// </summary>
	public Action OnComplete;

	protected int countOfPlayingDOECache;

	public virtual int CountOfPlayingDOE
	{ get {
			return countOfPlayingDOECache;
		}
	}

	public virtual void DOEStarted(IDOEExecutable executable)
	{
		countOfPlayingDOECache++;
	}

	public virtual void DOEStoped(IDOEExecutable executable)
	{
		if(countOfPlayingDOECache > 0)
			countOfPlayingDOECache--;
	}

	public virtual void ManagerOfDOEExecutableChanged(IDOEExecutable executable)
	{
		// An executable that moved to another manager counts as stopped here.
		DOEStoped(executable);
	}

	/// <summary>
	/// Makes this component the Source of every executable the event targets, then invokes the
	/// event, so their starts and stops are counted here.
	/// </summary>
	protected void execut(UnityEvent unityEvent)
	{
		if(unityEvent == null)
			return;

		for(int i = 0; i < unityEvent.GetPersistentEventCount(); i++)
		{
			IDOEExecutable executable = unityEvent.GetPersistentTarget(i) as IDOEExecutable;
			if(executable != null)
				executable.Source = this;
		}
		unityEvent.Invoke();
	}
}
