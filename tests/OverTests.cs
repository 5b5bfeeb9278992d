/*
 * Plays runs out to the revive, pause, pre-run gift and game-over screens, and checks the Global
 * singleton, PlayerPrefs, time scale and the calls reported as "phone: name(args)". Ride skips
 * both tutorials, starts from the menu and rides 2 s. TimeOut and End finish a run by timeout or
 * by game over, Phone returns the call log of an action, and "watched X" completes a video for X,
 * which then pays its reward. Fixed Random seeds make the gift rolls repeatable.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J27 revive, J28 pause, J29 gift before a run, J30 game over.</summary>
public class OverTests : GameTest
{
    /// <summary>
    /// GameObject.Find sees only active objects, so On means shown.
    /// </summary>
    static bool On(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Read on each access, so it follows the new bike after a restart.
    /// </summary>
    static GameScene Ui => Player.Instance.m_uiLayer;

    /// <summary>Saved progress past the tutorials, start from the menu, ride 2 s.</summary>
    void Ride()
    {
        // These two prefs skip the tutorials, so startGame goes straight into a run.
        PlayerPrefs.SetInt("tutorial", 0);
        PlayerPrefs.SetInt("showLevelTutorial", 1);
        Launch();
        Exec("run 1");
        Exec("call PlayerSetting.startGame");
        Exec("run 2");
    }

    [Fact]
    public void J27_CountdownVideoReviveTooFewGemsShopThenRunEndsAtZero()
    {
        // 9 gems is one short of the second revive's price of 10.
        PlayerPrefs.SetInt("diamondNum", 9);
        Ride();
        Exec("run 17.5"); // into the block on piece 3
        Assert.True(On("RebornLayer"));
        // The revive panel halts the bike and counts down from 9.
        Assert.False(Player.Instance.start);
        Assert.Contains("timeTxt: 9", Exec("screen"));
        Assert.True(On("vedioBtn"));
        Assert.Contains("phone: playVedio()", Phone(() => Exec("call RebornLayer.ADReborn")));
        Exec("watched GameScene");
        Assert.False(On("RebornLayer"));
        Assert.True(Player.Instance.start && On("flyMc"));
        // A video revive refills the time to its total and restarts the bike under a rocket.
        Assert.Equal(Ui.timeTotal, Ui.timeLeft, 1);

        // The second timeout asks 10 gems and offers no video, since the video revive is offered
        // once.
        TimeOut();
        Exec("run 1");
        Assert.Contains("price: 10", Exec("screen"));
        Assert.False(On("vedioBtn"));
        // Too few gems opens the shop over the revive panel and spends nothing; the countdown
        // stays at 9 while the shop is open.
        Exec("call RebornLayer.diamondReborn");
        Assert.True(On("ShopLayer") && On("RebornLayer"));
        Assert.Equal(9, Global.In().diamondNum);
        Exec("run 3");
        Assert.Contains("timeTxt: 9", Exec("screen"));
        Exec("call GameScene.closeBuy");
        Assert.False(On("ShopLayer"));
        // After the shop closes, 8 s take the count from 9 to 1, and one more second ends the run.
        Exec("run 8");
        Assert.Contains("timeTxt: 1", Exec("screen"));
        Assert.False(On("GameOver"));
        Exec("run 1");
        Assert.True(On("GameOver") && Player.Instance.over);
        Assert.False(On("RebornLayer"));
    }

    [Fact]
    public void J27_GemRevivesCost5Then10Then15()
    {
        PlayerPrefs.SetInt("diamondNum", 30);
        Ride();
        // Gem revives cost 5, 10, then 15, so 30 gems fall to 25, 15 and 0, both in memory and in
        // prefs.
        foreach (var (price, left) in new[] { (5, 25), (10, 15), (15, 0) })
        {
            TimeOut();
            Assert.Contains("price: " + price, Exec("screen"));
            Exec("call RebornLayer.diamondReborn");
            Assert.Equal(left, Global.In().diamondNum);
            Assert.Equal(left, PlayerPrefs.GetInt("diamondNum"));
            Assert.False(On("RebornLayer"));
            Assert.True(Player.Instance.start && On("flyMc"));
            Exec("run 8"); // the rocket lands and its bar hides
        }
    }

    [Fact]
    public void J28_PauseStopsTime_EscapeResumes_BackgroundPauses()
    {
        Ride();
        Exec("tap m_restartBtn");
        Assert.True(On("PauseLayer"));
        // Pause sets timeScale to 0, so the bike's position and the time left stay frozen.
        Assert.Equal(0, Time.timeScale);
        float x = Player.Instance.transform.position.x, left = Ui.timeLeft;
        Exec("run 1");
        Exec("key Escape"); // within 1.2 s of opening: ignored
        Assert.True(On("PauseLayer"));
        Assert.Equal(x, Player.Instance.transform.position.x);
        Assert.Equal(left, Ui.timeLeft);
        // 1.3 s after opening, Escape closes the pause and timeScale returns to 1.
        Exec("run 0.3");
        Exec("key Escape");
        Assert.False(On("PauseLayer"));
        Assert.Equal(1, Time.timeScale);
        Exec("run 1");
        // One second of riding covers more than 4 units.
        Assert.True(Player.Instance.transform.position.x > x + 4);
        Exec("key Escape");
        Assert.True(On("PauseLayer"));
        Exec("call PauseLayer.resume");
        Assert.False(On("PauseLayer"));
        var pause = Ui.pauseLayer.GetComponent<PauseLayer>();
        pause.pauseAd.SetActive(false); // as a pause with no native ad leaves it
        // Going to the background opens the pause with the ad view turned back on, and the meters
        // stop until resume.
        Exec("background");
        Assert.True(pause.pauseAd.activeSelf && !pause.pauseNoAd.activeSelf);
        Assert.True(On("PauseLayer"));
        Assert.Equal(0, Time.timeScale);
        int meters = Ui.meter;
        Exec("run 1");
        Assert.Equal(meters, Ui.meter);
        Exec("call PauseLayer.resume");
        Exec("run 1");
        Assert.True(Ui.meter > meters);
    }

    [Theory]
    [InlineData("PauseLayer.mainMenu", "PreSetting")]
    [InlineData("PauseLayer.restart", "GameScene")]
    [InlineData("GameOver.mainMenu", "PreSetting")]
    [InlineData("GameOver.restart", "GameScene")]
    public void J28_J30_MainMenuAndRestartGoThroughLoading(string button, string scene)
    {
        Ride();
        var bike = Player.Instance;
        // The pause rows open the pause through its button; the others end the run.
        if (button.StartsWith("Pause")) Exec("tap m_restartBtn"); else End();
        Exec("call " + button);
        Exec("run 0.6");
        Assert.True(On("Loading"));
        // Whichever screen the run ended on, timeScale is 1 again by the time loading shows.
        Assert.Equal(1, Time.timeScale);
        Exec("run 2");
        Assert.False(On("Loading") || On("GameOver"));
        Assert.True(On(scene));
        // A restart builds a new Player that starts riding at once.
        if (scene == "GameScene") Assert.True(Player.Instance != bike && Player.Instance.start);
    }

    [Fact]
    public void J28_NoPauseOnGiftOfferRevivePanelOrGameOver()
    {
        // A saved count of 5 plays brings the gift offer before the run.
        PlayerPrefs.SetInt("playTimes", 5);
        Ride();
        Assert.True(On("GiftLayer"));
        Exec("key Escape");
        Engine.Broadcast("OnApplicationPause", false);
        Assert.False(On("PauseLayer"));
        Exec("call GiftLayer.playGame");
        // While the revive panel is up, neither Escape nor the pause button pauses.
        TimeOut();
        Exec("key Escape");
        Exec("tap m_restartBtn");
        Assert.False(On("PauseLayer"));
        Exec("call RebornLayer.close"); // game over
        Exec("key Escape");
        Assert.False(On("PauseLayer"));
        Assert.Equal(1, Time.timeScale);
    }

    /// <summary>
    /// Rows hold the seed, the prize sprite, its text, the coin and score multipliers, and the
    /// added seconds. Each seed fixes one roll, noted beside it.
    /// </summary>
    [Theory]
    [InlineData(1, "coinSp", "x2", 2, 1, 0)]  // roll 24
    [InlineData(5, "scoreSp", "x2", 1, 2, 0)] // roll 33, the first score roll
    [InlineData(0, "timeSp", "20", 1, 1, 20)] // roll 72
    public void J29_GiftFromFifthPlay_WatchedGrantsOneBonus_ThenPlay(int seed, string sprite, string prize, int gold, int score, int time)
    {
        PlayerPrefs.SetInt("playTimes", 5);
        Ride();
        // Going to the background while the gift is offered does not pause.
        Exec("background");
        Assert.True(On("GiftLayer") && On("boxSp") && On("showAd"));
        Assert.False(Player.Instance.start || On("playBtn") || On("PauseLayer"));
        Assert.Contains("phone: playGiftAd()", Phone(() => Exec("call GiftLayer.playAd")));
        float total = Ui.timeTotal;
        // The seed is set just before the video completes, so the roll inside it is fixed.
        UnityEngine.Random.InitState(seed);
        Exec("watched GiftLayer");
        Assert.Contains("priseNum: " + prize, Exec("screen"));
        // Exactly one prize sprite is shown.
        Assert.Equal(new[] { sprite }, new[] { "coinSp", "scoreSp", "timeSp" }.Where(On));
        Assert.True(On("playBtn") && !On("showAd") && !On("boxSp"));
        Assert.Equal((gold, score), (Player.Instance.goldDouble, Player.Instance.scoreDouble));
        // A time prize raises both the total and the time left, by 20 s.
        Assert.Equal(total + time, Ui.timeTotal);
        Assert.Equal(total + time, Ui.timeLeft);
        Exec("call GiftLayer.playGame");
        Assert.False(On("GiftLayer"));
        Assert.True(Player.Instance.start);
    }

    [Fact]
    public void J30_GameOverMultipliesCreditsSavesAndRollsUp_VideoDoublesCoins()
    {
        PlayerPrefs.SetInt("playTimes", 5);
        PlayerPrefs.SetInt("useBike", 1); // coin and score bonus 50
        PlayerPrefs.SetInt("unlock1", 1);
        PlayerPrefs.SetInt("coinLevel", 2); // x1.5
        Ride();
        UnityEngine.Random.InitState(1);
        Exec("watched GiftLayer"); // x2 coins
        Exec("call GiftLayer.playGame");
        Exec("run 5");
        // The gift's x2 and coinLevel's x1.5 make coins x3, and the score gains x1.5: 10 coins pay
        // 30, and a score of 1000 saves a best of 1500.
        int coins = Ui.coinNum, score = Ui.score, gold = coins * 3, best = (int)(score * 1.5f);
        Assert.True(coins > 0);
        var g = Global.In();
        // Snapshots the in-run counts of the non-single tasks in the daily list and the current
        // level's three, keyed by (dailyTask, id).
        var tasks = g.DailyTask.Concat(g.LevelTask.Skip(3 * g.unlockLevel).Take(3)).Where(t => !t.single).ToDictionary(t => (t.dailyTask, t.id), t => t.currenNum);
        Assert.Contains(tasks.Values, n => n > 0);
        Assert.Contains("phone: submitScore(" + best + ")", Phone(End));
        Assert.Equal(gold, g.goldNum);
        Assert.Equal(gold, PlayerPrefs.GetInt("goldNum"));
        Assert.Equal(best, PlayerPrefs.GetInt("maxScore"));
        // Each finished run adds one to playTimes.
        Assert.Equal(6, PlayerPrefs.GetInt("playTimes"));
        Assert.True(On("hasAd") && On("hasAdBtn") && On("vedioBtn") && !On("noAd"));
        // After 10 s the totals on the game-over screen have rolled up to their final values.
        Exec("run 10");
        var screen = Exec("screen").Replace("\r", "");
        Assert.Contains("scoreTxt1: " + best + "\n", screen);
        Assert.Contains("coinTxt1: " + gold + "\n", screen);
        // Rebuilding the lists from prefs shows that game over saved each in-run count as
        // savedNum.
        g.DailyTask.Clear();
        g.LevelTask.Clear();
        g.readTasks();
        Assert.Equal(tasks, g.DailyTask.Concat(g.LevelTask).Where(t => tasks.ContainsKey((t.dailyTask, t.id))).ToDictionary(t => (t.dailyTask, t.id), t => t.savedNum));

        // The game-over video is counted in vedioPlayTimes; once watched it doubles the coins just
        // paid, in memory and in prefs.
        Assert.Contains("phone: playVedio()", Phone(() => Exec("call GameOver.playVedio")));
        Assert.False(On("vedioBtn"));
        Assert.Equal(1, PlayerPrefs.GetInt("vedioPlayTimes"));
        Exec("watched GameScene");
        Assert.Equal(2 * gold, g.goldNum);
        Assert.Equal(2 * gold, PlayerPrefs.GetInt("goldNum"));
        Exec("run 5");
        Assert.Contains("coinTxt1: " + 2 * gold, Exec("screen"));
    }

    /// <summary>
    /// commentCount counts rounds, and -1 means the game was rated. The prompt shows when the new
    /// count is 3 or 3 + 5k, as with 2→3 and 7→8, and it then takes the place of the ad panel.
    /// </summary>
    [Theory]
    [InlineData(2, true)]   // round 3
    [InlineData(7, true)]   // round 8
    [InlineData(3, false)]  // round 4
    [InlineData(-1, false)] // rated already
    public void J30_RatePromptOnRound3AndEveryFifthAfter_RateGives20GemsOnce(int saved, bool shown)
    {
        PlayerPrefs.SetInt("commentCount", saved);
        Ride();
        End();
        Assert.Equal(shown, On("RateLayer"));
        Assert.Equal(!shown, On("hasAd") && On("hasAdBtn"));
        Assert.Equal(saved < 0 ? -1 : saved + 1, PlayerPrefs.GetInt("commentCount"));
        if (!shown) return;
        // Rating pays 20 gems once and sets the count to -1, so it never prompts again.
        Assert.Contains("phone: rate()", Phone(() => Exec("call GameOver.rate")));
        Assert.False(On("RateLayer"));
        Assert.Equal(20, Global.In().diamondNum);
        Assert.Equal(20, PlayerPrefs.GetInt("diamondNum"));
        Assert.Equal(-1, PlayerPrefs.GetInt("commentCount"));
    }

    /// <summary>
    /// Rows hold the unlocked count, whether to enter from the level panel, and whether next is
    /// offered. From the panel, mission 1 is played; otherwise start plays the highest unlocked
    /// mission.
    /// </summary>
    [Theory]
    [InlineData(1, false, false)] // the mission just played is the last unlocked
    [InlineData(3, true, true)]   // mission 1 of 3 unlocked
    [InlineData(9, false, false)] // all unlocked: mission 8 has no next
    public void J30_NextOnlyForAnUnlockedMissionBelow8(int unlocked, bool fromLevelPanel, bool next)
    {
        PlayerPrefs.SetInt("unlockLevel", unlocked);
        PlayerPrefs.SetInt("tutorial", 0);
        PlayerPrefs.SetInt("showLevelTutorial", 1);
        Launch();
        Exec("run 1");
        if (fromLevelPanel)
        {
            Exec("tap btn4");
            // The argument names the level button whose mission panel opens.
            Exec("call LevelBtns.levelClicked level1");
            Exec("call LevelMission.start");
        }
        else Exec("call PlayerSetting.startGame");
        Exec("run 2");
        int mission = Global.In().playMission;
        End();
        var over = GameObject.Find("GameOver").GetComponent<GameOver>();
        // Both next buttons, on the ad layout and the no-ad layout, follow the same rule.
        Assert.Equal((next, next), (over.hasAdNext.interactable, over.noAdNext.interactable));
        if (!next) return;
        Exec("call GameOver.next");
        Exec("run 2");
        // Next plays the following mission.
        Assert.Equal(mission + 1, Global.In().playMission);
        Assert.True(On("GameScene") && !On("GameOver"));
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)] // a new day resets the count
    public void J30_NoBonusNoRoll_BestKept_Video5TimesADay(bool sameDay, bool video)
    {
        // The first launch marks today as already started, and FreshGlobal drops the in-memory
        // state, so the video count of 5 is read as today's.
        if (sameDay) // an earlier start today
        {
            Launch();
            FreshGlobal();
        }
        PlayerPrefs.SetInt("vedioPlayTimes", 5);
        PlayerPrefs.SetInt("maxScore", 999999);
        Ride();
        Exec("run 3");
        int coins = Ui.coinNum, score = Ui.score;
        Assert.True(coins > 0);
        // No score is submitted, since it is below the saved best of 999999.
        Assert.DoesNotContain("submitScore", Phone(End));
        Assert.Equal(video, On("vedioBtn"));
        // With no gift and no bike or coin bonus, the coins are paid one for one.
        Assert.Equal(coins, Global.In().goldNum);
        Assert.Equal(999999, PlayerPrefs.GetInt("maxScore"));
        Exec("run 10");
        var screen = Exec("screen").Replace("\r", "");
        Assert.Contains("scoreTxt1: " + score + "\n", screen);
        Assert.Contains("coinTxt1: " + coins + "\n", screen);
        Assert.False(On("txtAn"));
    }
}
