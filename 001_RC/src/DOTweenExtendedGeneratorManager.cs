/*
 * Copies the DOEAnimation components of a template object onto each button at Awake, then restarts
 * them by id and counts how many are playing. The copies report back through DOEStarted and
 * DOEStoped because ForceRun sets this manager as their Source. When the count drops to zero
 * during a run, OnComplate fires and isRuning clears. TryRun starts a run only while isRuning is
 * false.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class DOTweenExtendedGeneratorManager : MonoBehaviour, DOEAbstractManager, IDOEExecutable
{
    [SerializeField]
    GameObject[] buttons;
    [SerializeField]
    DOEAnimation animations;

    public UnityEvent OnComplate;

    DOEAnimation[] animButtons;

    DOEAbstractManager sourceCache;
    public DOEAbstractManager Source
    {
        get { return sourceCache; }
        set { sourceCache = value; }
    }

    int countOfPlayingDOECache;
    public int CountOfPlayingDOE
    {
        get { return countOfPlayingDOECache; }
    }

    public bool IsPlaying
    {
        get { return countOfPlayingDOECache > 0; }
    }

    protected virtual void Awake()
    {
        // The template animations are read from the animations object, and the buttons receive
        // copies.
        var components = animations.GetComponents<DOEAnimation>();
        animButtons = new DOEAnimation[buttons.Length];
        for (int j = 0; j < buttons.Length; j++)
        {
            foreach (var item in components)
            {
                var newItem = buttons[j].AddComponent<DOEAnimation>();
                item.CopyFields(newItem);
                animButtons[j] = newItem;
                // The tween is built here, before any run. For from-style animations it jumps to
                // its end straight away.
                newItem.CreateTween();
                if (newItem.isFrom)
                {
                    newItem.tween.Complete();
                }
            }
        }
    }

    /// <summary>
    /// Starts true, so TryRun does nothing until the playing count has once drained to zero.
    /// ForceRun never checks it.
    /// </summary>
    bool isRuning = true;
    public void TryRun(string id)
    {
        if (isRuning)
        {
            return;
        }
        ForceRun(id);
    }
    public void ForceRun(string id)
    {
        foreach (var item in animButtons)
        {
            item.Source = this;
            // Setting Source first makes each copy report its start and stop to this manager.
            item.DOERestartById(id);
        }
    }

    public void DOEStarted(IDOEExecutable executable)
    {
        countOfPlayingDOECache++;
    }
    public void DOEStoped(IDOEExecutable executable)
    {
        // More stops than starts: the error is logged and the count is held at zero instead of
        // going negative.
        if (countOfPlayingDOECache <= 0)
        {
            Debug.LogError("DOTweenExtendedGeneratorManager.DOEStoped : CountOfPlayingDOE is less than or equal to 0. Manager[" + this + "], DOTweenExtended[ " + executable + " ]");
            countOfPlayingDOECache = 0;
            return;
        }
        countOfPlayingDOECache--;
        // Example: three copies start, so the count is 3. After the third stop the count reaches 0
        // and OnComplate runs once; isRuning then stays false, so later drains don't fire it
        // again.
        if (countOfPlayingDOECache == 0 && isRuning)
        {
            isRuning = false;
            if (OnComplate != null)
            {
                OnComplate.Invoke();
            }
        }
    }
    public void ManagerOfDOEExecutableChanged(IDOEExecutable executable)
    {
        // A copy moving to another manager is counted here the same way as one that stopped.
        DOEStoped(executable);
    }
}
