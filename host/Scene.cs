/*
 * Creates a playable scene by reflection. Build clears the engine and makes the canvases, an
 * inactive prefab root and one inactive object per manager. It then assigns the managers' fields,
 * private ones too, through Set and Field. Fill gives every reference still null a blank asset or
 * a placeholder object, placed by [Header] through headerRoot and by the Nesting table through
 * parentOf; these are static state that Build rebuilds, so FillField works only after Build has
 * set them. Activating the managers comes last, and Start then steps frames until Loaded reports
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds what the game's scene holds: one object for each manager, the objects their inspector
/// fields point to (blank placeholders stand for art and UI) and the game's data, invented and
/// small. Tests use it too: Scene.Start() gives a fresh, loaded game.
/// </summary>
public static class Scene
{
    /// <summary>
    /// DeclaredOnly limits lookups to fields declared on the exact runtime type, so a field
    /// inherited from a manager's base class is neither filled by Fill nor reachable by Field,
    /// which throws for it.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    /// <summary>
    /// One shared array instance: every field assigned from it points to the same two names, so
    /// changing an element through one owner changes it for all.
    /// </summary>
    static readonly string[] AnimNames = { "Open", "Close" };

    /// <summary>
    /// UI placeholders that sit inside another placeholder, "children>parent".
    /// </summary>
    const string Nesting =
        "levelUpSequenceCurrentLevelImage,levelUpSequenceCurrentLevelName>levelUpSequenceUIPanel killCountText>killCountObj saveCatTimerProgressBar>saveCatWatchAdPanel " +
        "rankingImage,rankingText>rankingBG totalKillText>totalKilledBG expGetText>expGetBG coinGetText>coinGetBG doubleRewardButton>doubleRewardContainer " +
        "resultNoAdsIAPButton,quitMatchButton>resultEndContainer loseHeader>resultPanel unlockProgressText,unlockProgressBar>progressBarGO " +
        "progressBarGO,bumperCatNameText,unlockDescription,lockedButton,unlockWithCoinButton,equipThisButton,unlockWithIAPButton,unlockWithPackButton>skinPageUI " +
        "unlockWithCoinCostText>unlockWithCoinButton unlockWithIAPCostText>unlockWithIAPButton unlockWithPackCostText>unlockWithPackButton " +
        "removeInterstitialButton,restorePurchaseButton>coinPageUI removeInterstitialPriceText>removeInterstitialButton watchAdEarnCoinButton,watchAdEarnCoinText>watchAdEarnCoinContainer " +
        "starPackButton,starPackPriceText>starPackContainer allAccessPackButton,allAccessPriceText>allAccessContainer " +
        "soundToggle,musicToggle>audioSettingsUI mapModifierInput,mapProgressInput,coinModifierInput,fpsText>cheatInterface";

    /// <summary>
    /// Maps each child field name to its parent field name. The group
    /// "unlockProgressText,unlockProgressBar&gt;progressBarGO" gives two entries that both point to
    /// progressBarGO, which itself points to skinPageUI, so placeholders can nest two levels deep.
    /// ToDictionary throws on a repeated key, so a name may stand left of '&gt;' only once in
    /// Nesting.
    /// </summary>
    static Dictionary<string, string> parentOf;
    /// <summary>
    /// Maps [Header] text to the canvas that receives those placeholders; "Audio Settings UI"
    /// shares the main menu canvas, and a header not listed here falls back to the root Fill was
    /// given.
    /// </summary>
    static Dictionary<string, Transform> headerRoot;

    /// <summary>
    /// Builds the scene and runs frames until GameManager has loaded the saves.
    /// </summary>
    public static void Start()
    {
        Build();
        // The 600-frame cap makes Start return even if loading never finishes, without any error,
        // so a caller that needs a loaded game should check Loaded() itself.
        for (int i = 0; i < 600 && !Loaded(); i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Reads the private field gameLoaded by reflection; it is false while GameManager.instance is
    /// unset, and Field throws if the field is renamed.
    /// </summary>
    public static bool Loaded() => GameManager.instance != null && (bool)Field(GameManager.instance, "gameLoaded").GetValue(GameManager.instance);

    /// <summary>
    /// A new scene (Engine.Clear first); the managers wake once everything is set, as in a scene load.
    /// </summary>
    public static void Build()
    {
        Engine.Clear();
        Application.version = "1.0.0";
        // Splits Nesting on spaces into groups, then each group on '>' into children and parent.
        // "soundToggle,musicToggle>audioSettingsUI" yields (soundToggle, audioSettingsUI) and
        // (musicToggle, audioSettingsUI).
        parentOf = Nesting.Split(' ').SelectMany(_g => _g.Split('>')[0].Split(',').Select(_c => (_c, _g.Split('>')[1]))).ToDictionary(_p => _p.Item1, _p => _p.Item2);

        // Only the Canvas component is turned off for match and shop; all four canvas objects stay
        // active.
        Transform generic = NewCanvas("genericCanvas", true), mainMenu = NewCanvas("mainMenuCanvas", true);
        Transform match = NewCanvas("matchCanvas", false), shop = NewCanvas("shopCanvas", false);
        headerRoot = new Dictionary<string, Transform> { { "Generic UI", generic }, { "Main Menu UI", mainMenu }, { "Match UI", match }, { "Audio Settings UI", mainMenu } };
        // The prefab root is inactive, so nothing under it is active in the hierarchy; objects
        // there only serve as templates.
        Transform prefabs = Obj("Prefabs", null, false).transform;

        Type[] managerTypes = { typeof(GameManager), typeof(CatManager), typeof(ShopManager), typeof(AudioManager), typeof(Cheat), typeof(DailyMissionManager),
            typeof(IAPManager), typeof(AdsManager), typeof(AnalyticsManager), typeof(PushNotificationManager) };
        // Each manager's object is created inactive, so adding its component does not wake it
        // before its fields are set. The casts below index this list by managerTypes' order
        // (GameManager 0, CatManager 1, ShopManager 2, AudioManager 3, DailyMissionManager 5), so
        // reordering the array breaks them.
        var managers = managerTypes.Select(_t => Obj(_t.Name, null, false).AddComponent(_t)).ToList();
        var gm = (GameManager)managers[0];
        var cm = (CatManager)managers[1];
        var sm = (ShopManager)managers[2];
        var am = (AudioManager)managers[3];
        var dm = (DailyMissionManager)managers[5];

        // GameManager: cameras, pockets, prefabs, data.
        gm.buildNumber = 1;
        gm.genericCanvas = generic.GetComponent<Canvas>();
        gm.mainMenuCanvas = mainMenu.GetComponent<Canvas>();
        gm.matchCanvas = match.GetComponent<Canvas>();
        gm.dressingRoomCam = Obj("dressingRoomCam").AddComponent<Camera>();
        gm.mainCharacterCam = Obj("mainCharacterCam", null, false).AddComponent<Camera>();
        // CameraFollow sits on the inactive main character camera and is disabled as well.
        gm.camFollowScriptRef = gm.mainCharacterCam.gameObject.AddComponent<CameraFollow>();
        gm.camFollowScriptRef.enabled = false;
        gm.particleCam = Obj("particleCam", null, false).AddComponent<Camera>();
        gm.mainCharacterCamDefaultPos = new Vector3(0, 3, -8);
        gm.mainCharacterCam.transform.position = gm.mainCharacterCamDefaultPos;
        gm.mainCharacterSpawnPoint = Obj("mainCharacterSpawnPoint").transform;
        gm.mainCharacterSpawnPoint.localEulerAngles = new Vector3(0, 180, 0);
        gm.cameras = new[] { gm.dressingRoomCam, gm.mainCharacterCam };
        gm.rawImages = new[] { Obj("rawImage0", generic).AddComponent<RawImage>(), Obj("rawImage1", generic).AddComponent<RawImage>() };
        // The order follows generic, main menu, match, shop, and every entry is non-null because
        // NewCanvas always adds a CanvasScaler.
        gm.canvases = new[] { generic, mainMenu, match, shop }.Select(_c => _c.GetComponent<CanvasScaler>()).ToArray();
        gm.notificationPocket = Obj("notificationPocket", generic).transform;
        gm.flyingRewardPocket = Obj("flyingRewardPocket", generic).transform;

        GameObject noti = Obj("notification", prefabs);
        NotificationObject notiScript = noti.AddComponent<NotificationObject>();
        notiScript.notiText = Obj("notiText", noti.transform).AddComponent<Text>();
        notiScript.notiImage = Obj("notiImage", noti.transform).AddComponent<Image>();
        gm.notificationPrefab = noti;
        GameObject flying = Obj("flyingReward", prefabs);
        // Adding a RectTransform replaces the plain Transform, so the flying reward becomes a UI
        // object before its Image is added.
        flying.AddComponent<RectTransform>();
        flying.AddComponent<FlyingRewards>().rewardImage = flying.AddComponent<Image>();
        gm.flyingRewardPrefab = flying;

        // The chained assignment gives all five fields the same AnimNames instance.
        gm.transitionAnimName = gm.tutorialAnimName = gm.newbieAnimName = gm.rateAnimName = gm.quitAnimName = AnimNames;
        gm.saveCatAnimName = gm.expAndCoinTextAnimName = AnimNames;
        // Gives two clips, expAndCoinAnim0 and expAndCoinAnim1, each 0.5 s long.
        gm.expAndCoinAnimClip = Assets<AnimationClip>("expAndCoinAnim", 2);
        gm.intAdStartAfterMatch = 2;
        gm.maxEnemyCount = 5;
        // One place per enemy plus the player: 5 + 1 = 6. It sizes the map spawns, the reward
        // ranks and the ranking sprites; resultRankingNameString below has six entries by hand, so
        // changing maxEnemyCount needs that array resized too.
        int places = gm.maxEnemyCount + 1;
        GameObject joystick = Obj("controlRef", match, false);
        Set(gm, "controlRef", joystick.AddComponent<MovementAnalog>());
        Set(gm, "adGrowthSize", 0.5f);
        Set(gm, "particlePocket", Obj("particlePocket").transform);
        Set(gm, "mapMidPoint", Obj("mapMidPoint").transform);
        // Both maps get six spawn points on their circle; only map 1 has the mushroom.
        Set(gm, "mapsAvailable", new List<MapObject> { Map(0, "Meadow", prefabs, places), Map(1, "Harbor", prefabs, places) });
        Set(gm, "enemyNames", new List<string> { "Tom", "Luna", "Milo", "Nala", "Oscar", "Cleo", "Simba" });
        Set(gm, "catColor", new List<Color> { Color.red, Color.green, Color.blue, new Color(1, 1, 0), new Color(1, 0, 1), new Color(0, 1, 1) });
        Set(gm, "enemyFlag", Assets<Sprite>("flag", 2).ToList());
        Set(gm, "grandPrixReward", 500);
        Set(gm, "mapSequence", new[] { 0, 1 });
        // Rewards fall with each place: place 0 gets 100 coins and 50 exp, and place 5 gets 100 -
        // 75 = 25 coins and 50 - 40 = 10 exp.
        Set(gm, "matchRewardRank", Enumerable.Range(0, places).Select(_i => new MatchReward { coinAmount = 100 - 15 * _i, expAmount = 50 - 8 * _i }).ToArray());
        string[] ranks = { "Bronze", "Silver", "Gold", "Diamond" };
        // Rank i takes entry i of both inline arrays. Gold, at index 2, needs 300 exp and has
        // specialAmount 1. The arrays must keep the same length as ranks.
        Set(gm, "rankDb", ranks.Select((_n, _i) => new PlayerRank { name = _n, expReq = new[] { 0, 100, 300, 600 }[_i], rankSprite = Asset<Sprite>("rank" + _n), specialAmount = new[] { 0, 0, 1, 2 }[_i] }).ToArray());
        Set(gm, "playerNameColorDefault", Color.white);
        Set(gm, "playerNameColorChanged", new Color(1, 0.8f, 0));
        Set(gm, "resultRankingSprite", Assets<Sprite>("place", places));
        Set(gm, "resultRankingNameString", new[] { "st", "nd", "rd", "th", "th", "th" });
        Set(gm, "rewardTypeSprite", new[] { Asset<Sprite>("coinReward"), Asset<Sprite>("expReward") });
        Set(gm, "matchPlayedToShowRateApp", new[] { 3, 6 });

        // CatManager: the catalogue, one cat of each unlock type.
        cm.activeCatMatColor = Color.white;
        cm.disableCatMatColor = new Color(0.2f, 0.2f, 0.2f);
        Set(cm, "mainMenuCatPos", Obj("mainMenuCatPos").transform);
        Set(cm, "bumperCatsPocket", Obj("bumperCatsPocket").transform);
        Set(cm, "bumperCatsDummyGraveyard", Obj("bumperCatsDummyGraveyard", null, false).transform);
        // Arguments are id, name, unlock type, maxProgress, description, then optional rarity (0)
        // and iapID (empty).
        BumperCat[] cats =
        {
            Cat(prefabs, "CAT_0", "Whiskers", BumperCat.UNLOCKTYPE.NONE, 0, "Your first cat"),
            Cat(prefabs, "CAT_1", "Tabby", BumperCat.UNLOCKTYPE.COIN, 0, "Buy with coins"),
            Cat(prefabs, "CAT_2", "Champ", BumperCat.UNLOCKTYPE.WIN, 1, "Win a match"),
            Cat(prefabs, "CAT_3", "Brawler", BumperCat.UNLOCKTYPE.ELIM, 3, "Bump off 3 cats", 1),
            Cat(prefabs, "CAT_4", "Captain", BumperCat.UNLOCKTYPE.RANK, 1, "Reach Silver rank"),
            Cat(prefabs, "CAT_5", "Regular", BumperCat.UNLOCKTYPE.DAY, 2, "Play on 2 days"),
            Cat(prefabs, "CAT_6", "Rookie", BumperCat.UNLOCKTYPE.PLAY, 3, "Play 3 matches"),
            Cat(prefabs, "CAT_7", "Royal", BumperCat.UNLOCKTYPE.IAP, 1, "Get all access", 1, "com.lifebelt.allaccess"),
            Cat(prefabs, "CAT_8", "Solo", BumperCat.UNLOCKTYPE.IAP, 1, "Buy this cat", 0, "com.lifebelt.cat"),
            Cat(prefabs, "BAL_0", "Star", BumperCat.UNLOCKTYPE.IAP, 1, "In the star pack", 1, "com.lifebelt.starpack"),
        };
        // Only the first cat starts owned, and only the COIN cat is given a cost.
        cats[0].owned = 1;
        cats[1].cost = 100;
        Set(cm, "allBumperCats", cats);

        // ShopManager: the line-up and the store's items.
        sm.swipeLayer = 9;
        Set(sm, "shopCanvas", shop.GetComponent<Canvas>());
        Set(sm, "lineUpParent", Obj("lineUpParent").transform);
        Set(sm, "panelAnimName", AnimNames);
        Set(sm, "watchAdCoinAmount", 50);
        var items = new[] { ("com.lifebelt.coinst1", IAPItem.IAPTYPE.COINS, "$0.99"), ("com.lifebelt.starpack", IAPItem.IAPTYPE.ADS_AND_CATS, "$4.99"),
            ("com.lifebelt.allaccess", IAPItem.IAPTYPE.ALL_ACCESS, "$9.99"), ("com.lifebelt.noads", IAPItem.IAPTYPE.ADS, "$2.99"), ("com.lifebelt.cat", IAPItem.IAPTYPE.CAT, "$1.99") };
        // Only the COINS item gets a multiplier, 500; every other type gets 0, and iapType stores
        // the enum as an int.
        Set(sm, "IAPItems", items.Select(_i => new IAPItem { id = _i.Item1, iapType = (int)_i.Item2, multiplier = _i.Item2 == IAPItem.IAPTYPE.COINS ? 500 : 0 }).ToArray());
        // The store's console holds each product's price (a test may have set its own first).
        foreach (var item in items)
        {
            UnityPurchasing.prices.TryAdd(item.Item1, item.Item3);
        }

        // AudioManager: the clips' arrays (single clips come from the filler).
        Set(am, "audioSettingsAnimName", AnimNames);
        am.mapBGM = Assets<AudioClip>("mapBGM", 2);
        Set(am, "buttonSFX", Assets<AudioClip>("buttonSFX", 2));
        Set(am, "bumpSFX", Assets<AudioClip>("bumpSFX", 2));

        // DailyMissionManager: one mission of each type, in MISSIONTYPE's order.
        string[] missions = { "Bump off 3 cats", "Win a match", "Win 2 matches in a row", "Play 2 matches", "Bump off 2 cats in one match", "Play with 2 cats" };
        // missionType is the array index cast to MISSIONTYPE. maxProgress is 3 for index 0, 1 for
        // index 1 and 2 for the rest, so "Win 2 matches in a row" at index 2 gets 2.
        dm.missions = missions.Select((_d, _i) => new DailyMissionManager.DailyMission
            { missionType = (DailyMissionManager.MISSIONTYPE)_i, description = _d, maxProgress = _i == 0 ? 3 : _i == 1 ? 1 : 2, reward = 100 }).ToList();

        // Every reference still unset gets a placeholder named after its field.
        var typeRoot = new Dictionary<Type, Transform> { { typeof(ShopManager), shop }, { typeof(CatManager), mainMenu }, { typeof(Cheat), generic } };
        foreach (Component manager in managers)
        {
            // Runs after all explicit assignments, so it only touches fields still null and never
            // overwrites the data set above.
            Fill(manager, typeRoot.TryGetValue(manager.GetType(), out Transform root) ? root : manager.transform);
        }

        // What the scene wires: the main menu's no-ads button and the star pack hide once bought;
        // the toggles tell AudioManager.
        Set(sm, "adsAndPacksUI", new[]
        {
            new ShopManager.IAPUIObj { obj = gm.mainMenuNoAdsIAPButton.gameObject, iapType = (int)IAPItem.IAPTYPE.ADS },
            new ShopManager.IAPUIObj { obj = (GameObject)Field(sm, "starPackContainer").GetValue(sm), iapType = (int)IAPItem.IAPTYPE.ADS_AND_CATS },
        });
        // These toggles and the two objects read just above exist only because Fill created them;
        // soundToggle and musicToggle sit under audioSettingsUI through parentOf. The listeners
        // ignore the new bool and call the toggle methods, so each change flips the setting.
        var soundToggle = (Toggle)Field(am, "soundToggle").GetValue(am);
        var musicToggle = (Toggle)Field(am, "musicToggle").GetValue(am);
        soundToggle.onValueChanged.AddListener(_on => am.ToggleSound());
        musicToggle.onValueChanged.AddListener(_on => am.ToggleMusic());

        // Activation comes last, so each manager wakes with every reference already in place.
        foreach (Component manager in managers)
        {
            manager.gameObject.SetActive(true);
        }
    }

    static Transform NewCanvas(string _name, bool _enabled)
    {
        // The canvas object itself is always active; _enabled only sets the Canvas component.
        GameObject go = Obj(_name);
        go.AddComponent<Canvas>().enabled = _enabled;
        go.AddComponent<CanvasScaler>();
        return go.transform;
    }

    static GameObject Obj(string _name, Transform _parent = null, bool _active = true)
    {
        var go = new GameObject(_name);
        // worldPositionStays is false, so local values are kept; a null parent puts the object at
        // the scene root.
        go.transform.SetParent(_parent, false);
        go.SetActive(_active);
        return go;
    }

    static T Asset<T>(string _name) where T : Object => (T)Asset(typeof(T), _name);

    /// <summary>
    /// Names get an index suffix: Assets&lt;Sprite&gt;("flag", 2) gives flag0 and flag1.
    /// </summary>
    static T[] Assets<T>(string _name, int _count) where T : Object => Enumerable.Range(0, _count).Select(_i => Asset<T>(_name + _i)).ToArray();

    /// <summary>
    /// A blank named asset (Sprite, AudioClip, Material, Texture...); an AnimationClip lasts 0.5 s.
    /// </summary>
    static Object Asset(Type _type, string _name)
    {
        // Passing true allows non-public parameterless constructors; a type without a
        // parameterless constructor makes this throw.
        var asset = (Object)Activator.CreateInstance(_type, true);
        asset.name = _name;
        if (asset is AnimationClip clip)
        {
            clip.length = 0.5f;
        }
        return asset;
    }

    /// <summary>
    /// A cat prefab: the fighter with its rigidbody, agent, renderer, the name and flag above it,
    /// the ring, the critical particle and the critical-hit spot.
    /// </summary>
    static BumperCat Cat(Transform _prefabs, string _id, string _name, BumperCat.UNLOCKTYPE _type, int _max, string _desc, int _rarity = 0, string _iap = "")
    {
        GameObject go = Obj(_id, _prefabs);
        // Each prefab is tagged "BumperCat" and lives under the inactive prefab root, so it is a
        // template only.
        go.tag = "BumperCat";
        BumperCat cat = go.AddComponent<BumperCat>();
        cat.id = _id;
        cat.catName = _name;
        cat.unlockType = _type;
        cat.maxProgress = _max;
        cat.unlockDescription = _desc;
        cat.rarity = _rarity;
        cat.iapID = _iap;
        cat.catSprite = Asset<Sprite>(_id + "Sprite");
        go.AddComponent<Collider>();
        cat.rigidbodyRef = go.AddComponent<Rigidbody>();
        cat.rigidbodyRef.drag = 2;
        cat.agent = go.AddComponent<NavMeshAgent>();
        cat.bumperCatAnim = go.AddComponent<Animator>();
        cat.bumperCatAnimName = new[] { "Idle", "Run", "Critical" };
        cat.catAS = go.AddComponent<AudioSource>();
        MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = Asset<Material>(_id + "Mat");
        cat.catRenderer = meshRenderer;
        // The floating name and flag start hidden, and so do the ring and the critical particle
        // below.
        cat.floatingUI = Obj("floatingUI", go.transform, false);
        cat.floatingText = Obj("floatingText", cat.floatingUI.transform).AddComponent<Text>();
        cat.floatingImage = Obj("floatingImage", cat.floatingUI.transform).AddComponent<Image>();
        cat.mainCharacterRing = Obj("mainCharacterRing", go.transform, false).AddComponent<SpriteRenderer>();
        cat.criticalParticle = Obj("criticalParticle", go.transform, false);
        cat.bumpers = Obj("CriticalHitSpot", go.transform);
        // A trigger collider on the critical-hit spot, whose CriticalHitSpot refers back to its
        // cat.
        cat.bumpers.AddComponent<Collider>().isTrigger = true;
        cat.bumpers.AddComponent<CriticalHitSpot>().bumperCatRef = cat;
        return cat;
    }

    /// <summary>
    /// A map: spawn points on a circle, the water, a main-menu platform and the splash prefab;
    /// map 1 also holds a mushroom.
    /// </summary>
    static MapObject Map(int _index, string _name, Transform _prefabs, int _spawns)
    {
        GameObject model = Obj(_name, null, false);
        var spawns = new Transform[_spawns];
        for (int i = 0; i < _spawns; i++)
        {
            spawns[i] = Obj("Spawn" + i, model.transform).transform;
            // Spawns are spread evenly on a circle of radius 6. With 6 spawns, spawn 1 is at 60
            // degrees: (6·cos 60°, 0, 6·sin 60°) = (3, 0, 5.196).
            float angle = i * 2 * Mathf.PI / _spawns;
            spawns[i].position = new Vector3(6 * Mathf.Cos(angle), 0, 6 * Mathf.Sin(angle));
        }
        GameObject water = Obj("Water", model.transform);
        water.tag = "Water";
        // The water is a trigger collider tagged "Water".
        water.AddComponent<Collider>().isTrigger = true;
        if (_index == 1)
        {
            GameObject mushroom = Obj("Mushroom", model.transform);
            mushroom.tag = "Interactable";
            mushroom.AddComponent<Collider>();
            mushroom.AddComponent<InteractableBump>().bumpPower = 15;
        }
        // The splash is an inactive object under the prefab root and is used as the map's
        // deathParticle.
        GameObject splash = Obj("splash" + _index, _prefabs, false);
        AudioManagerChild relay = splash.AddComponent<AudioManagerChild>();
        relay.childAS = splash.AddComponent<AudioSource>();
        relay.playSFXOnEnable = true;
        relay.SFXString = "SPLASH";
        return new MapObject
        {
            name = _name, mapModel = model, platform = Obj("platform" + _index), deathParticle = splash, availableSpawnPos = spawns,
            primaryCatNames = new List<string>(), notiSprite = Asset<Sprite>(_name + "Noti"), skySprite = Asset<Sprite>(_name + "Sky"),
            bgSprite = Asset<Sprite>(_name + "BG"), cloudMat = Asset<Material>(_name + "Cloud"), waveMat = Asset<Material>(_name + "Wave"),
        };
    }

    /// <summary>
    /// A placeholder for each unset reference field (public or [SerializeField]) of _owner, named
    /// after the field, under the UI root its [Header] names (else _root); GameObjects start hidden.
    /// </summary>
    static void Fill(Component _owner, Transform _root)
    {
        // root carries over between iterations: after a [Header], every later field keeps that
        // root until the next header changes it.
        Transform root = _root;
        foreach (FieldInfo f in _owner.GetType().GetFields(Fields))
        {
            var header = f.GetCustomAttributesData().FirstOrDefault(_a => _a.AttributeType == typeof(HeaderAttribute));
            if (header != null)
            {
                // The header text is read from the attribute's constructor argument; text not in
                // headerRoot falls back to _root.
                root = headerRoot.TryGetValue((string)header.ConstructorArguments[0].Value, out Transform r) ? r : _root;
            }
            FillField(_owner, f, root);
        }
    }

    static void FillField(Component _owner, FieldInfo _f, Transform _root)
    {
        Type t = _f.FieldType;
        // Skips value and non-Object types, private fields without [SerializeField], and fields
        // already holding a live object. The cast makes Object's == apply, so a destroyed object
        // counts as unset and gets replaced.
        if (!typeof(Object).IsAssignableFrom(t) || (!_f.IsPublic && _f.GetCustomAttribute<SerializeField>() == null)
            || (_f.GetValue(_owner) as Object) != null)
        {
            return;
        }
        // Non-component assets (Sprite, AudioClip, Material...) get a blank asset named after the
        // field instead of a GameObject.
        if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
        {
            _f.SetValue(_owner, Asset(t, _f.Name));
            return;
        }
        Transform parent = _root;
        // The parent field is filled first through recursion, which does nothing if it is already
        // set, so field order does not matter. The parent may hold a GameObject or a Component,
        // and a parent name missing from the type makes Field throw.
        if (parentOf.TryGetValue(_f.Name, out string parentField))
        {
            FieldInfo pf = Field(_owner, parentField);
            FillField(_owner, pf, _root);
            object p = pf.GetValue(_owner);
            parent = p is GameObject pgo ? pgo.transform : ((Component)p).transform;
        }
        // GameObject fields start hidden, while component fields start active. For example,
        // killCountText would sit active inside a hidden killCountObj if that field is a
        // GameObject.
        GameObject go = Obj(_f.Name, parent, t != typeof(GameObject));
        // Transform fields get the new object's transform, and others get an added component; a
        // RectTransform field therefore replaces the placeholder's Transform.
        _f.SetValue(_owner, t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.AddComponent(t));
    }

    /// <summary>
    /// A missing name throws MissingFieldException naming both the type and the field, rather than
    /// failing later on null.
    /// </summary>
    static FieldInfo Field(object _owner, string _name) => _owner.GetType().GetField(_name, Fields) ?? throw new MissingFieldException(_owner.GetType().Name, _name);

    static void Set(object _owner, string _name, object _value) => Field(_owner, _name).SetValue(_owner, _value);
}
