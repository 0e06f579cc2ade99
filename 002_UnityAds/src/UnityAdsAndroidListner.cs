/*
 * Receives ad callbacks as string messages and republishes them as C# events that UnityAdsAndroid
 * subscribes to. The private handlers are not called from C# code here; their names and signatures
 * are the entry points, and each only invokes its matching event.
 */
using UnityEngine;


public class UnityAdsAndroidListner : MonoBehaviour
{
    public delegate void AdReadyCallback(string placementId);
    public delegate void AdErrorCallback(string message);
    public delegate void AdStartedCallback(string placementId);
    public delegate void AdFinishedCallback(string message);
    public delegate void AdClickedCallback(string placementId);

    public event AdReadyCallback AdReady = delegate (string a) { };
    public event AdErrorCallback AdError = delegate (string a) { };
    public event AdStartedCallback AdStarted = delegate (string a) { };
    /// <summary>
    /// Unlike the base-class event, finish carries the raw "placementId|state" string;
    /// UnityAdsAndroid splits it.
    /// </summary>
    public event AdFinishedCallback AdFinished = delegate (string a) { };
    public event AdClickedCallback AdClicked = delegate (string a) { };

    private void OnAdReady(string placementId)
    {
        AdReady(placementId);
    }

    private void OnAdError(string message)
    {
        AdError(message);
    }

    private void OnAdStarted(string placementId)
    {
        AdStarted(placementId);
    }

    private void OnAdFinished(string message)
    {
        AdFinished(message);
    }

    private void OnAdClicked(string placementId)
    {
        AdClicked(placementId);
    }
}
