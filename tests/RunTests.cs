/*
 * Rides the game scene under controlled conditions to check the run start, road streaming,
 * jumping, pickups, props, crashes and task progress. Ride picks the bike and its level and can
 * keep the tutorial; unless items is set, it reroutes every road prefab to Road0, so each piece
 * carries only coins. Put, PutProp and Obstacle place things relative to the bike's current
 * position, so they are called after it has ridden into place. Random.InitState before Ride fixes
 * the daily tasks drawn, as the notes beside each test say.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A run (J21-J26) and the rules it rests on.</summary>
public class RunTests : GameTest
{
    static Player P => Player.Instance;
    static GameScene Ui => P.m_uiLayer;
    static Vector3 X => P.transform.position;

    /// <summary>
    /// From the start to GameScene with the bike standing (the ride starts 1 s later), on road pieces that carry only their
    /// coins (as piece 0 does) unless items is set.
    /// </summary>
    void Ride(int bike = 0, int level = 0, bool tutorial = false, System.Action menu = null, bool items = false)
    {
        if (!tutorial) PlayerPrefs.SetInt("tutorial", 0);
        PlayerPrefs.SetInt("useBike", bike);
        // unlockN holds level + 1, and 1 means owned at level 0.
        PlayerPrefs.SetInt("unlock" + bike, level + 1);
        Launch();
        var build = Engine.PrefabBuilder;
        // Wraps the original builder, so only road piece paths change and every other prefab loads
        // as usual.
        if (!items) Engine.PrefabBuilder = path => build(path.StartsWith("Prefabs/Road/") ? "Prefabs/Road/Road0" : path);
        Exec("run 1");
        // Runs once the menu is up and before the run starts, so edits to the task lists carry
        // into the run.
        menu?.Invoke();
        Exec("call PlayerSetting.startGame");
        Exec("run 1");
    }

    /// <summary>An item as a level piece carries it, dx ahead of the bike at height y.</summary>
    static T Put<T>(string tag, float dx, float y = 1) where T : Component
    {
        var t = Scenes.Item<T>(tag, tag);
        t.transform.position = new Vector3(X.x + dx, y, X.z);
        return t;
    }

    static GameObject Obstacle(string name, float dx, float y = 1)
    {
        var go = new GameObject(name);
        go.AddComponent<BoxCollider>().size = new Vector3(1, 8, 1);
        go.transform.position = new Vector3(X.x + dx, y, X.z);
        return go;
    }

    static Prop PutProp(Prop.PropType type, float dx, float y = 1)
    {
        var p = Put<Prop>("prop", dx, y);
        // The type is set after creation, before the bike reaches the prop.
        p._type = type;
        return p;
    }

    [Fact]
    public void J21_FirstPlayOpensTheFourPageTutorial()
    {
        Ride(tutorial: true);
        Exec("run 2");
        Assert.True(Ui.tutorialLayer.activeSelf);
        Assert.Equal(new[] { "tutorialInfo0" }, Ui.tutorialInfo.Where(t => t.activeInHierarchy).Select(t => t.name));
        Assert.False(P.start);
        // Three steps forward reach page 4 and disable the right button; three steps back return
        // to page 1 and disable the left one.
        for (int i = 0; i < 3; i++) Exec("call GameScene.showTutorial 1");
        Assert.Equal(new[] { false, false, false, true }, Ui.tutorialInfo.Select(t => t.activeSelf));
        Assert.False(Ui._right.interactable);
        for (int i = 0; i < 3; i++) Exec("call GameScene.showTutorial -1");
        Assert.True(Ui.tutorialInfo[0].activeSelf && Ui._right.interactable);
        Assert.False(Ui._left.interactable);
        Exec("call GameScene.tutorialEndToStart");
        Assert.True(P.start);
        Assert.DoesNotContain(Ui.tutorialInfo, t => t.activeInHierarchy);
        // Ending the tutorial saves 0, so the default of 1 cannot apply on the next run.
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial", 1));
    }

    /// <summary>
    /// Rows hold the bike, saved plays, unlocked level, expected bgs index, BG number and time
    /// total. Bike 1 gets 150 + 20 = 170 s, level 4 selects bgs[1], and level 8 selects bgs[3] and
    /// BG2.
    /// </summary>
    [Theory]
    [InlineData(0, 5, 1, 0, 1, 150)] // fifth play: the gift offer
    [InlineData(1, 0, 4, 1, 1, 170)] // bike 1: +20 s
    [InlineData(2, 0, 8, 3, 2, 150)] // dirt bike: starts with a rocket
    public void J21_RunStartByBikeMissionAndPlays(int bike, int plays, int level, int bg, int BG, int time)
    {
        PlayerPrefs.SetInt("playTimes", plays);
        PlayerPrefs.SetInt("showLevelTutorial", 1);
        PlayerPrefs.SetInt("unlockLevel", level);
        Ride(bike);
        Assert.Equal(new[] { "bike" + bike }, Ui.players.Where(p => p.gameObject.activeSelf).Select(p => p.name));
        Assert.Equal(time, Ui.timeTotal);
        Assert.Equal(new[] { bg }, Enumerable.Range(0, 4).Where(i => Ui.bgs[i].activeSelf));
        Assert.Equal(new[] { "BG" + BG }, new[] { P.BG1, P.BG2, P.BG3 }.Where(b => b.activeSelf).Select(b => b.name));
        Assert.False(P.start);
        Exec("run 1");
        // The ride starts after one more second unless the gift offer holds it.
        Assert.Equal(plays < 5, P.start);
        Assert.Equal(plays >= 5, Ui.giftLayer.activeSelf);
        Assert.Equal(bike == 2, P.flyMc.activeSelf);
    }

    [Fact]
    public void J22_RoadStreamsEdgeToEdgeUntilTimeOut()
    {
        Ride();
        // After 60 s only 2 or 3 road pieces remain, spaced 40 apart around the bike, with
        // backgrounds spaced 100 apart.
        Exec("run 60");
        var roads = Engine.Objects.Where(g => g.name == "missionAdded").Select(g => g.transform.position.x).OrderBy(x => x).ToArray();
        Assert.InRange(roads.Length, 2, 3);
        Assert.All(roads.Zip(roads.Skip(1)), p => Assert.Equal(40, p.Second - p.First, 2));
        Assert.InRange(X.x, roads[0] - 20, roads[^1] + 20);
        var bgs = Engine.Objects.Where(g => g.name == "BgOld").Select(g => g.transform.position.x).OrderBy(x => x).ToArray();
        Assert.InRange(bgs.Length, 1, 3);
        Assert.All(bgs.Zip(bgs.Skip(1)), p => Assert.Equal(100, p.Second - p.First, 2));
        var s = Exec("screen");
        Assert.InRange(Ui.meter, X.x - 6, X.x - 4);
        // Score is 12 per meter plus 2 per coin: 100 m and 5 coins give 1210.
        Assert.Equal(Ui.meter * 12 + Ui.coinNum * 2, Ui.score);
        Assert.Contains($"meterLable: {Ui.meter}\n", s);
        Assert.Contains($"scoreLable: {Ui.score}\n", s);
        Assert.Contains($"coinLable: {Ui.coinNum}\n", s);
        // The bar shows the time left out of 200.
        Assert.Equal(Ui.timeLeft / 200, Ui.timeBar.value, 3);
        // 152 s in total passes the 150 s limit, so the bike dies and the revive panel opens.
        Exec("run 92");
        Assert.True(P.playerDie);
        Assert.True(Ui.rebornLayer.activeSelf);
    }

    [Fact]
    public void J23_JumpDoubleJumpAndJumpTask()
    {
        Random.InitState(1); // daily tasks 1, 6 and 12 (100 jumps, added up)
        Ride();
        Exec("run 1");
        Exec("tap touchPanle");
        Exec("run 0.2");
        float v = P.body.velocity.y;
        Assert.True(X.y > 0.5f && v > 0);
        // A tap in the air adds more than 3 upward velocity: the double jump.
        Exec("tap touchPanle");
        Assert.True(P.body.velocity.y > v + 3);
        v = P.body.velocity.y;
        // A third tap in the air does nothing, and the velocity only keeps falling.
        Exec("tap touchPanle");
        Assert.True(P.body.velocity.y < v);
        Exec("run 1.5");
        Assert.Equal(0, X.y, 2);
        // Back on the ground, a tap jumps again at more than 7.
        Exec("tap touchPanle");
        Assert.True(P.body.velocity.y > 7);
        Assert.Equal(Task.TaskType.kJumpTimes, Global.In().DailyTask[2].taskType);
        // All three jumps count toward the jump task.
        Assert.Equal(3, Global.In().DailyTask[2].currenNum);
    }

    [Fact]
    public void J24_PickupsAlongTheRoad()
    {
        Random.InitState(4); // daily task 10: 15 s of magnet, added up
        Ride(items: true);
        Exec("run 4.25"); // piece 1: the score item, a bronze, a silver and a gold coin, the spring
        Assert.Equal(1000, Ui.otherScore);
        Assert.Equal(1 + 2 + 3, Ui.coinNum);
        Assert.True(X.y > 1.5f);
        Exec("run 4.75"); // piece 2: magnet and shield
        Assert.True(P.magnent && P.protectRound.activeSelf);
        Assert.True(Ui.rollBars[0].gameObject.activeSelf && Ui.rollBars[1].gameObject.activeSelf);
        // The first two bars take the slots at -283 and -199.
        Assert.Equal(new[] { -283f, -199f }, Ui.rollBars.Take(2).Select(b => ((RectTransform)b.transform).anchoredPosition.x));
        Assert.Equal(6, Global.In().DailyTask[2].currenNum);
        Exec("run 3"); // the shield sweeps the box away, the magnet pulls the coins, the time prop fills the time up to 150
        Assert.Null(GameObject.Find("box"));
        Assert.False(P.playerDie);
        Assert.Equal(12, Ui.coinNum);
        // The time prop fills the time only up to 150.
        Assert.InRange(Ui.timeLeft, 149.5f, 150);
        Exec("run 2.5"); // piece 3: the missile prop launches two missiles with their warnings
        Assert.Equal(new[] { 4f, 5f }, Engine.Objects.Where(g => g.GetComponent<Missile>() != null).Select(g => g.transform.position.y));
        Assert.Equal(2, Engine.Objects.Count(g => g.GetComponent<Warning>() != null && g.transform.parent == Ui._canvas.transform));
        Exec("run 1");
        Assert.False(P.magnent || P.protectRound.activeSelf);
        // With every effect over, rollNum is back to 0.
        Assert.Equal(0, P.rollNum);
    }

    [Fact]
    public void RollBarsTakeTheThreeSlotsAndCountEachBarOnce()
    {
        Ride();
        Exec("run 4");
        PutProp(Prop.PropType.kMagnent, 1);
        PutProp(Prop.PropType.kRocket, 1.5f);
        Exec("run 1");
        PutProp(Prop.PropType.kProtect, 1, P.transform.position.y);
        Exec("run 0.5");
        // Magnet, rocket and shield take all three bar slots, and each bar counts once.
        Assert.Equal(new[] { -283f, -110f, -199f }, Ui.rollBars.Select(b => ((RectTransform)b.transform).anchoredPosition.x));
        Assert.Equal(3, P.rollNum);
        Exec("run 3");
        Assert.False(P.magnent);
        Assert.True(Ui.rollBars[0].gameObject.activeSelf);
        // A second magnet while its bar is still up does not add a fourth count.
        PutProp(Prop.PropType.kMagnent, 1, P.transform.position.y);
        Exec("run 0.5");
        Assert.Equal(3, P.rollNum);
        Exec("run 10");
        Assert.Equal(0, P.rollNum);
    }

    [Fact]
    public void CoinStyleByCoinLevelKeepsValueByType()
    {
        // coinLevel 2 swaps the coins for the Coin3 style, but bronze, silver and gold still pay
        // 1, 2 and 3.
        PlayerPrefs.SetInt("coinLevel", 2);
        Ride();
        var styles = Engine.Objects.Where(o => o.name.EndsWith("Coin3(Clone)")).OrderBy(o => o.transform.position.x).Take(3).ToArray();
        Assert.Equal(new[] { "BronzeCoin3(Clone)", "SilverCoin3(Clone)", "GoldCoin3(Clone)" }, styles.Select(o => o.name));
        Assert.Equal(new[] { 15f, 17f, 19f }, styles.Select(o => o.transform.position.x));
        Assert.DoesNotContain(Engine.Objects, o => o.name == "coin");
        Exec("run 4");
        Assert.All(styles, o => Assert.True(o == null));
        Assert.Equal(1 + 2 + 3, Ui.coinNum);
    }

    /// <summary>
    /// A coin 3.5 behind is pulled and one 4.5 behind is not, so the pull reaches 4 units.
    /// </summary>
    [Theory]
    [InlineData(-3.5f, true)]
    [InlineData(-4.5f, false)]
    public void MagnetPullsCoinsWithin4Units(float dx, bool pulled)
    {
        Ride();
        Exec("run 4");
        PutProp(Prop.PropType.kMagnent, 1);
        Exec("run 0.5");
        Assert.True(P.magnent);
        var c = Put<Coin>("coin", dx);
        int coins = Ui.coinNum;
        Exec("run 1");
        Assert.Equal(pulled, c == null);
        Assert.Equal(coins + (pulled ? 1 : 0), Ui.coinNum);
    }

    [Fact]
    public void ScoreItemGives1000TimesTheBikeBonus()
    {
        Ride(1); // bike 1: +50 %
        Exec("run 4");
        Put<Score>("Score", 2);
        Exec("run 1");
        // 1000 times bike 1's +50% gives 1500.
        Assert.Equal(1500, Ui.otherScore);
    }

    [Fact]
    public void TimePropAdds20PlusBonusesUpTo150()
    {
        PlayerPrefs.SetInt("timeLevel", 2);
        Ride(1); // bike 1: +0.4 s time skill
        Exec("run 50");
        float t = Ui.timeLeft;
        PutProp(Prop.PropType.kTime, 0);
        Exec("run 0.5");
        // 20 s, plus 2 from timeLevel 2, plus bike 1's 0.4, gives 22.4, less the 0.5 s that
        // passed.
        Assert.Equal(t + 22.4 - 0.5, Ui.timeLeft, 0.05);
        PutProp(Prop.PropType.kTime, 0);
        Exec("run 0.5");
        // The second prop caps the time at 150, less the 0.5 s that passed.
        Assert.Equal(149.5, Ui.timeLeft, 0.05);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RocketFliesAndLandsOnSafeGroundWithA2sShield(bool block)
    {
        Ride();
        Exec("run 4");
        PutProp(Prop.PropType.kRocket, 1);
        Exec("run 3");
        Assert.InRange(X.y, 3.2, 3.4); // eased to 3.4 against gravity
        Assert.True(P.flyMc.activeSelf && !P.playerMc.activeSelf && P.magnent);
        // A block under the landing spot keeps the rocket flying about one more second.
        if (block) Obstacle("block", 20, -3).tag = "block";
        Exec("run 1.3");
        Assert.Equal(block, P.flyMc.activeSelf);
        if (block) Exec("run 1");
        Assert.True(P.playerMc.activeSelf && P.protectRound.activeSelf && !P.flyMc.activeSelf);
        // The landing shield lasts 2 s, by which time the bike is back on the ground.
        Exec("run 2");
        Assert.False(P.protectRound.activeSelf);
        Assert.Equal(0, X.y, 0.05);
        Assert.False(P.playerDie);
    }

    /// <summary>
    /// The seed decides what the random prop becomes. The result is placed under the piece that
    /// holds the props object, or nothing is placed.
    /// </summary>
    [Theory]
    [InlineData(1, "PropMagnent")]
    [InlineData(3, "PropRocket")]
    [InlineData(0, "Protect")]
    [InlineData(8, null)]
    public void RandomPropSpawnsMagnetRocketShieldOrNothing(int seed, string made)
    {
        Ride();
        Exec("run 4");
        var piece = new GameObject("piece").transform;
        var props = new GameObject("props").transform;
        props.parent = piece;
        var p = PutProp(Prop.PropType.kRandom, 3);
        p.transform.parent = props;
        Random.InitState(seed);
        Exec("run 0.1");
        var go = Engine.Objects.Where(g => g.transform.parent == piece && g.name != "props").Select(g => g.name).ToArray();
        Assert.Equal(made == null ? new string[0] : new[] { made + "(Clone)" }, go);
    }

    [Fact]
    public void MissilePropLaunchesMissilesWithWarnings()
    {
        Random.InitState(1); // daily task 6: 10 missiles passed, added up
        Ride();
        Exec("run 4");
        // The missile heights are set before the bike reaches the prop; each missile gets a
        // warning on the canvas.
        PutProp(Prop.PropType.kMissile, 1).missiles = new float[] { 4, 5 };
        Exec("run 0.3");
        Assert.Equal(new[] { 4f, 5f }, Engine.Objects.Where(g => g.GetComponent<Missile>() != null).Select(g => g.transform.position.y));
        Assert.Equal(2, Engine.Objects.Count(g => g.GetComponent<Warning>() != null && g.transform.parent == Ui._canvas.transform));
        // The warnings go after 1.5 s and the missiles a second later, and both passes count
        // toward the missile task.
        Exec("run 1.5");
        Assert.DoesNotContain(Engine.Objects, g => g.GetComponent<Warning>() != null && g.transform.parent == Ui._canvas.transform);
        Exec("run 1");
        Assert.DoesNotContain(Engine.Objects, g => g.GetComponent<Missile>() != null);
        Assert.Equal(2, Global.In().DailyTask[1].currenNum);
        Assert.False(P.playerDie);
    }

    [Fact]
    public void J25_JumpTheBlockLandOnTheBusThenCrash()
    {
        Ride(items: true);
        Exec("run 15.6");
        Exec("tap touchPanle"); // onto the block
        Exec("run 2.05");
        var log = Phone(() =>
        {
            Exec("tap touchPanle"); // onto the bus, whose roof is then hit from behind
            Exec("run 3");
        });
        Assert.Contains("OnCollisionEnter bus", log);
        Assert.False(P.playerDie);
        Assert.True(X.x > 100);
        log = Phone(() => Exec("run 16")); // a rocket over piece 1, then the next block without a jump
        Assert.Contains("playerDie because of : block", log);
        Assert.True(P.playerDie);
        Assert.False(Ui.rebornLayer.activeSelf);
        Exec("run 1.5");
        Assert.True(Ui.rebornLayer.activeSelf);
    }

    /// <summary>
    /// Rows hold the thing, its offset, a prop type index (2 shield, 0 rocket, -1 none) and whether
    /// the bike crashes. Everything but the pipe hit from behind is destroyed.
    /// </summary>
    [Theory]
    [InlineData("box", 3, 2, false)]      // shield
    [InlineData("box", 3, 0, false)]      // rocket
    [InlineData("pipe2", -0.3f, -1, false)] // hit from behind
    [InlineData("bus", 3, -1, true)]      // hit from the front
    [InlineData("missile", 3, -1, true)]
    [InlineData("missile", 3, 2, false)]
    public void CrashUnlessShieldedOrFromBehind(string name, float dx, int prop, bool crash)
    {
        Ride();
        Exec("run 4");
        if (prop >= 0) PutProp((Prop.PropType)prop, 0.5f);
        Exec("run 0.5");
        // Missiles are placed one unit above the bike; the rest get a tall box collider at height
        // 1.
        var thing = name == "missile" ? Put<Missile>(name, dx, X.y + 1).gameObject : Obstacle(name, dx);
        Exec("run 1");
        Assert.Equal(crash, P.playerDie);
        Assert.Equal(name == "pipe2", thing != null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J26_TasksDoneInARunPopAreSavedPayAndUnlock(bool all)
    {
        Random.InitState(3); // daily: 3 (score 7000), 8 (3000 coins, added up), 9 (rocket 10 s, added up); prize 5000 coins
        // Tasks are preset one step short, or already done when all is set.
        Ride(2, menu: () =>
        {
            var d = Global.In().DailyTask;
            var l = Global.In().LevelTask; // mission 1: 400 m in a run, 6 s rocket, 40000 points
            d[0].savedNum = all ? 7000 : 0;
            d[1].savedNum = 2999;
            d[2].savedNum = 4;
            l[3].savedNum = all ? 400 : 0;
            l[4].savedNum = 4;
            l[5].savedNum = 39990;
        });
        Exec("run 3"); // the dirt bike's 6 s rocket, a coin, 10 points
        var g = Global.In();
        // Four task boxes pop up over the UI for the tasks completed during the run.
        Assert.Equal(4, Engine.Objects.Count(o => o.GetComponent<TaskBox>() != null && o.transform.parent == Ui.transform));
        // Only when all three level-1 tasks are done does level 2 unlock, and only when all daily
        // tasks are done is the 5000-coin prize paid.
        Assert.Equal(all ? 2 : 1, g.unlockLevel);
        Assert.Equal(all ? 5000 : 0, g.goldNum);
        End(); // game over saves the tasks
        Exec("run 1");
        FreshGlobal();
        g = Global.In();
        g.readTasks();
        // Reloaded from prefs, the saved values show the run's progress: 3000 coins, rocket 4 + 6
        // = 10 s, 6 s of rocket, and 40000 points.
        Assert.Equal(new[] { 3000, 10, 6, 40000 }, g.DailyTask.Skip(1).Concat(g.LevelTask.Skip(4).Take(2)).Select(t => t.savedNum));
        Assert.Equal(all ? 2 : 1, g.unlockLevel);
        Assert.Equal((all ? 5000 : 0) + 12, g.goldNum); // and the round's coins
    }
}
