using System;
using RC.Currency;
using UnityEngine;
using Xunit;

public class FormatTests
{
    [Fact]
    public void NumbersTimesLanguageMarkerAndSpinSlotsFollowTheirRules()
    {
        Host.Fresh();
        Assert.Equal("1 234 567", 1234567.FormatNumber());
        Assert.Equal("1 500" + TextPresets.COINS, TextFormatter.FormatCurrency(new CurrencyItem(-1500, CurrencyType.COINS)));
        Assert.Equal("FF8000FF", TextFormatter.FormatColorToHex(new Color32(255, 128, 0, 255)));
        Assert.Equal(2.5f, TextFormatter.ConvertStringToFloat("2,5"));

        // The time formats are built from the units of the English table when the text table hooks the language.
        TextPresets.Get(TextPresets.COMPLETED);
        Assert.Equal("01d 05h", TextFormatter.FormatTimeHhmmss(new TimeSpan(1, 5, 3, 0)));
        Assert.Equal("02h 07m", TextFormatter.FormatTimeHhmmss(new TimeSpan(2, 7, 9)));
        Assert.Equal("03m 09s", TextFormatter.FormatTimeHhmmss(189f));
        Assert.Equal("09s", TextFormatter.FormatTimeHhmmss(9f));
        Assert.Equal("04.4s", 4.45.FormatTimeForStopwatcher());
        Assert.Equal("01m 05.2s", 65.2.FormatTimeForStopwatcher());

        try
        {
            Language.SwitchLanguage(LanguageCode.KO);
            Assert.Equal("①" + TextPresets.COMPLETED, TextPresets.Get(TextPresets.COMPLETED));
            Assert.Equal("①" + TextPresets.COMPLETED + "!", TextPresets.GetFormat("{0}!", TextPresets.COMPLETED));
            Assert.Equal("①09TEXT_FORMATTER_S", TextFormatter.FormatTimeHhmmss(9f));
        }
        finally
        {
            Language.SwitchLanguage(LanguageCode.EN);
        }
        Assert.Equal(TextPresets.COMPLETED, TextPresets.Get(TextPresets.COMPLETED));

        DateTime today = DateTime.Now.Date;
        var spinsTimes = new System.Collections.Generic.List<DateTime>(TimerPresets.SpinsTimes);
        TimerPresets.SpinsTimes.Clear();
        TimerPresets.SpinsTimes.AddRange(new[] { today.AddHours(17), today.AddHours(5) });
        try
        {
            Assert.Equal(today.AddHours(5), TimerPresets.TimeToGiveSpin(today.AddHours(-1)));
            Assert.Equal(today.AddHours(17), TimerPresets.TimeToGiveSpin(today.AddHours(6)));
            Assert.Equal(today.AddDays(1).AddHours(5), TimerPresets.TimeToGiveSpin(today.AddHours(18)));
        }
        finally
        {
            TimerPresets.SpinsTimes.Clear();
            TimerPresets.SpinsTimes.AddRange(spinsTimes);
        }
    }

    [Fact]
    public void ShortfallDialogAndCoinShopShowTheMissingAmount()
    {
        EconomyTests.Profile(coins: 300, crystals: 50);
        RC.UI.MessageBox box = EconomyTests.Popups();

        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => { });
        Assert.StartsWith("You need 200" + TextPresets.COINS + " more to purchase this", EconomyTests.Text(box, "messageText"));
        box.CloseSplash();

        CurrencyManager.TryBuy(new CurrencyItem(80, CurrencyType.CRYSTALS), CurrencyManager.REASON_OF_CHANGE.buy_ticket, "ticket", s => { });
        Assert.Equal("You need 30" + TextPresets.CRYSTALS + " more to purchase this", EconomyTests.Text(box, "messageText"));
        EconomyTests.Click(box, "btnGetCoins");
        Assert.Equal("You need 30 more crystals", EconomyTests.Text(SplashController.Instance.splashCoinsShop, "messageText"));
    }
}
