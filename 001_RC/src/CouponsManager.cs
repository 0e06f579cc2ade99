/*
 * Redeems coupons by ID through a persistent singleton. Init clones the given component, keeps the
 * clone across scene loads and marks it ready, after which ActivateCoupon can be called. A coupon
 * already marked used is reported at once; otherwise its ID goes to the coupon server as a pooled
 * request from WWWManager. A successful reply is fed into the coupon and applied, and the reaction
 * either shows the coupon's message or hands an enabled coupon to SplashCouponReward, while a
 * failed request shows the expired-coupon text. activeCoupon is the only state the steps share, so
 * the reply handlers act on whichever coupon was activated last.
 */
using System.Collections.Generic;
using RC;
using RC.DataItem;
using RC.UI;
using UnityEngine;

public class CouponsManager : BaseSDKManager
{
    public const string COUPON_SERVER = "https://rc-sync.example/v2/";
    private const string SERVER_PREFIX = "coupon?id=";

    private Coupon activeCoupon;

    private static CouponsManager instanceCache;

    private CouponsManager() { }

    public static CouponsManager Instance
    {
        get { return instanceCache; }
    }

    /// <summary>
    /// True only once Init has created the instance and it has not been disabled since.
    /// </summary>
    public static bool WasInit
    {
        get { if (Instance != null && Instance.InitWasSuccess) return true; else return false; }
    }

    /// <summary>
    /// Runs once: later calls are ignored while an instance exists, even with a different
    /// component. The argument is cloned with Instantiate, and the clone, not the original, becomes
    /// Instance.
    /// </summary>
    public static void Init(CouponsManager couponsManager)
    {
        if (instanceCache == null)
        {
            var container = Instantiate(couponsManager);
            instanceCache = container;

            Instance.InitCouponsManager();
        }
    }

    /// <summary>
    /// Clearing the flag makes WasInit report false while the object is disabled; only
    /// InitCouponsManager sets it again.
    /// </summary>
    private void OnDisable()
    {
        InitWasSuccess = false;
    }

    public void InitCouponsManager()
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("CouponsManager.InitCouponsManager");
        
        // Keeps the manager alive across scene loads so a pending coupon reply still has a
        // receiver.
        DontDestroyOnLoad(gameObject);
        InitWasSuccess = true;
    }

    /// <summary>
    /// Получаем купон и проверяем его на сервере, если он ещё не использован
    /// </summary>
    public void ActivateCoupon(string couponID)
    { 
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("CouponsManager.ActivateCoupon : "+ couponID);

        // Replaces any previous coupon; the reply handlers read this field rather than a captured
        // copy.
        activeCoupon = new Coupon(couponID);

        // A used coupon skips the server and goes straight to the shared reaction, which shows its
        // message.
        if (activeCoupon.IsUsed)
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CouponsManager.ActivateCoupon : Coupon is used: " + couponID);

            couponCallbackReaction(activeCoupon);
            return;
        }

        string request = COUPON_SERVER + SERVER_PREFIX + couponID;

        // generate WWW object
        var post = RC.WWWManager.Instance.NewPOSTRequest(request, 
                                                        new Dictionary<string, string>(), 
                                                        new Dictionary<string, string>());

        // The request only starts on the post's next Update, and its coroutine yields before
        // invoking, so handlers attached after the call still catch the reply.
        post.WWWResponse += wwwResponseCallbackCouponServer;
        post.WWWResponseWithError += wwwResponseErrorCallback;
    }

    private void wwwResponseCallbackCouponServer(WWWPost post, WWW www, Dictionary<string, string> specialData)
    {
        // Unsubscribe
        post.WWWResponse -= wwwResponseCallbackCouponServer;
        post.WWWResponseWithError -= wwwResponseErrorCallback;

        activeCoupon.AddData(www.text);
        // Subscribes before Apply so that a reaction raised during Apply reaches
        // couponCallbackReaction.
        activeCoupon.CallbackReaction += couponCallbackReaction;

        activeCoupon.Apply();
    }

    private void wwwResponseErrorCallback(WWWPost post, WWW www, Dictionary<string, string> specialData)
    {
        // Unsubscribe
        post.WWWResponse -= wwwResponseCallbackCouponServer;
        post.WWWResponseWithError -= wwwResponseErrorCallback;

        // Reached only after WWWPost has used up its retries; a non-empty error shows the
        // expired-coupon text.
        if (!string.IsNullOrEmpty(www.error))
        {
            RC.UI.MessageBox.Message = TextPresets.Get(TextPresets.Coupon_expired);
        }
    }

    private void couponCallbackReaction(Coupon coupon)
    {
        // Drops the subscription made in the success handler; the null check skips this when the
        // method was called directly on the already-used path.
        if (activeCoupon.CallbackReaction != null) activeCoupon.CallbackReaction -= couponCallbackReaction;

        if (coupon.IsUsed)
        {
            RC.UI.MessageBox.Message = coupon.Message;

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CouponsManager.couponCallbackReaction : Coupon is used: " + coupon.ID);
        }
        else
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CouponsManager.couponCallbackReaction : coupon.State: " + coupon.State);

            // Enabled coupons are stored on SplashCouponReward instead of showing a message; every
            // other state shows the coupon's own message.
            switch (coupon.State)
            {
                case Coupon.CouponState.Enable:
                    {
                        if (SplashDevMenu.isLogDebugInfo)
                            Debug.Log("CouponsManager.couponCallbackReaction : sendCongratulationsMessage: " + coupon.CouponData);

                        SplashCouponReward.ActiveCoupon = coupon;
                    }
                    break;

                default:
                    RC.UI.MessageBox.Message = coupon.Message;
                    break;
            }
        }
    }
}
