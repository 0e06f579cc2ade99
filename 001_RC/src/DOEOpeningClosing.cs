/*
 * Shows and hides an object through UnityEvents that start its opening or closing animations, and
 * tracks which of the two is under way. Open activates the object and fires OnOpen. Close fires
 * OnClose, or deactivates at once when HasOnClose is off. Running animations are counted in the
 * inherited countOfPlayingDOECache, and when DOEStoped brings it to zero, OnComplete is raised and
 * a closing object deactivates itself.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;

public class DOEOpeningClosing : DOEExecutorComponent
{
	[HideInInspector]
	public bool HasOnOpen;
	[HideInInspector]
	public bool HasOnClose;

	[HideInInspector]
	public UnityEvent OnOpen;
	[HideInInspector]
	public UnityEvent OnClose;
	
	DOEAnimation source;
	bool isClosing;
	bool isOpening;
	
	public override int CountOfPlayingDOE
	{ get {
			return countOfPlayingDOECache;
		}
	}
	
	public bool IsClosing
	{ get {
			return isClosing;
		}
	}
	
	public bool IsOpening
	{ get {
			return isOpening;
		}
	}

	// Unity method block ////////////////////////////////

	void OnDisable()
	{
		// Disabling clears both flags so the next Open or Close is not ignored.
		isOpening = false;
		isClosing = false;
	}

	// Callback method block /////////////////////////////
	
	public void Open()
	{
		gameObject.SetActive(true);
		isClosing = false;
        // A repeated Open while opening does nothing, but it still reactivates the object and
        // cancels the closing flag.
        if(isOpening)
            return;

        if (HasOnOpen)
        {
            isOpening = true;
            execut(OnOpen);
        }
	}
	public void Close()
	{
		isOpening = false;
        if (isClosing)
            return;

        if (HasOnClose)
        {
            isClosing = true;
            execut(OnClose);
        }
        else
            gameObject.SetActive(false);
	}

	public void ComplateClose()
	{
		if(!isClosing)
			return;

		isClosing = false;
		// Completes only those persistent listeners whose target is a DOEAnimation; listeners
		// added at runtime are not reached.
		for(int i = 0; i < OnClose.GetPersistentEventCount(); i++)
		{
			DOEAnimation tween = OnClose.GetPersistentTarget(i) as DOEAnimation;
			if(tween != null)
				tween.DOComplete();
		}
	}
	public void CompleteOpen()
	{
        if (!isOpening)
            return;

		isOpening = false;
		for(int i = 0; i < OnOpen.GetPersistentEventCount(); i++)
		{
			DOEAnimation tween = OnOpen.GetPersistentTarget(i) as DOEAnimation;
			if(tween != null)
				tween.DOEComplete();
		}
	}
	public void Complete()
	{
		if(isClosing)
			ComplateClose();
		if(isOpening)
			CompleteOpen();
	}

	public override void DOEStoped(IDOEExecutable executable)
	{
		if(countOfPlayingDOECache <= 0)
		{
			Debug.LogErrorFormat("DOEOpeningClosing.DOEStoped : CountOfPlayingDOE is less than or equal to 0. Manager[{0}], DOTweenExtended[{1}]", 
			                     ToString(), executable);
			countOfPlayingDOECache = 0;
			return;
		}
		
		countOfPlayingDOECache--;
		
		// At zero a closing object hides itself; otherwise the opening flag is cleared, so the
		// last animation to stop ends the open.
		if(countOfPlayingDOECache == 0)
		{
			if(OnComplete != null)
				OnComplete();
			
			if(isClosing)
			{
				gameObject.SetActive(false);
				isClosing = false;
			}
			else
				isOpening = false;
		}
	}
}
