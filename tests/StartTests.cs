/*
 * Checks app start and the save data it creates, the daily reset, the loading screen, a whole ride
 * from menu to game over and back, and a few small components. Db opens SQLiteHelper on the
 * database file in the test's own folder, and Ids lists a table's first column. Shown reads a
 * labelled number from the host's screen text. Restart clears Global and launches again on the
 * same save data. Ride launches, starts a game, lets loading finish and ends the tutorial, so the
 * bike is riding when a test takes over.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>App start, saved data, loading screen, the whole flow, and the small components (J1-J3, J31-J35).</summary>
public class StartTests : GameTest
{
    /// <summary>
    /// The daily counters that a new day resets to 0 and a relaunch on the same day keeps.
    /// </summary>
    static readonly string[] Counters = { "vedioPlayTimes", "onLineTime", "giftGeted0", "giftGeted1", "giftGeted2" };

    // dynamic: the helper's SqliteDataReader results are read as IDataReader, so tests need no Mono.Data.Sqlite reference.
    dynamic Db() => new SQLiteHelper("URI=file:" + Dir + "/sqlite4unity.db");

    /// <summary>
    /// Reads column 0 of each row as an int, in the order the table returns them, and closes the
    /// connection only after the reader is done.
    /// </summary>
    List<int> Ids(string table)
    {
        var sql = Db();
        IDataReader r = sql.ReadFullTable(table);
        var ids = new List<int>();
        while (r.Read()) ids.Add(r.GetInt32(0));
        sql.CloseConnection();
        return ids;
    }

    void Restart()
    {
        FreshGlobal();
        Launch();
    }

    /// <summary>
    /// The label must begin a line of the screen text, and the number may be negative. If the label
    /// is missing, the group is empty and int.Parse throws.
    /// </summary>
    static int Shown(string name) => int.Parse(Regex.Match(Exec("screen"), "(?m)^" + name + ": (-?\\d+)").Groups[1].Value);

    void Ride()
    {
        Launch();
        Exec("run 1");
        Exec("call PlayerSetting.startGame");
        // Two seconds cover the loading screen's delay of at least 0.6 seconds and the frames of
        // its scene load.
        Exec("run 2");
        Exec("call GameScene.tutorialEndToStart");
    }

    [Fact]
    public void J1_FirstLaunchCreatesTablesAndDefaults()
    {
        // Global.In alone, with no launch, creates the tables and default PlayerPrefs.
        var g = Global.In();
        Assert.Equal(Enumerable.Range(1, 12), Ids("TaskInfo"));
        Assert.Equal(Enumerable.Range(1, 27), Ids("MissionTask"));
        Assert.Equal(161023, PlayerPrefs.GetInt("versionCode"));
        Assert.Equal(1, PlayerPrefs.GetInt("unlock0"));
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { g.unlockLevel, g.effectOn, g.bgMusicOn, g.playMission });
    }

    [Fact]
    public void J2_NewDayDrawsDailyTasksAndLoadsMenu()
    {
        // Yesterday's date forces a new day: Gift is drawn again below 100, the counters are
        // zeroed, and one daily task is picked from each of ids 1-4, 5-8 and 9-12.
        PlayerPrefs.SetString("todayDate", DateTime.Today.AddDays(-1).ToString());
        PlayerPrefs.SetInt("Gift", 100);
        foreach (var k in Counters) PlayerPrefs.SetInt(k, 7);
        Launch();
        var ids = Ids("DailyTask");
        Assert.Equal(3, ids.Count);
        Assert.InRange(ids[0], 1, 4);
        Assert.InRange(ids[1], 5, 8);
        Assert.InRange(ids[2], 9, 12);
        Assert.InRange(PlayerPrefs.GetInt("Gift"), 0, 99);
        Assert.Equal(PlayerPrefs.GetInt("Gift"), Global.In().prise);
        foreach (var k in Counters) Assert.Equal(0, PlayerPrefs.GetInt(k));
        Assert.Equal(ids, Global.In().DailyTask.Select(t => t.id));
        Assert.Equal(27, Global.In().LevelTask.Count);
        var slider = GameObject.Find("_slider").GetComponent<Slider>();
        // The loading scene's async load climbs 0.45 per frame up to 0.9, and the menu is built on
        // the third frame.
        Engine.Frame();
        Assert.Equal(0.45f, slider.value, 3);
        Engine.Frame();
        Assert.Equal(0.9f, slider.value, 3);
        Engine.Frame();
        Assert.NotNull(GameObject.Find("PreSetting"));
    }

    [Fact]
    public void J3_LoadingAddsOnlineTimeAndLoadsAfterDelay()
    {
        Launch();
        Exec("run 1");
        int online = PlayerPrefs.GetInt("onLineTime");
        Exec("call PlayerSetting.startGame");
        float start = Time.time;
        // Starting a game adds 2 to the saved online seconds at once.
        Assert.Equal(online + 2, PlayerPrefs.GetInt("onLineTime"));
        var bar = GameObject.Find("progressBar").GetComponent<Slider>();
        // The bar stays at 0 until at least 0.6 seconds have passed and then follows the load's
        // progress. hideNativeAd is called exactly once in all.
        var log = Phone(() => { while (bar.value == 0) Engine.Frame(); });
        Assert.True(Time.time - start >= 0.6f);
        Assert.Equal(0.45f, bar.value, 3);
        Assert.DoesNotContain("hideNativeAd", log);
        log = Phone(() => Engine.Frame());
        Assert.Equal(0.9f, bar.value, 3);
        log += Phone(() => Engine.Run(1));
        Assert.Single(Regex.Matches(log, "phone: hideNativeAd"));
        Assert.NotNull(GameObject.Find("touchPanle"));
    }

    [Fact]
    public void Flow_StartRunGameOverAndBackToMenu()
    {
        Launch();
        Exec("run 1");
        Assert.Equal(0, Shown("goldText"));
        Assert.Equal(0, Shown("diamondText"));
        Exec("call PlayerSetting.startGame");
        Assert.NotNull(GameObject.Find("Loading"));
        Exec("run 2");
        Assert.NotNull(GameObject.Find("tutorialLayer"));
        Exec("call GameScene.tutorialEndToStart");
        Exec("run 5");
        // The expected score is 1000 plus 12 for the coins plus 12 for each meter shown.
        Assert.Equal(1000 + 6 * 2 + 12 * Shown("meterLable"), Shown("scoreLable")); // the score item and three coins
        Exec("run 10");
        var bike = Player.Instance.transform;
        Exec("tap touchPanle");
        Exec("run 0.2");
        Assert.True(bike.position.y > 0.3f);
        Exec("run 1.8");
        Exec("tap touchPanle");
        Exec("run 3");
        Assert.True(Shown("meterLable") > 90);
        Assert.Null(GameObject.Find("RebornLayer"));
        // The revive offer appears only once time runs out, which happens within the next 20
        // seconds.
        Exec("run 20");
        Assert.NotNull(GameObject.Find("RebornLayer"));
        Exec("call RebornLayer.close");
        Exec("run 3");
        int coins = Shown("coinTxt1");
        Assert.True(coins > 0 && Shown("scoreTxt1") > 0);
        Exec("call GameOver.mainMenu");
        Assert.NotNull(GameObject.Find("Loading"));
        Exec("run 2");
        // The menu started at 0 gold, so after the ride it shows exactly the coins from the
        // game-over screen.
        Assert.Equal(coins, Shown("goldText"));
    }

    [Fact]
    public void J31_StarBuildsClosedFan()
    {
        var star = new GameObject().AddComponent<Star>();
        Engine.Frame();
        var mesh = star.GetComponent<MeshFilter>().mesh;
        int n = star.numberOfPoints;
        Assert.Equal("Star Mesh", mesh.name);
        // The center is vertex 0, followed by one vertex per point, the first of them straight up.
        Assert.Equal(n + 1, mesh.vertices.Length);
        Assert.Equal(Vector3.up, mesh.vertices[1]);
        Assert.InRange(mesh.vertices[2].x, 0.58f, 0.59f);
        for (int i = 0; i < n; i++)
            Assert.Equal(new[] { 0, i + 1, i + 1 < n ? i + 2 : 1 }, mesh.triangles.Skip(3 * i).Take(3));
    }

    [Fact]
    public void J32_SetCameraFieldOfViewAt1280x720()
    {
        var go = new GameObject();
        var cam = go.AddComponent<Camera>();
        // Zero is set first, so a value near 60 can only come from SetCamera.
        cam.fieldOfView = 0;
        go.AddComponent<SetCamera>();
        Engine.Frame();
        Assert.InRange(cam.fieldOfView, 59.5f, 60.5f);
    }

    [Fact]
    public void J33_CoinEffectRemovedHalfSecondAfterStart()
    {
        Ride();
        GameObject fx = null;
        // The search is capped at 600 frames so that a missing effect fails the assert rather than
        // looping forever.
        for (int i = 0; i < 600 && fx == null; i++)
        {
            Engine.Frame();
            fx = GameObject.Find("CoinEffect(Clone)");
        }
        Assert.True(fx != null);
        // The effect is still there at 0.45 seconds and gone by 0.55 seconds.
        Engine.Run(0.45f);
        Assert.True(fx != null);
        Engine.Run(0.1f);
        Assert.True(fx == null);
    }

    [Fact]
    public void J34_WheelLogsWhatItTouches()
    {
        Ride();
        Assert.Contains("wheel plane", Phone(() => Exec("run 5")));
    }

    [Fact]
    public void J35_SQLiteDemoListsTaskInfoRows()
    {
        // Global.In creates TaskInfo before the demo reads it.
        Global.In();
        new GameObject().AddComponent<SQLiteDemo>();
        Engine.Frame();
        Assert.Contains("label: 11False21True32False42True53False63True74False84True95True106True117True128True", Exec("screen"));
    }

    [Theory, InlineData(true), InlineData(false)]
    public void Relaunch_KeepsDailyStateOnlyOnTheSameDay(bool sameDay)
    {
        Launch();
        var ids = Ids("DailyTask");
        foreach (var k in Counters) PlayerPrefs.SetInt(k, 7);
        PlayerPrefs.SetInt("Gift", 100);
        // An empty saved date counts as a new day, which draws new daily tasks and zeroes the
        // counters and Gift.
        if (!sameDay) PlayerPrefs.SetString("todayDate", "");
        Restart();
        Assert.Equal(12, Ids("TaskInfo").Count);
        Assert.Equal(3, Ids("DailyTask").Count);
        if (sameDay) Assert.Equal(ids, Ids("DailyTask"));
        foreach (var k in Counters) Assert.Equal(sameDay ? 7 : 0, PlayerPrefs.GetInt(k));
        Assert.Equal(sameDay, PlayerPrefs.GetInt("Gift") == 100);
        Assert.Equal(3, Global.In().DailyTask.Count);
    }

    [Fact]
    public void VersionUpdate_TopsUpOldMissionTable()
    {
        Launch();
        var sql = Db();
        // Removing missions above 24 leaves the table as an older version had it. The relaunch
        // adds 25 to 27 back, and the last target is 80000.
        sql.DeleteValuesAND("MissionTask", new[] { "ID" }, new[] { ">" }, new[] { "24" });
        sql.CloseConnection();
        Restart();
        Assert.Equal(Enumerable.Range(1, 27), Ids("MissionTask"));
        Assert.Equal(Enumerable.Range(1, 27), Global.In().LevelTask.Select(t => t.id));
        Assert.Equal(80000, Global.In().LevelTask[26].target);
    }

    [Fact]
    public void SQLiteHelper_LiteralsUpdateDeleteAndCount()
    {
        var sql = Db();
        sql.CreateTable("T", new[] { "ID", "Flag", "Name", "Num" }, new[] { "INTEGER", "BOOLEAN", "TEXT", "INTEGER" });
        // Quoted and unquoted values are both accepted: '1' is stored as integer 1, and 'o'k'
        // keeps its inner quote as o'k.
        sql.InsertValues("T", new[] { "'1'", "'1'", "'o'k'", "5" });
        sql.InsertValues("T", new[] { "'2'", "'0'", "b", "5" });
        sql.InsertValues("T", new[] { "3", "0", "'c'", "6" });
        sql.UpdateValues("T", new[] { "Num" }, new[] { "9" }, "ID", "=", "2");
        // This deletes rows where Num < 7 and ID > 1. Only row 3 (Num 6) matches: row 1 has ID 1,
        // and row 2 now has Num 9. That leaves 2 rows.
        sql.DeleteValuesAND("T", new[] { "Num", "ID" }, new[] { "<", ">" }, new[] { "7", "1" });
        Assert.Equal(2, (int)sql.checkCout("select count(*) from T"));
        IDataReader r = sql.ReadFullTable("T");
        var rows = new List<string>();
        while (r.Read()) rows.Add(r.GetValue(0).GetType().Name + r.GetInt32(0) + r.GetBoolean(1) + r.GetString(2) + r.GetInt32(3));
        sql.CloseConnection();
        Assert.Equal(new[] { "Int641Trueo'k5", "Int642Falseb9" }, rows);
    }
}
