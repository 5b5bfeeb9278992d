/*
 * Drives the main menu through the host's command strings ("run", "tap", "call", "key", "screen")
 * and checks the results in PreSetting's fields, in PlayerPrefs and in the phone calls that Phone
 * captures. Each test begins with Start, which launches and runs one second so the menu scene
 * exists. Restart clears Global and launches again on the same save data, which is how the tests
 * tell saved state from state held only in memory. Online builds a player who has already played
 * today, so the relaunch does not zero the online time, and then hands back that menu's TimeGift.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu (jobs J4..J12): tabs, totals, shops, settings, limited event, online gifts.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Read on each use, so after a restart it refers to the new menu rather than the one from the
    /// earlier launch.
    /// </summary>
    static PreSetting Menu => PreSetting.Instance;

    /// <summary>
    /// After the launch, one second of frames lets the loading scene finish its load of the menu,
    /// so every test starts on a built PreSetting.
    /// </summary>
    void Start() { Launch(); Exec("run 1"); }

    /// <summary>The app started again on the same save data, with a fresh Global.</summary>
    void Restart()
    {
        // Only Global is cleared before launching again; the PlayerPrefs and database in the test
        // folder stay, so the test sees what the game saved.
        FreshGlobal();
        Start();
    }

    /// <summary>
    /// The in-memory totals, compared against the saved PlayerPrefs values to show that both change
    /// together.
    /// </summary>
    static Global G => Global.In();

    [Fact]
    public void J4_TabsSwitchPanelsLeaderboardAndSlide()
    {
        PlayerPrefs.SetInt("maxScore", 4321);
        Start();
        Exec("tap btn1");
        Exec("run 1");
        Assert.Equal(-25, Menu.btn[0].rectTransform.anchoredPosition.x, 3);
        Exec("tap btn0");
        // Right after the tap, one step of the slide has run: btn0 has moved from -25 to -23 and
        // btn1 has started toward -25. After another second they rest at 0 and -25.
        Assert.Equal(-23, Menu.btn[0].rectTransform.anchoredPosition.x, 3);
        Assert.Equal(-2, Menu.btn[1].rectTransform.anchoredPosition.x, 3);
        Exec("run 1");
        Assert.Equal(0, Menu.btn[0].rectTransform.anchoredPosition.x, 3);
        Assert.Equal(-25, Menu.btn[1].rectTransform.anchoredPosition.x, 3);
        Assert.True(Menu.m_playerSetPanle.gameObject.activeSelf);
        Exec("tap btn1");
        Assert.True(Menu.propPanel.activeSelf);
        Assert.False(Menu.m_playerSetPanle.gameObject.activeSelf);
        Exec("tap btn2");
        Assert.True(Menu.taskPanel.activeSelf);
        Assert.False(Menu.propPanel.activeSelf);
        Exec("tap btn4");
        Assert.True(Menu.levelPanel.activeSelf);
        Exec("tap btn5");
        Assert.True(Menu.m_setPanle.gameObject.activeSelf);
        Assert.False(Menu.levelPanel.activeSelf);
        // The leaderboard tab sends the saved best score 4321 to the phone before showing the
        // board. It switches no panel, so the settings panel stays open and btn5 keeps the green
        // sprite while btn3 turns yellow.
        var log = Phone(() => Exec("tap btn3"));
        Assert.Contains("phone: submitScore(4321)", log);
        Assert.Contains("phone: showLeaderboard()", log);
        Assert.True(Menu.m_setPanle.gameObject.activeSelf);
        Assert.Same(Menu.greenSp, Menu.btn[5].sprite);
        Assert.Same(Menu.yellowSp, Menu.btn[3].sprite);
    }

    [Fact]
    public void J5_TotalsShownAndSavedShopsOpenIconGift()
    {
        PlayerPrefs.SetInt("goldNum", 5000);
        PlayerPrefs.SetInt("diamondNum", 50);
        Start();
        // costCoin subtracts, so 5000 - 1200 gives 3800. costDiamond with -7 adds, so 50 - (-7)
        // gives 57.
        Exec("call PreSetting.costCoin 1200");
        Exec("call PreSetting.costDiamond -7");
        var screen = Exec("screen");
        Assert.Contains("goldText: 3800", screen);
        Assert.Contains("diamondText: 57", screen);
        Assert.Equal(3800, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal(57, PlayerPrefs.GetInt("diamondNum"));
        Exec("call PreSetting.buyCoin");
        Assert.True(Menu.m_buyGoldPanle.activeSelf);
        Exec("call PreSetting.buyDiamonds");
        Assert.True(Menu.m_buyDiamond.activeSelf);
        Assert.True(Menu.iconGift.activeSelf);
        Assert.Contains("phone: showIcon(1, 0, 0)", Phone(() => Exec("call PreSetting.iconCallBack")));
    }

    [Fact]
    public void Back_ClosesGemShopThenCoinShopThenAsksExitAd_BannerFollows()
    {
        Start();
        Assert.Contains("phone: hideBanner()", Phone(() => Exec("call PreSetting.buyCoin")));
        Assert.Contains("phone: hideBanner()", Phone(() => Exec("call PreSetting.buyDiamonds")));
        // The first Escape closes only the gem shop and leaves the banner hidden, because the coin
        // shop is still open beneath it.
        var log = Phone(() => Exec("key Escape"));
        Assert.False(Menu.m_buyDiamond.activeSelf);
        Assert.True(Menu.m_buyGoldPanle.activeSelf);
        Assert.DoesNotContain("showBanner", log);
        Assert.Contains("phone: showBanner()", Phone(() => Exec("key Escape")));
        Assert.False(Menu.m_buyGoldPanle.activeSelf);
        // With no shop open, Escape asks the phone for the exit ad.
        Assert.Contains("phone: showExitAD()", Phone(() => Exec("key Escape")));
        Exec("call PreSetting.buyDiamonds");
        Assert.Contains("phone: showBanner()", Phone(() => Exec("call ShopLayer.close")));
    }

    [Fact]
    public void J6_AfterFirstPlayMenuOpensLevelTabAndTutorialOnce()
    {
        Start();
        Assert.False(Menu.levelPanel.activeSelf);
        // A saved play count of 1 makes the next launch open the level tab with its button green
        // and show the tutorial. The launch after that is back on the player panel, so this
        // happens only once.
        PlayerPrefs.SetInt("playTimes", 1);
        Restart();
        Assert.True(Menu.levelPanel.activeSelf);
        Assert.Same(Menu.greenSp, Menu.btn[4].sprite);
        Assert.NotNull(GameObject.Find("tutorial"));
        Restart();
        Assert.False(Menu.levelPanel.activeSelf);
        Assert.True(Menu.m_playerSetPanle.gameObject.activeSelf);
    }

    [Fact]
    public void J7_SoundAndMusicSavedAndRestoredLanguagePicked()
    {
        Start();
        Exec("tap btn5");
        // Both callbacks switch their setting off. The music source is muted and 0 is saved for
        // both keys.
        Exec("call Setting.settingMusicCallBack");
        Exec("call Setting.settingSoundCallBack");
        Assert.True(Menu._bgMusic.mute);
        Assert.Equal(0, PlayerPrefs.GetInt("bgMusicOn"));
        Assert.Equal(0, PlayerPrefs.GetInt("effectOn"));
        Exec("call Setting.showLanguage m_languagePanel");
        Assert.True(Menu.m_setPanle.m_languagePanel.gameObject.activeSelf);
        Exec("call Setting.selectLanguage flag2");
        Assert.Equal("flag2", Menu.m_setPanle.m_language.sprite.name);
        Assert.False(Menu.m_setPanle.m_languagePanel.gameObject.activeSelf);

        Restart();
        Assert.True(Menu._bgMusic.mute);
        Exec("tap btn5");
        // With both settings saved as 0, the restored toggles read isOn true. Calling the
        // callbacks again switches sound and music back on, saving 1 for music.
        Assert.True(Menu.m_setPanle._bgOnToggle.isOn);
        Assert.True(Menu.m_setPanle._effectOnToggle.isOn);
        Assert.False(Menu.soundCtr.Sound.isPlaying);
        Exec("call Setting.settingSoundCallBack");
        Exec("call Setting.settingMusicCallBack");
        Exec("tap btn0");
        Assert.True(Menu.soundCtr.Sound.isPlaying);
        Assert.False(Menu._bgMusic.mute);
        Assert.Equal(1, PlayerPrefs.GetInt("bgMusicOn"));
    }

    [Fact]
    public void J8_LimitedEventCountsDownSurvivesRestartAndPaysOnce()
    {
        Start();
        // The start of the limited event is saved as a positive count of seconds from a fixed
        // reference time, the same one the theory below computes.
        int start = PlayerPrefs.GetInt("limitStart");
        Assert.True(start > 0);
        // The countdown shows the full hour, or at most a few seconds less.
        Assert.Matches(@"_timeText: (60:00|59:5\d)", Exec("screen"));
        Restart();
        Assert.Equal(start, PlayerPrefs.GetInt("limitStart"));
        Assert.True(Menu._limit.gameObject.activeSelf);
        Exec("call LimitTask.show");
        Assert.True(Menu._limit.limitLayer.activeSelf);
        Assert.False(Menu._limit.complete.activeSelf);
        Exec("call LimitTask.close");
        Assert.False(Menu._limit.limitLayer.activeSelf);
        // Starting the event's level pays 5 gems, sets playMission to 9 and loads GameScene within
        // two seconds.
        Exec("call LimitTask.play");
        Exec("run 2");
        Assert.Equal(5, PlayerPrefs.GetInt("diamondNum"));
        Assert.Equal(9, PlayerPrefs.GetInt("playMission"));
        Assert.NotNull(GameObject.Find("GameScene"));
        Restart();
        Exec("call LimitTask.show");
        Assert.True(Menu._limit.complete.activeSelf);
        // After the restart the event shows as complete, and playing it again pays nothing: the
        // gems stay at 5.
        Exec("call LimitTask.play");
        Assert.Equal(5, G.diamondNum);
    }

    [Theory]
    [InlineData(3590, true)]
    [InlineData(3610, false)]
    public void LimitedEvent_EndsAfterTheHour(int secondsAgo, bool on)
    {
        PlayerPrefs.SetInt("firstRunLimit", 1);
        // The event's start is placed secondsAgo before now. 3590 leaves 10 seconds of the hour,
        // so the event stays on and shows 00:xx. 3610 is past the hour, so it is hidden and the
        // saved start no longer counts as positive.
        PlayerPrefs.SetInt("limitStart", (int)(DateTime.Now - new DateTime(2016, 12, 1)).TotalSeconds - secondsAgo);
        Start();
        Assert.Equal(on, Menu._limit.gameObject.activeSelf);
        Assert.Equal(on, Menu._limit.rollBack.activeSelf);
        Assert.Equal(on, PlayerPrefs.GetInt("limitStart") > 0);
        if (on) Assert.Matches(@"_timeText: 00:\d\d", Exec("screen"));
        Restart();
        Assert.Equal(on, Menu._limit.gameObject.activeSelf);
    }

    /// <summary>The menu of a player who already played today, with that many seconds online.</summary>
    TimeGift Online(int seconds)
    {
        // The first launch records today as played. Without it the relaunch is a new day, and a
        // new day resets onLineTime to 0.
        Start();
        PlayerPrefs.SetInt("onLineTime", seconds);
        Restart();
        return GameObject.Find("TimeGift").GetComponent<TimeGift>();
    }

    [Fact]
    public void J9_OnlineSecondsCountedSavedEvery3sWithCountdowns()
    {
        Online(0);
        // The thresholds are 300, 600 and 1800 seconds. After 3 seconds online, 297, 597 and 1797
        // seconds remain: 04:57, 09:57 and 29:57.
        Exec("run 3");
        var screen = Exec("screen");
        Assert.Contains("timeTxt0: 04:57", screen);
        Assert.Contains("timeTxt1: 09:57", screen);
        Assert.Contains("timeTxt2: 29:57", screen);
        Assert.Equal(3, PlayerPrefs.GetInt("onLineTime"));
        // The fourth second updates the countdown but not the save, which is written every 3
        // seconds.
        Exec("run 1");
        Assert.Contains("timeTxt0: 04:56", Exec("screen"));
        Assert.Equal(3, PlayerPrefs.GetInt("onLineTime"));
    }

    [Theory]
    [InlineData(0, 2000, 0)]
    [InlineData(1, 5000, 0)]
    [InlineData(2, 0, 10)]
    public void OnlineGift_EnabledAtThresholdPaysOnceADay(int id, int coins, int gems)
    {
        // The test starts one second short of the gift's threshold, so one more second enables the
        // button and its countdown reads 00:00. From zero totals, gift 0 pays 2000 coins, gift 1
        // pays 5000 coins and gift 2 pays 10 gems.
        var gift = Online(new[] { 300, 600, 1800 }[id] - 1);
        Assert.False(gift.claimBtn[id].interactable);
        Exec("run 1");
        Assert.True(gift.claimBtn[id].interactable);
        Assert.Contains($"timeTxt{id}: 00:00", Exec("screen"));
        Exec($"call TimeGift.getGift {id}");
        Assert.Equal(coins, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal(gems, PlayerPrefs.GetInt("diamondNum"));
        Assert.Equal(1, PlayerPrefs.GetInt("giftGeted" + id));
        // On the same day the claimed flag holds, so once the threshold is reached the claimed
        // marker shows instead of the claim button.
        gift = Online(new[] { 300, 600, 1800 }[id]);
        Assert.False(gift.claimBtn[id].gameObject.activeSelf);
        Assert.True(gift.claimedBtn[id].activeSelf);
    }

    [Fact]
    public void J10_GemShopAsksStoreOnlyTheStoreCallbackPays()
    {
        Start();
        Exec("call PreSetting.buyDiamonds");
        // Shop item 3 is asked of the store as item 2, and asking alone adds no gems.
        Assert.Contains("phone: buyStuff(2)", Phone(() => Exec("call ShopLayer.buyStuff 3")));
        Exec("run 1");
        Assert.Equal(0, G.diamondNum);
        // The host refuses buySuccess as a command. Only the store's callback, called directly
        // below, pays.
        Assert.StartsWith("refused", Exec("call ShopLayer.buySuccess"));
        // Item 3 pays 130 gems and adds 4.99 to the money spent. That puts the total past 3, which
        // switches ads off and hides the banner.
        var log = Phone(Menu.m_buyDiamond.GetComponent<ShopLayer>().buySuccess);
        Assert.Contains("diamondText: 130", Exec("screen"));
        Assert.Equal(130, PlayerPrefs.GetInt("diamondNum"));
        Assert.Equal(4.99f, PlayerPrefs.GetFloat("totalMoney"), 3);
        Assert.Equal(1, PlayerPrefs.GetInt("noAdVersion"));
        Assert.True(G.noAdVersion);
        Assert.Contains("phone: hideBanner()", log);
    }

    [Theory]
    [InlineData(0f, false)]
    [InlineData(2.5f, true)]
    public void GemShop_AddsUpMoneySpentAdsOffPast3(float spent, bool noAd)
    {
        PlayerPrefs.SetFloat("totalMoney", spent);
        Start();
        Exec("call PreSetting.buyDiamonds");
        Exec("call ShopLayer.buyStuff 1");
        // Item 1 pays 20 gems and adds 0.99. From 0 the total of 0.99 keeps ads on; from 2.5 the
        // total of 3.49 switches them off.
        Menu.m_buyDiamond.GetComponent<ShopLayer>().buySuccess();
        Assert.Equal(20, G.diamondNum);
        Assert.Equal(spent + 0.99f, PlayerPrefs.GetFloat("totalMoney"), 3);
        Assert.Equal(noAd, G.noAdVersion);
    }

    [Theory]
    [InlineData(70, 0, 77000, false)]
    [InlineData(69, 69, 0, true)]
    public void J11_CoinShopTradesGemsOrOpensGemShop(int gems, int gemsAfter, int coins, bool gemShop)
    {
        PlayerPrefs.SetInt("diamondNum", gems);
        Start();
        Exec("call PreSetting.buyCoin");
        // Coin item 2 trades 70 gems for 77000 coins. With 69 gems nothing changes and the gem
        // shop opens instead.
        Exec("call BuyGold.buyStuff 2");
        Assert.Equal(gemsAfter, PlayerPrefs.GetInt("diamondNum"));
        Assert.Equal(coins, PlayerPrefs.GetInt("goldNum"));
        Assert.Contains("goldText: " + coins, Exec("screen"));
        Assert.Equal(gemShop, Menu.m_buyDiamond.activeSelf);
    }

    [Fact]
    public void J12_ModifyGoldHiddenSetsTypedTotals()
    {
        PlayerPrefs.SetInt("goldNum", 100);
        Start();
        Assert.False(Menu.inputSetting.activeSelf);
        var modify = Engine.All.First(o => o.name == "ModifyGold").GetComponent<ModifyGold>();
        modify._gold.text = "12345";
        modify.modifyGold();
        modify._diamond.text = "77";
        modify.modifyDiamond();
        Assert.Equal(12345, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal(77, PlayerPrefs.GetInt("diamondNum"));
        Assert.Contains("goldText: 12345", Exec("screen"));
        // Text that is not a number makes the parse throw FormatException, and the gold total
        // stays at 12345.
        modify._gold.text = "lots";
        Assert.Throws<FormatException>(modify.modifyGold);
        Assert.Equal(12345, G.goldNum);
    }
}
