// Tests of coupons: deep links, the coupon server stand-in, refusals and the server error message.
using RC;
using UnityEngine;
using Xunit;

public class CouponTests
{
    /// <summary>
    /// Every test starts on a fresh host with a new CouponsManager. The returned controller holds
    /// the message box and the coupon reward splash, and the tests watch these splashes.
    /// </summary>
    private static SplashController start()
    {
        Host.Fresh();
        CouponsManager.Init(EngineHost.NewPrefab("CouponsManager").AddComponent<CouponsManager>());
        return MetaScene.Splashes("splashMessageBox", "splashCouponReward");
    }

    /// <summary>A deep link the device hands to the game: the game's own scheme, then the path.</summary>
    private static void link(string path)
    {
        // The scheme comes by reflection from DeepLinkingHandler's private static field protocol,
        // so the links always use the game's own scheme.
        string scheme = (string)typeof(DeepLinkingHandler).GetField("protocol", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        // A new handler is made per link. DidGotUrl gets the whole URL, scheme included.
        new GameObject("DeepLinkingHandler").AddComponent<DeepLinkingHandler>().DidGotUrl(scheme + path);
    }

    [Fact]
    public void CouponFromDeepLinkGrantsItsRewardOnceThenIsRefused()
    {
        SplashController splashes = start();
        int coins = MetaScene.Coins;

        // The query ?from=mail rides along; the reward checks below still expect the coupon id
        // COINS2000.
        link("coupon/COINS2000?from=mail");
        Assert.True(Host.RunUntil(() => splashes.splashCouponReward.gameObject.activeSelf, 500));
        Assert.Equal(coins + 2000, MetaScene.Coins);
        // The reward splash shows its coins section for a coins coupon.
        Assert.True(((GameObject)MetaScene.Get(splashes.splashCouponReward, "coinsContainer")).activeSelf);
        // The redeemed id is kept in the AllCoupons pref array, which is what makes the second
        // link below be refused.
        Assert.Contains("COINS2000", PlayerPrefsX.GetStringArray("AllCoupons"));
        splashes.splashCouponReward.CloseSplash();

        // The same coupon again, this time without the query, gets the already-used text and adds
        // no coins.
        link("coupon/COINS2000");
        Assert.True(Host.RunUntil(() => splashes.splashMessageBox.gameObject.activeSelf, 500));
        Assert.Contains(TextPresets.Get(TextPresets.Already_used_this_coupon), MetaScene.Texts(splashes.splashMessageBox));
        Assert.Equal(coins + 2000, MetaScene.Coins);
    }

    [Theory]
    [InlineData("NOSUCHCOUPON", null)]
    [InlineData("COINS500", "used on the server")]
    public void RefusedCouponGrantsNothing(string id, string usedBefore)
    {
        if (usedBefore != null)
        {
            // Redeemed on another install: the server refuses it although this one never saw it.
            SplashController first = start();
            // The first fresh start redeems the coupon and waits for its reward splash. The second
            // start() below begins over, so only the server's refusal can stop it.
            CouponsManager.Instance.ActivateCoupon(id);
            Assert.True(Host.RunUntil(() => first.splashCouponReward.gameObject.activeSelf, 500));
        }
        SplashController splashes = start();
        int coins = MetaScene.Coins;

        // An unknown id and a redeemed id take the same path: the message box shows, there is no
        // reward splash, the coin count is unchanged and the id is not stored.
        CouponsManager.Instance.ActivateCoupon(id);
        Assert.True(Host.RunUntil(() => splashes.splashMessageBox.gameObject.activeSelf, 500));
        Assert.False(splashes.splashCouponReward.gameObject.activeSelf);
        Assert.Equal(coins, MetaScene.Coins);
        Assert.DoesNotContain(id, PlayerPrefsX.GetStringArray("AllCoupons"));
    }

    [Fact]
    public void ServerErrorShowsTheLocalizedExpiredText()
    {
        SplashController splashes = start();
        // Port 1 on loopback, so the coupon request gets no served answer and the error path runs.
        EngineHost.ServerAddress = "http://127.0.0.1:1";
        Language.SwitchLanguage(LanguageCode.ZH_CN);
        try
        {
            CouponsManager.Instance.ActivateCoupon("COINS2000");
            Assert.True(Host.RunUntil(() => splashes.splashMessageBox.gameObject.activeSelf, 1000));
            string expired = TextPresets.Get(TextPresets.Coupon_expired);
            // A lookup that returned the key itself would pass the Contains check below, so this
            // proves the text was really translated.
            Assert.NotEqual(TextPresets.Coupon_expired, expired);
            Assert.Contains(expired, MetaScene.Texts(splashes.splashMessageBox));
        }
        finally
        {
            // Restored even on failure, since the tests run one after another on the same
            // process-wide state.
            Language.SwitchLanguage(LanguageCode.EN);
        }
    }
}
