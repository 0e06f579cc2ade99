/*
 * Plays the screen and lamp sprite animations and then runs the level-finish flow. Play activates
 * and starts both animators. When the screen animator's clip completes, the handler switches that
 * animator to "ScreenPlayAnimation" and starts a coroutine. The coroutine stops the control
 * effects audio, waits half a second, adds level experience, and then chains the level-up splash
 * and trophy notifications. The handler is subscribed in OnEnable, so the component must be
 * enabled when Play runs for the flow to start.
 */
using System.Collections;
using UnityEngine;
using RC;
using RC.UI;

public class PointerFinishAnimationController : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteAnimator screenAppSpriteAnimator;

    [SerializeField]
    private tk2dSpriteAnimator lightLampSpriteAnimator;

    private void OnEnable()
    {
        this.screenAppSpriteAnimator.AnimationCompleted += screenAppAnimationCompleteDelegate;
    }

    private void OnDisable()
    {
        this.screenAppSpriteAnimator.AnimationCompleted -= screenAppAnimationCompleteDelegate;
    }

    public void Play()
    {
        this.screenAppSpriteAnimator.gameObject.SetActive(true);
        this.lightLampSpriteAnimator.gameObject.SetActive(true);

        this.screenAppSpriteAnimator.Play();
        this.lightLampSpriteAnimator.Play();
    }

    private IEnumerator openSplashFinish()
    {
        AudioManager.StopControlFxAudio();
        yield return new WaitForSeconds(0.5f);

        CoreData.gameMode.AddExperienceByLevel();

        tryOpenlSplashLevelUp();
    }

    /// <summary>
    /// The splash and the notification each get this same method as their close callback. The
    /// method therefore re-runs after each one closes until neither can open, and only then
    /// registers the level-ended splash.
    /// </summary>
    private void tryOpenlSplashLevelUp()
    {
        SplashController splashController = SplashController.Instance;
        SplashLevelUp splashLevelUp = splashController.splashLevelUp;
        TrophyActivityManager notification = TrophyActivityManager.Instance;

        if (splashLevelUp.CanOpenSplash())
        {
            splashLevelUp.OnClose = tryOpenlSplashLevelUp;
            splashLevelUp.OpenSplash();
        }
        else if (notification.CanOpenNotification())
        {
            notification.OpenNotification(tryOpenlSplashLevelUp);
        }
        else
        {
            splashController.RegisterOpenedSplash(SplashController.SplashNames.SplashLevelEnded);
        }
    }

    private void screenAppAnimationCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
    {
        // Unsubscribing first means the completion of the clip started next cannot run the finish
        // flow a second time.
        this.screenAppSpriteAnimator.AnimationCompleted -= screenAppAnimationCompleteDelegate;
        this.screenAppSpriteAnimator.Play("ScreenPlayAnimation");

        StartCoroutine(openSplashFinish());
    }
}
