/*
 * Drives the menu's bike browser, bike and prop purchases, mission start, daily task panel and
 * level panel through text commands, then checks saved preferences, the Global singleton and
 * on-screen text. Each test seeds PlayerPrefs through Start, advances simulated time with "run",
 * and invokes handlers with "call" or "tap". Displayed values come from the "screen" dump, one
 * "name: value" line per element, read through Shown. Tasks are marked complete by copying their
 * target into savedNum, so each panel's completion logic runs without playing a round.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs J13-J20: bikes, props, play, daily tasks, levels and the mission panel, from the start.</summary>
public class BikeLevelTests : GameTest
{
    /// <summary>Saved progress as given, then the app start up to the menu.</summary>
    void Start(params (string key, int value)[] prefs)
    {
        // Prefs are written before Launch so the launched app starts from this saved progress.
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
        Launch();
        Exec("run 1");
    }

    /// <summary>
    /// GameObject.Find returns null when nothing by that name is active, so a missing object fails
    /// here with a null reference rather than an assertion.
    /// </summary>
    static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Returns what follows "name: " on the first matching screen line, so "priceText: 50000" gives
    /// "50000". The +2 skips the colon and the space. First throws if no line matches.
    /// </summary>
    static string Shown(string name) => Exec("screen").Split('\n').First(l => l.StartsWith(name + ": ")).Substring(name.Length + 2);

    /// <summary>
    /// Scans every engine object, so the boxes come back in object order; the tests index them as
    /// if that order follows the task order.
    /// </summary>
    static TaskBox[] Boxes() => Engine.Objects.Select(o => o.GetComponent<TaskBox>()).Where(b => b != null).ToArray();

    /// <summary>
    /// A task counts as done once its saved progress reaches its target, so this marks it complete
    /// without playing.
    /// </summary>
    static void Done(Task t) => t.savedNum = t.target;

    [Fact]
    public void J13_BrowseBikesSlidesCameraAndShowsEachBike()
    {
        Start();
        var set = Get<PlayerSetting>("PlayerSetting");
        var cam = GameObject.Find("Main Camera").transform;
        // At the first bike there is nothing to the left, so the left button starts hidden.
        Assert.False(set.btnLeft.gameObject.activeSelf);
        Exec("call PlayerSetting.rightBtn");
        Exec("run 0.1");
        // Mid-slide the camera sits strictly between the first bike at 0 and the second at about
        // 5.77.
        Assert.InRange(cam.position.x, 0.1f, 5.7f);
        Exec("call PlayerSetting.rightBtn"); // ignored during the slide
        Exec("run 1");
        // Each accepted press moves one bike width of 5.77, so the press during the slide added
        // nothing.
        Assert.Equal(5.77f, cam.position.x, 3);
        Assert.True(set.heads[1].gameObject.activeSelf && set.btnLeft.gameObject.activeSelf && set.btnRight.gameObject.activeSelf);
        // The second bike costs 50000 coins, the amount J14 spends on it.
        Assert.Equal("50000", Shown("priceText"));
        Exec("call PlayerSetting.rightBtn");
        Exec("run 1");
        Assert.Equal(11.54f, cam.position.x, 3);
        // The third bike is the last one, so only its head shows and the right button hides.
        Assert.True(set.heads[2].gameObject.activeSelf && !set.heads[1].gameObject.activeSelf && !set.btnRight.gameObject.activeSelf);
        // The third bike is priced in gems, and J14 spends exactly 100 on it.
        Assert.Equal("100", Shown("priceText"));
        Assert.Equal("0", Shown("playerLevelTxt"));
        Assert.Equal("+100%", Shown("coinPro"));
        Assert.Equal("+200%", Shown("scorePro"));
        // Bar 0's scale is its text divided by 10 here: "2" draws at 0.2.
        Assert.Equal("2", set.progressBar[0].percentText.text);
        Assert.Equal(0.2f, set.progressBar[0].targetImage.transform.localScale.x, 3);
        Assert.Equal("0.8", set.progressBar[1].percentText.text);
        Exec("call PlayerSetting.leftBtn");
        Exec("run 1");
        Assert.Equal(5.77f, cam.position.x, 3);
        // The info panel closes itself between 2.9 s and 3.1 s after it opens.
        Exec("call PlayerSetting.inforCallBack");
        Assert.True(set.inforPanle.gameObject.activeSelf);
        Exec("run 2.9");
        Assert.True(set.inforPanle.gameObject.activeSelf);
        Exec("run 0.2");
        Assert.False(set.inforPanle.gameObject.activeSelf);
    }

    [Fact]
    public void J14_BuyRogueForCoinsAndDirtBikeForGems()
    {
        // The balances equal both prices exactly, so each purchase should leave zero.
        Start(("goldNum", 50000), ("diamondNum", 100));
        Exec("call PlayerSetting.rightBtn");
        Exec("run 1");
        // On a bike not yet owned, upgradeTo buys it and saves unlock1 as 1, meaning owned at
        // level 0; the price then shows the first upgrade, 1250.
        Exec("call PlayerSetting.upgradeTo");
        Assert.Equal(1, PlayerPrefs.GetInt("unlock1"));
        Assert.Equal(0, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal("0", Shown("goldText"));
        Assert.Equal("1250", Shown("priceText"));
        Exec("call PlayerSetting.rightBtn");
        Exec("run 1");
        // Buying the gem bike also makes it the bike in use, hence useBike 2.
        Exec("call PlayerSetting.buyPlayer");
        Assert.Equal(1, PlayerPrefs.GetInt("unlock2"));
        Assert.Equal(0, PlayerPrefs.GetInt("diamondNum"));
        Assert.Equal("0", Shown("diamondText"));
        Assert.Equal(2, Global.In().useBike);
    }

    [Fact]
    public void J15_UpgradeOwnedBikeWithCoins()
    {
        // The first upgrade costs 1250 (the 1249 case below fails), so 1300 leaves 50. unlock0
        // holds level + 1, so 2 shows as level 1.
        Start(("goldNum", 1300));
        Exec("call PlayerSetting.upgradeTo");
        Assert.Equal(2, PlayerPrefs.GetInt("unlock0"));
        Assert.Equal(50, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal("1", Shown("playerLevelTxt"));
        Assert.Equal("1400", Shown("priceText"));
        // Bar 0 reads "0.2" after one level.
        Assert.Equal("0.2", Get<PlayerSetting>("PlayerSetting").progressBar[0].percentText.text);
    }

    [Fact]
    public void TopBikeLevelShowsMax()
    {
        // unlock0 20 is level 19, and 56300 is exactly the last upgrade's price, since the coins
        // end at 0.
        Start(("unlock0", 20), ("goldNum", 56300));
        Exec("call PlayerSetting.upgradeTo");
        var set = Get<PlayerSetting>("PlayerSetting");
        Assert.Equal(21, PlayerPrefs.GetInt("unlock0"));
        Assert.Equal(0, Global.In().goldNum);
        Assert.Equal("20", Shown("playerLevelTxt"));
        Assert.True(set.maxBtn.gameObject.activeSelf);
        // At level 20 the max button replaces the upgrade button and its price.
        Assert.False(set.upGradeBtn.gameObject.activeSelf || set.priceText.gameObject.activeSelf);
    }

    /// <summary>
    /// Each row holds ';'-separated commands and a balance one short of the price: 1249 against
    /// 1250, 49999 against 50000, 99 against 100 gems, and 1499 against the prop's 1500.
    /// </summary>
    [Theory]
    [InlineData("call PlayerSetting.upgradeTo", 1249, 0, "BuyGold")]
    [InlineData("call PlayerSetting.rightBtn;run 1;call PlayerSetting.upgradeTo", 49999, 0, "BuyGold")]
    [InlineData("call PlayerSetting.rightBtn;run 1;call PlayerSetting.rightBtn;run 1;call PlayerSetting.buyPlayer", 60000, 99, "ShopLayer")]
    [InlineData("tap btn1;call PropSetting.upgrade", 1499, 0, "BuyGold")]
    public void TooFewCoinsOrGemsOpensShopAndSpendsNothing(string commands, int gold, int gems, string shop)
    {
        Start(("goldNum", gold), ("diamondNum", gems));
        foreach (var c in commands.Split(';')) Exec(c);
        Assert.NotNull(GameObject.Find(shop));
        // A refused purchase opens the named shop and changes nothing: bike 0 stays owned at level
        // 0 (unlock0 = 1) and the prop stays at level 0.
        Assert.Equal((gold, gems), (Global.In().goldNum, Global.In().diamondNum));
        Assert.Equal((1, 0, 0), (PlayerPrefs.GetInt("unlock0"), PlayerPrefs.GetInt("unlock1"), PlayerPrefs.GetInt("unlock2")));
        Assert.Equal(0, Global.In().propLevel[0]);
    }

    [Fact]
    public void J16_PropUpgradeWithCoins()
    {
        Start(("goldNum", 1500));
        // The btn1 tap on the menu opens the prop panel, whose "goldNum" label shows the upgrade
        // price, not the balance.
        Exec("tap btn1");
        var props = Get<PropSetting>("PropSetting");
        Assert.Equal("1500", Shown("goldNum"));
        // Slot 1 saves its level under timeLevel.
        Exec("tap PropSetting/btn1");
        Assert.True(props.props[1].activeSelf && !props.props[0].activeSelf);
        Exec("call PropSetting.upgrade");
        Assert.Equal(1, PlayerPrefs.GetInt("timeLevel"));
        Assert.Equal(0, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal("1", Shown("upNum"));
        Assert.Equal("+1", Shown("propertyNum"));
        // The balance is 0, yet the label now shows 1750, the next upgrade's price.
        Assert.Equal("1750", Shown("goldNum"));
        // The bar fills a tenth per level, so slot 0 tops out at level 10.
        Assert.Equal(0.1f, props.progress.targetImage.transform.localScale.x, 3);
        Exec("tap PropSetting/btn2");
        Assert.Equal("40000", Shown("goldNum"));
        Assert.Equal("+0%", Shown("propertyNum"));
        Assert.True(props.coin[0].activeSelf);
        Exec("call PropSetting.showInfo");
        Assert.True(props.inforPanle.gameObject.activeSelf);
        Exec("run 3.1");
        Assert.False(props.inforPanle.gameObject.activeSelf);
        // progressTo takes a percentage; within 0.5 s the slider reaches 0.5 and the text reads
        // "50%".
        props.progress.progressTo(50);
        Exec("run 0.5");
        Assert.Equal(0.5f, props.progress._slider.value, 2);
        Assert.Equal("50%", props.progress.percentText.text);
    }

    /// <summary>
    /// Slot 0 saves under propLevel and tops out at 10, with the last step costing 26600; slot 2
    /// saves under coinLevel and tops out at 4, with the last step costing 160000.
    /// </summary>
    [Theory]
    [InlineData(0, "propLevel", 9, 26600)]
    [InlineData(2, "coinLevel", 3, 160000)]
    public void PropTopLevelShowsMax(int slot, string key, int level, int gold)
    {
        Start((key, level), ("goldNum", gold));
        Exec("tap btn1");
        var props = Get<PropSetting>("PropSetting");
        // Slot 0 is already selected when the panel opens, so only the other slots need a tap.
        if (slot > 0) Exec("tap PropSetting/btn" + slot);
        Exec("call PropSetting.upgrade");
        Assert.Equal(level + 1, PlayerPrefs.GetInt(key));
        Assert.Equal(0, Global.In().goldNum);
        Assert.True(props.maxBtn.activeSelf && !props.upBtn.activeSelf);
        Assert.Equal(1f, props.progress.targetImage.transform.localScale.x, 3);
    }

    /// <summary>
    /// With 3 unlocked, mission 3 plays; with 9 unlocked, mission 8 plays, so the start button
    /// never goes past 8.
    /// </summary>
    [Theory]
    [InlineData(3, 3)]
    [InlineData(9, 8)]
    public void J17_StartPlaysHighestUnlockedMission(int unlocked, int mission)
    {
        Start(("unlockLevel", unlocked));
        Exec("call PlayerSetting.startGame");
        // The loading screen comes first and the game scene follows within a second, with the
        // mission saved and held in Global.
        Assert.NotNull(GameObject.Find("Loading"));
        Exec("run 1");
        Assert.NotNull(GameObject.Find("GameScene"));
        Assert.Equal(mission, PlayerPrefs.GetInt("playMission"));
        Assert.Equal(mission, Global.In().playMission);
    }

    [Fact]
    public void J18_DailyTasksPanel()
    {
        Start();
        // The live list is edited before the panel opens, so the panel builds its boxes from it.
        var daily = Global.In().DailyTask;
        Done(daily[1]);
        Exec("tap btn2");
        var layer = Get<TaskLayer>("TaskLayer");
        var boxes = Boxes();
        Assert.Equal(3, boxes.Length);
        for (int i = 0; i < 3; i++)
        {
            // Progress reads as savedNum followed by "/", with the target in its own text.
            Assert.Equal(daily[i].savedNum + "/", boxes[i].curText.text);
            Assert.Equal(daily[i].target.ToString(), boxes[i].targetText.text);
            Assert.Equal(i == 1, boxes[i].completeSp.activeSelf);
        }
        // The finished mark appears only once all three tasks are done.
        Assert.False(layer.finishedSp.activeSelf);
        // timeLable reads "h:m:s" and counts down to local midnight; the 3 s margin absorbs the
        // time between drawing and reading.
        var t = Shown("timeLable").Split(':').Select(int.Parse).ToArray();
        double left = (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
        Assert.InRange(t[0] * 3600 + t[1] * 60 + t[2], left - 3, left + 3);
    }

    /// <summary>
    /// A prise of 49 pays 5000 coins and a prise of 50 pays 5 gems, so the coin and gem prizes
    /// split between these two values.
    /// </summary>
    [Theory]
    [InlineData(49, "x5000", 5000, 0)]
    [InlineData(50, "x5", 0, 5)]
    public void PrizeShownIsThePrizePaid(int prise, string shown, int coins, int gems)
    {
        Start();
        Global.In().prise = prise;
        foreach (var t in Global.In().DailyTask) Done(t);
        Exec("tap btn2");
        var layer = Get<TaskLayer>("TaskLayer");
        Assert.Equal(shown, Shown("priseNum"));
        Assert.True(layer.finishedSp.activeSelf);
        Assert.Equal(coins > 0, layer.coinSp.activeSelf);
        Assert.Equal(gems > 0, layer.diamondSp.activeSelf);
        // getGift pays the shown prize straight into the saved balances.
        Global.In().getGift();
        Assert.Equal((coins, gems), (PlayerPrefs.GetInt("goldNum"), PlayerPrefs.GetInt("diamondNum")));
    }

    [Fact]
    public void J19_LevelButtonsAndUnlock()
    {
        // Level L's tasks are LevelTask[3L..3L+2], so tasks 6 to 8 belong to level 2. Opening the
        // panel sees them all done, raises the unlock to 3 and saves it.
        Start(("unlockLevel", 2));
        for (int i = 6; i < 9; i++) Done(Global.In().LevelTask[i]);
        Exec("tap btn4");
        var panel = Get<LevelPanel>("LevelPanel");
        Assert.Equal(3, PlayerPrefs.GetInt("unlockLevel"));
        var b = panel.allBtns;
        // Levels 1 and 2 are open, level 3 shows the next button, and every later button is locked
        // with its Button disabled.
        Assert.True(b[0].unlockBtn.activeSelf && b[1].unlockBtn.activeSelf && b[2].nextBtn.activeSelf && !b[2].lockBtn.activeSelf);
        Assert.All(b.Skip(3), x => Assert.True(x.lockBtn.activeSelf && !x.lockBtn.GetComponent<UnityEngine.UI.Button>().enabled));
        // The pointer moves 100 per unlocked level: level 3 gives x = 300.
        Assert.Equal(new Vector3(300, 90, 0), panel.pointer.transform.localPosition);
    }

    /// <summary>
    /// Rows hold the starting level, how many of its three tasks are done, and the level expected
    /// afterwards. Two of three leave level 1 as it is, three of three move level 4 to 5, and level
    /// 9, the last, never moves.
    /// </summary>
    [Theory]
    [InlineData(1, 2, 1)]
    [InlineData(4, 3, 5)]
    [InlineData(9, 0, 9)]
    public void LevelUnlocksOnlyWhenAllThreeTasksDone(int level, int done, int after)
    {
        Start(("unlockLevel", level));
        for (int i = 0; i < done; i++) Done(Global.In().LevelTask[3 * level + i]);
        Exec("tap btn4");
        var panel = Get<LevelPanel>("LevelPanel");
        Assert.Equal(after, Global.In().unlockLevel);
        Assert.True(panel.allBtns[after - 1].unlockBtn.activeSelf);
        // Every level above the unlocked one shows a lock: 9 - after of them, and none at 9.
        Assert.Equal(after == 9 ? 0 : 9 - after, panel.allBtns.Count(x => x.lockBtn.activeSelf));
        Assert.Equal(100 * after, panel.pointer.transform.localPosition.x, 3);
    }

    [Fact]
    public void J20_MissionPanelTasksTutorialCloseAndStart()
    {
        Start(("unlockLevel", 3));
        // Only the middle task of level 2 (index 7) is done.
        Done(Global.In().LevelTask[7]);
        Exec("tap btn4");
        Exec("call LevelPanel.showTutorial");
        var mission = Get<LevelMission>("MissionInfo(Clone)");
        Assert.True(mission.tutorial.activeSelf && mission.unlockTitle.activeSelf && !mission.lastTitle.activeSelf);
        // The two undone tasks' stars use _material and the done one does not.
        Assert.Equal(new[] { true, false, true }, mission.star.Select(s => s.material == mission._material));
        var boxes = Boxes();
        Assert.Equal(3, boxes.Length);
        Assert.Equal(Global.In().LevelTask[8].target.ToString(), boxes[2].targetText.text);
        // Closing destroys the cloned panel together with its task boxes.
        Exec("call LevelMission.close");
        Assert.Null(GameObject.Find("MissionInfo(Clone)"));
        Assert.Empty(Boxes());
        // Tapping level 2 reopens its mission panel, and starting it saves playMission 2.
        Exec("tap level2/unlockBtn");
        Exec("call LevelMission.start");
        Exec("run 1");
        Assert.NotNull(GameObject.Find("GameScene"));
        Assert.Equal(2, PlayerPrefs.GetInt("playMission"));
    }

    [Fact]
    public void LastLevelShowsLastTitle()
    {
        // At level 9 the panel shows the last title and a gray button, with no task boxes.
        Start(("unlockLevel", 9));
        Exec("tap btn4");
        Exec("tap level9/unlockBtn");
        var mission = Get<LevelMission>("MissionInfo(Clone)");
        Assert.True(mission.lastTitle.activeSelf && mission.grayBtn.gameObject.activeSelf && !mission.unlockTitle.activeSelf);
        Assert.Empty(Boxes());
    }
}
