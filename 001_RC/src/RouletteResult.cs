using System;
using UnityEngine;

/// <summary>
/// Shows the prize of a roulette spin for showTime seconds, then hides and raises OnComplete.
/// </summary>
public class RouletteResult : MonoBehaviour
{
    [SerializeField]
    private float showTime = 2f;

    /// <summary>
    /// Raised once the result has been shown.
    /// </summary>
    public Action OnComplete;

    public void Show()
    {
        gameObject.SetActive(true);
        CancelInvoke("complete");
        Invoke("complete", showTime);
    }

    private void complete()
    {
        gameObject.SetActive(false);
        Action onComplete = OnComplete;
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
