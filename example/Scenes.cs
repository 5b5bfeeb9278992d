/*
 * Builds the game's scenes and loaded prefabs out of bare objects for the host to run. Register
 * gives Engine.SceneBuilders one builder per scene name and gives Engine.PrefabBuilder the Prefab
 * method, which Resources.Load calls for each path it has not cached. Each scene builder first
 * creates and wires the objects that must share references, and only then calls Fill. Fill uses
 * reflection to give every still-empty serialized field of a game component a placeholder child,
 * recursing into placeholders that are game components themselves. The lengths, leftEmpty and
 * hidden tables, keyed by "Type.field", change what Fill makes: the array size, no placeholder at
 * all, or a placeholder that starts inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The five scenes and the prefabs that the game loads, as blank placeholders that carry the game's
/// components. Each field a component uses points at an object of its type, arrays are as long as the
/// code indexes them, and the references a scene joins are joined.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Both are lengths along x. Piece gives a road plane renderer bounds 40 long and a background
    /// 100 long, both centred on their object, so a road piece spans x −20 to 20 and Road keeps its
    /// items inside that range.
    /// </summary>
    public const float RoadLength = 40, BgLength = 100;

    /// <summary>Array lengths that differ from three, by "Type.field".</summary>
    static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
    {
        ["PreSetting.btn"] = 6, ["GameScene.bgs"] = 4, ["PropSetting.coin"] = 5,
        ["ProgressBar.propImage"] = 4, ["PlayerSetting.progressBar"] = 2,
    };

    /// <summary>Fields that the scene leaves empty, because the code tests them for null or fills them itself.</summary>
    static readonly HashSet<string> leftEmpty = new HashSet<string>
    {
        "GameScene.m_gameOver", "GameScene.m_reborn", "GameOver.rollText", "GameOver.coinTxt", "GameOver.scoreTxt", "ShopLayer._set", "Player.coinStyle", "RollBar.m_animator",
    };

    /// <summary>Fields whose objects a scene starts hidden, by "Type.field".</summary>
    static readonly HashSet<string> hidden = new HashSet<string>
    {
        "PlayerSetting.inforPanle", "PropSetting.inforPanle", "PreSetting.noDiamond", "LimitTask.limitLayer", "LimitTask.rollBack",
        "LimitTask.complete", "Setting.m_languagePanel", "TimeGift.GiftPanel", "TimeGift.claimedBtn", "TimeGift.completeSp",
        "LevelBtns.nextBtn", "LevelBtns.unlockBtn", "LevelBtns.lockBtn", "LevelMission.tutorial", "LevelMission.lastTitle",
        "LevelMission.grayBtn", "GameOver.txtAn", "GameOver.RateLayer", "GameScene.bgs",
        "Player.flyMc", "Player.protectRound", "GiftLayer.priseBg", "GiftLayer.coinSp", "GiftLayer.timeSp", "GiftLayer.scoreSp",
        "GiftLayer.playBtn",
    };

    /// <summary>
    /// Only stores the builders, replacing any earlier ones under the same names; nothing is built
    /// until a scene load or Resources.Load asks for it.
    /// </summary>
    public static void Register()
    {
        // StartScene and LoadingScene each hold a single object, whose component is filled with
        // placeholders.
        Engine.SceneBuilders["StartScene"] = () => Fill(Obj("StartScene").AddComponent<StartScene>());
        Engine.SceneBuilders["LoadingScene"] = () => Fill(Obj("Loading").AddComponent<Loading>());
        Engine.SceneBuilders["PreSettingScene"] = PreSettingScene;
        Engine.SceneBuilders["GameScene"] = GameScene;
        Engine.SceneBuilders["GameOverScene"] = GameOverScene;
        Engine.PrefabBuilder = Prefab;
    }

    /// <summary>
    /// A new object starts at the world origin, and the parent setter keeps world positions, so a
    /// child made here stays at the world origin rather than at its parent's until its
    /// localPosition is set. An inactive object is switched off only after it has been parented.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Fills at once, so Fill does not see fields the caller sets afterwards, such as _levelId
    /// below; where Fill must see hand-wired references, use Obj and call Fill later.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Fill(Obj(name, parent, active).AddComponent<T>());

    static void PreSettingScene()
    {
        var camera = Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1, -10);
        // The menu rect matches the 1280 by 720 screen that the engine reports.
        var menu = Obj("PreSetting");
        ((RectTransform)menu.transform).rect = new Rect(0, 0, 1280, 720);
        var pre = menu.AddComponent<PreSetting>();
        var bikes = Obj("players", menu.transform);
        var bike = Enumerable.Range(0, 3).Select(i => Obj("bike" + i, bikes.transform)).ToArray();
        // Bikes sit 5.77 apart along x: bike0 at 0, bike1 at 5.77 and bike2 at 11.54, under the
        // shared players object that PreSetting also gets.
        for (int i = 0; i < 3; i++) bike[i].transform.localPosition = new Vector3(5.77f * i, 0, 0);
        pre.players = bikes;
        var players = Obj("PlayerSetting", menu.transform).AddComponent<PlayerSetting>();
        players.m_presetting = pre;
        players.players = bike;
        pre.m_playerSetPanle = players.gameObject.AddComponent<Image>();
        // PropSetting and the panels after it start inactive; the menu, PlayerSetting and TimeGift
        // start active.
        var props = Obj("PropSetting", menu.transform, false).AddComponent<PropSetting>();
        props.m_presetting = pre;
        props.playerSet = players;
        props.players = bike;
        pre.propPanel = props.gameObject;
        pre.taskPanel = Add<TaskLayer>("TaskLayer", menu.transform, false).gameObject;
        var levels = Obj("LevelPanel", menu.transform, false).AddComponent<LevelPanel>();
        // Nine buttons, level1 to level9, get _levelId 1 to 9 and sit 100 apart in x. Add fills
        // each button before its _levelId is set, and its lockBtn placeholder, hidden by the
        // table, gets a Button as well.
        levels.allBtns = Enumerable.Range(1, 9).Select(i =>
        {
            var b = Add<LevelBtns>("level" + i, levels.transform);
            b._levelId = i;
            b.transform.localPosition = new Vector3(100 * i, 0, 0);
            b.lockBtn.AddComponent<Button>();
            return b;
        }).ToArray();
        pre.levelPanel = levels.gameObject;
        pre.m_setPanle = Add<Setting>("Setting", menu.transform, false);
        pre._limit = Add<LimitTask>("LimitTask", menu.transform, false);
        var buyGold = Obj("BuyGold", menu.transform, false).AddComponent<BuyGold>();
        buyGold._set = pre;
        pre.m_buyGoldPanle = buyGold.gameObject;
        var shop = Obj("ShopLayer", menu.transform, false).AddComponent<ShopLayer>();
        shop._set = pre;
        pre.m_buyDiamond = shop.gameObject;
        pre.inputSetting = Obj("inputSetting", menu.transform, false);
        Add<ModifyGold>("ModifyGold", pre.inputSetting.transform);
        Add<TimeGift>("TimeGift", menu.transform);
        // Filling last means the references set by hand above are already non-null and are kept.
        // Fill adds placeholders only for what is still empty, for example PreSetting.btn as six
        // children named btn0 to btn5.
        Fill(pre);
        Fill(players);
        Fill(props);
        Fill(levels);
        Fill(buyGold);
        Fill(shop);
    }

    static void GameScene()
    {
        // The object that carries the camera also carries the GameScene component. It sits at (5,
        // 3, 95), 3 higher than the bikes and 12.243 lower in z.
        var camera = Obj("GameScene");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(5, 3, 95);
        var ui = camera.AddComponent<GameScene>();
        ui.rebornLayer = Add<RebornLayer>("RebornLayer", camera.transform, false).gameObject;
        ui.giftLayer = Add<GiftLayer>("GiftLayer", camera.transform, false).gameObject;
        ui.pauseLayer = Add<PauseLayer>("PauseLayer", camera.transform, false).gameObject;
        ui.buyLayer = Add<ShopLayer>("ShopLayer", camera.transform, false).gameObject;
        var warn = Obj("warn", camera.transform); // stands for the warning prefab: its clones must be active
        warn.AddComponent<Image>();
        warn.AddComponent<Warning>();
        ui.warn = warn;
        // Three inactive roll bars, each with an Image and an Animator. RollBar is added without
        // Fill, and Fill(ui) keeps this array because every slot is already set.
        ui.rollBars = Enumerable.Range(0, 3).Select(i =>
        {
            var bar = Obj("rollBar" + i, camera.transform, false);
            bar.AddComponent<Image>();
            bar.AddComponent<Animator>();
            return bar.AddComponent<RollBar>();
        }).ToArray();
        var touch = Obj("touchPanle", camera.transform);
        ui.tutorialLayer = Obj("tutorialLayer", camera.transform, false);
        // Four tutorial pages with only the first active, under a tutorial layer that itself
        // starts hidden.
        ui.tutorialInfo = Enumerable.Range(0, 4).Select(i => Obj("tutorialInfo" + i, ui.tutorialLayer.transform, i == 0)).ToArray();
        var bgs = Enumerable.Range(1, 3).Select(i => Piece("BG" + i, BgLength)).ToArray();
        foreach (var bg in bgs) bg.SetActive(false); // Player.Start shows the mission's one
        // All three bikes share the one touch panel and the same three background pieces.
        ui.players = Enumerable.Range(0, 3).Select(i => Bike(i, ui, touch, bgs)).ToArray();
        // Runs last so the references set above are kept; by the tables, GameScene.bgs becomes
        // four hidden placeholders, separate from the BG1 to BG3 pieces that the bikes get.
        Fill(ui);
    }

    /// <summary>A bike: body, colliders resting on the road at y = 0, and its wheels (which carry Wheel).</summary>
    static Player Bike(int id, GameScene ui, GameObject touch, GameObject[] bgs)
    {
        // Built inactive and with no parent. The 90 degree turn about y points the bike's local +z
        // along world +x, the direction road pieces run, so the front wheel at local z 0.6 lies
        // ahead in x.
        var go = Obj("bike" + id, null, false);
        go.transform.position = new Vector3(5, 0, 107.243f);
        go.transform.localRotation = Quaternion.Euler(0, 90, 0);
        go.AddComponent<Animator>();
        var body = go.AddComponent<Rigidbody>();
        body.mass = 25;
        var box = go.AddComponent<CapsuleCollider>();
        box.center = new Vector3(0, 1.1f, 0);
        box.size = new Vector3(1.6f, 1.8f, 1);
        var player = go.AddComponent<Player>();
        player.body = body;
        player.m_uiLayer = ui;
        player.touchPanle = touch;
        player.BG1 = bgs[0];
        player.BG2 = bgs[1];
        player.BG3 = bgs[2];
        player.m_frontWheelCollider = Wheel("frontWheel", go, 0.6f);
        player.m_backWheelCollider = Wheel("backWheel", go, -0.6f);
        player.playerMc = Obj("playerMc", go.transform);
        player.inMc = Obj("inMc", player.playerMc.transform);
        return Fill(player);
    }

    static WheelCollider Wheel(string name, GameObject bike, float z)
    {
        var go = Obj(name, bike.transform);
        // The centre is 0.35 up and the size is 0.7, so the wheel reaches down to y = 0, the top
        // of the road collider.
        go.transform.localPosition = new Vector3(0, 0.35f, z);
        go.AddComponent<Wheel>();
        var wheel = go.AddComponent<WheelCollider>();
        wheel.size = new Vector3(0.7f, 0.7f, 0.7f);
        return wheel;
    }

    static void GameOverScene()
    {
        // Two groups of results: noAd holds its texts and next button, and hasAd holds its texts,
        // while hasAdNext sits under the separate hasAdBtn object. Fill then adds whatever is
        // still missing, except the texts that leftEmpty lists.
        var over = Obj("GameOver").AddComponent<GameOver>();
        over.noAd = Obj("noAd", over.transform);
        over.hasAd = Obj("hasAd", over.transform);
        over.hasAdBtn = Obj("hasAdBtn", over.transform);
        over.scoreTxt2 = Add<Text>("scoreTxt2", over.noAd.transform);
        over.coinTxt2 = Add<Text>("coinTxt2", over.noAd.transform);
        over.meterTxt = Add<Text>("meterTxt", over.noAd.transform);
        over.noAdNext = Add<Button>("noAdNext", over.noAd.transform);
        over.scoreTxt1 = Add<Text>("scoreTxt1", over.hasAd.transform);
        over.coinTxt1 = Add<Text>("coinTxt1", over.hasAd.transform);
        over.meterTxt1 = Add<Text>("meterTxt1", over.hasAd.transform);
        over.hasAdNext = Add<Button>("hasAdNext", over.hasAdBtn.transform);
        Fill(over);
    }

    /// <summary>Prefabs by their Resources path; a sound or anything else answers null.</summary>
    static UnityEngine.Object Prefab(string path)
    {
        // For example, "Prefabs/Road/Road12" gives the name Road12 and the number 12. All digits
        // in the name are joined, so "a1b2" gives 12, and a name without digits fails to parse and
        // gives 0.
        var name = path.Substring(path.LastIndexOf('/') + 1);
        int number = int.TryParse(new string(name.Where(char.IsDigit).ToArray()), out var n) ? n : 0;
        // Resources.Load calls this with buildingAsset raised, so these objects are assets: they
        // stay out of the scene list, are never active in the hierarchy, and are cached per path.
        // Instantiate clones them into the scene.
        if (path.StartsWith("Prefabs/Road/")) return Road(number);
        if (path.StartsWith("Prefabs/Bgs/")) return Piece(name, BgLength);
        if (path.StartsWith("Prefabs/Task/")) return Add<TaskBox>(name).gameObject;
        // Trailing digits are trimmed so that numbered variants share a case, so "GoldCoin2"
        // matches GoldCoin. A path that matches no case, such as a sound, gives null.
        switch (name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))
        {
            case "MissionInfo": return Add<LevelMission>(name).gameObject;
            case "Missile": return Item<Missile>(name, "missile").gameObject;
            case "BronzeCoin": return Coin(name, global::Coin.CoinType.kBronze);
            case "SilverCoin": return Coin(name, global::Coin.CoinType.kSilver);
            case "GoldCoin": return Coin(name, global::Coin.CoinType.kGold);
            case "PropMagnent": return Prop(name, global::Prop.PropType.kMagnent);
            case "PropRocket": return Prop(name, global::Prop.PropType.kRocket);
            case "Protect": return Prop(name, global::Prop.PropType.kProtect);
            case "CoinEffect": return Add<removeSe>(name).gameObject;
            // These effects are bare objects with no component beyond the transform.
            case "MagnentEffect": case "smoke_high": case "smoke_low": case "jifen_daoju": case "jineng_shengji": return Obj(name);
        }
        return null;
    }

    /// <summary>
    /// A road piece: its plane is RoadLength long, with a collider tagged Road whose top is at y = 0, a bronze, a silver and a
    /// gold coin (each with its upgraded style), and what a ride meets, spread over pieces 1 to 3 by their number: a rocket at
    /// the start of piece 1 (behind the rider on the first one), a score item and a spring (1); a magnet, a shield, an
    /// obstacle that it sweeps away and a time prop (2); a missile prop, an obstacle to jump that a rocket may not land on,
    /// a bus to jump on whose roof is hit from behind, and a random prop (3).
    /// </summary>
    static GameObject Road(int number)
    {
        // Items are placed in the road's local space, starting with coins at x 10, 12 and 14, one
        // unit up.
        var road = Obj("Road" + number);
        var section = road.AddComponent<RoadSection>();
        // The plane is made at the origin and then parented to the road, which as a prefab also
        // sits at the origin, so the plane ends up centred on the road.
        section.plane = Piece("plane", RoadLength);
        section.plane.transform.parent = road.transform;
        var ground = section.plane.AddComponent<BoxCollider>();
        // Setting the collider's tag sets the plane object's tag, so the whole plane is tagged
        // Road.
        ground.tag = "Road";
        // Centred half a unit down with a height of 1, the box spans y −1 to 0, and it is 10 wide
        // in z.
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(RoadLength, 1, 10);
        var t = road.transform;
        for (int i = 0; i < 3; i++)
        {
            var coin = At(Item<Coin>("coin", "coin", t), 10 + 2 * i);
            // i is cast straight to CoinType, so the coins take the members whose values are 0, 1
            // and 2; both fields get the same type.
            coin._coinType = coin._type = (global::Coin.CoinType)i;
        }
        switch (number)
        {
            case 1:
                At(Item<Prop>("rocket", "prop", t), -18)._type = global::Prop.PropType.kRocket;
                At(Item<Score>("score", "Score", t), 3);
                // The spring asks Item for a BoxCollider, which its trigger box already is, so it
                // gets no other component.
                At(Item<BoxCollider>("spring", "Spring", t), 17);
                break;
            case 2:
                At(Item<Prop>("magnet", "prop", t), -12)._type = global::Prop.PropType.kMagnent;
                At(Item<Prop>("shield", "prop", t), 0)._type = global::Prop.PropType.kProtect;
                Obstacle("box", t, 6, 0.5f, 0.6f);
                At(Item<Prop>("time", "prop", t), 16)._type = global::Prop.PropType.kTime;
                break;
            case 3:
                var missiles = At(Item<Prop>("missiles", "prop", t), -14);
                missiles._type = global::Prop.PropType.kMissile;
                missiles.missiles = new float[] { 4, 5 };
                Obstacle("block", t, -4, 0.5f, 0.6f).tag = "block";
                // The bus is 8 long and 1 high at x 10, so it spans x 6 to 14 and y 0 to 1. The
                // second box on it, offset (2.5, 0.7) from the bus centre at y 0.5 and sized 3 by
                // 0.4, spans road x 11 to 14 and y 1.0 to 1.4, right on top of the bus.
                var roof = Obstacle("bus", t, 10, 8, 1).gameObject.AddComponent<BoxCollider>();
                roof.center = new Vector3(2.5f, 0.7f, 0);
                roof.size = new Vector3(3, 0.4f, 1);
                // The random prop sits under a child named props rather than directly on the road.
                At(Item<Prop>("random", "prop", Obj("props", t).transform), 18)._type = global::Prop.PropType.kRandom;
                break;
        }
        return road;
    }

    static T At<T>(T item, float x) where T : Component
    {
        // A y of 1 puts each item one unit above the road top at y = 0; a negative x lies before
        // the road's centre, down to −20 at its start.
        item.transform.localPosition = new Vector3(x, 1, 0);
        return item;
    }

    /// <summary>A solid box standing on the road, x along the piece.</summary>
    static BoxCollider Obstacle(string name, Transform road, float x, float length, float height)
    {
        var box = Obj(name, road).AddComponent<BoxCollider>();
        // Centring the box at half its height puts its base at y = 0: the 0.6-high box at x 6
        // spans y 0 to 0.6.
        box.transform.localPosition = new Vector3(x, height / 2, 0);
        box.size = new Vector3(length, height, 1);
        return box;
    }

    static GameObject Piece(string name, float length)
    {
        var go = Obj(name);
        go.AddComponent<MeshRenderer>().bounds = new Bounds(Vector3.zero, new Vector3(length, 50, 1));
        return go;
    }

    /// <summary>A pickup or missile: a trigger box with a tag.</summary>
    public static T Item<T>(string name, string tag, Transform parent = null) where T : Component
    {
        var go = Obj(name, parent);
        go.tag = tag;
        go.AddComponent<BoxCollider>().isTrigger = true;
        // Returns a T that the object already has, which is the trigger box itself when T is
        // BoxCollider, or else adds one; the component is not passed to Fill.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static GameObject Coin(string name, Coin.CoinType type)
    {
        // Prefab coins and props are root objects with no set position, and unlike those in Road,
        // their type comes from the prefab's name.
        var coin = Item<Coin>(name, "coin");
        coin._coinType = type;
        return coin.gameObject;
    }

    static GameObject Prop(string name, Prop.PropType type)
    {
        var prop = Item<Prop>(name, "prop");
        prop._type = type;
        return prop.gameObject;
    }

    /// <summary>Points each empty field of a game component at a placeholder of its type, as a child named after the field.</summary>
    public static T Fill<T>(T component) where T : Component
    {
        var type = component.GetType();
        // Components from outside the game's assembly, such as Text, Button or Image, are returned
        // untouched.
        if (type.Assembly != typeof(Player).Assembly) return component;
        foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Only fields that Unity would serialize are filled: public ones, and private ones
            // marked SerializeField. Private fields declared by a base type are not returned by
            // GetFields on the derived type, so they are not filled.
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
            // The key uses the runtime type's name, so a subclass's fields are looked up in the
            // tables under its own name.
            var key = type.Name + "." + f.Name;
            if (leftEmpty.Contains(key)) continue;
            var t = f.FieldType;
            if (t.IsArray && Placeholder(t.GetElementType()))
            {
                // An existing array keeps its length, and only its null slots get placeholders; a
                // missing array is made with the table's length or, failing that, three. Elements
                // are named after the field plus their index.
                var array = (Array)f.GetValue(component) ?? Array.CreateInstance(t.GetElementType(), lengths.TryGetValue(key, out var n) ? n : 3);
                for (int i = 0; i < array.Length; i++)
                    if (array.GetValue(i) == null) array.SetValue(Make(t.GetElementType(), f.Name + i, component.transform, key), i);
                f.SetValue(component, array);
            }
            else if (Placeholder(t) && (UnityEngine.Object)f.GetValue(component) == null)
                f.SetValue(component, Make(t, f.Name, component.transform, key));
        }
        return component;
    }

    /// <summary>
    /// Fields typed Transform or plain Object are never filled, and neither are fields of types
    /// outside UnityEngine.Object.
    /// </summary>
    static bool Placeholder(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t) && t != typeof(UnityEngine.Object) && t != typeof(Transform);

    static object Make(Type t, string name, Transform parent, string key)
    {
        // Assets such as a Sprite are created directly, named after the field, and not placed in
        // the scene.
        if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(t);
            asset.name = name;
            return asset;
        }
        // Every element of an array shares its field's key, so a hidden array hides each of its
        // elements. A placeholder that is a game component is filled in turn, so its own fields
        // get placeholders beneath it.
        var go = Obj(name, parent, !hidden.Contains(key));
        return t == typeof(GameObject) ? go : Fill(go.AddComponent(t));
    }
}
