// The engine's part: the scenes that Unity would load from its scene files, built from code. Each
// builder makes the objects a scene holds, attaches the game's scripts and sets their inspector
// fields. The art is blank; buttons are named boxes that taps hit.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Every writable static field of the game's assembly with the value it had at the first Boot;
    /// later Boots write these values back.
    /// </summary>
    static (FieldInfo, object)[] statics;
    /// <summary>
    /// Scene indices: 1 is the main screen, 2 the loading scene, 3 the world screen, 4 the level
    /// screen, and the level scenes start at 5.
    /// </summary>
    public const int Worlds = 3, Levels = 4, FirstLevel = 5;
    /// <summary>
    /// Each world gets ten level scenes, whatever its stage count: with 3 worlds, levels take 5 to
    /// 34 and LastScene is 35.
    /// </summary>
    public static int LastScene => FirstLevel + 10 * StagesParser.totalSets;

    /// <summary>
    /// Starts the game afresh in this process: the engine and the scripts' static state are reset
    /// (to their values at the first start) and the progress is parsed again from the save,
    /// the scenes are registered and the objects kept across scenes are made.
    /// </summary>
    public static void Boot(bool freshSave)
    {
        // The engine is reset before the statics are restored and the save is parsed.
        Engine.Reset(freshSave);
        // The snapshot is taken only once, so every later Boot restores the first start's values
        // rather than the state a session left.
        if (statics == null)
            statics = typeof(Manage).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();
        foreach ((FieldInfo field, object value) in statics) field.SetValue(null, value);
        // Loading after the restore makes the progress come from the current save, not from the
        // values held in the snapshot.
        StagesParser.Load();
        Engine.AddScene(1, "MainScreen", MainScreen);
        Engine.AddScene(2, "LoadingScene", () => { Camera(); Engine.Attach<Loading>(new GameObject("Loading")); });
        Engine.AddScene(Worlds, "Worlds", WorldScreen);
        Engine.AddScene(Levels, "Levels", LevelScreen);
        // Level names count from 1 within the run of level scenes: index 5 is Level1, index 14 is
        // Level10 and index 15 is Level11.
        for (int i = FirstLevel; i < LastScene; i++) Engine.AddScene(i, "Level" + (i - FirstLevel + 1), Level);
        Engine.AddScene(LastScene, "LastScene", () => Camera());
        // The objects kept across scenes are built after the scenes are registered.
        Persistent();
    }

    static GameObject At(string path, float x, float y, float z = 0)
    {
        // The object at the path is positioned relative to its parent and returned for further
        // setup.
        GameObject go = GameObject.Find(path);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A box that taps hit, on the GUI layer that the menus and the HUD are on.</summary>
    static GameObject Box(GameObject go, float w, float h)
    {
        // The box is 0.1 deep, so taps register on its w by h face.
        go.AddComponent<Collider>().size = new Vector3(w, h, 0.1f);
        go.layer = LayerMask.NameToLayer("GUI");
        return go;
    }

    /// <summary>A tappable box at a local position.</summary>
    static GameObject Button(Transform root, string path, float x, float y, float z = 0, float w = 2, float h = 1)
    {
        // The path is relative to root, so the same names can repeat under different holders.
        Transform t = root.Find(path);
        t.localPosition = new Vector3(x, y, z);
        return Box(t.gameObject, w, h);
    }

    static GameObject Button(string path, float x, float y, float z = 0, float w = 2, float h = 1) => Box(At(path, x, y, z), w, h);

    static Camera Camera()
    {
        GameObject go = At("Main Camera", 0, 0, 0);
        // The tag lets Camera.main find this camera, which ShopManager.RescaleShop uses to place
        // and scale the shop.
        go.tag = "MainCamera";
        Camera cam = go.GetComponent<Camera>();
        cam.nearClipPlane = -30;
        return cam;
    }

    /// <summary>LifeManager, PlaySounds, FakeLoading and the shop, made once and kept.</summary>
    static void Persistent()
    {
        GameObject sounds = new GameObject("PlaySounds");
        // The child names match the AudioSource field names that PlaySounds.Awake looks up, so
        // every sound it reads has a child.
        foreach (FieldInfo f in typeof(PlaySounds).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
            sounds.transform.Find(f.Name);
        // The component is attached only after its children exist, because its Awake reads them.
        Engine.Attach<PlaySounds>(sounds);

        GameObject fake = new GameObject("FakeLoading");
        fake.transform.GetChild(0).GetChild(1);
        // The first child of FakeLoading starts inactive.
        fake.transform.GetChild(0).gameObject.SetActive(false);
        Engine.Attach<FakeLoading>(fake);

        GameObject shop = new GameObject("Shop");
        Transform free = shop.transform.Find("FreeCoinsCard");
        Box(free.gameObject, 10, 7);
        Button(free, "TextFreeCoinsUp1", 0, 2, -0.1f);
        // Both like buttons start with their Disabled renderer off; ShopManager.DisableCard turns
        // it on again for a page already liked in the save.
        Button(free, "LikeBananaIsland_card", -2, 0, -0.1f).transform.Find("Disabled").GetComponent<Renderer>().enabled = false;
        Button(free, "LikeZenvirix_card", 2, 0, -0.1f).transform.Find("Disabled").GetComponent<Renderer>().enabled = false;
        // Close buttons are named "Close" plus the card's name, which is the exact string that
        // ShopManager.Update compares the tapped item against.
        Button(free, "CloseFreeCoinsCard", 4, 3, -0.1f, 1, 1);
        Transform card = shop.transform.Find("ShopCard");
        Box(card.gameObject, 10, 7);
        Button(card, "CloseShopCard", 4, 3, -0.1f, 1, 1);
        // ShopManager is attached once both cards exist, because its Awake looks them up by name
        // and hides them.
        Engine.Attach<ShopManager>(shop);

        GameObject life = new GameObject("LifeManager");
        Transform holder = life.transform.Find("LifeMenagerAnimationHolder");
        Button(holder, "HolderLife/ButtonPlus1", 2, 0, 0, 1, 1);
        Button(holder, "HolderLife/SrceZaKupovinu/ButtonPlus2", 3.5f, 0, 0, 1, 1);
        Button(holder, "HolderNoMoreLives/HolderTable/Table/Buy Button", 0, -1, 0);
        Button(holder, "HolderNoMoreLives/HolderTable/Table/ButtonMain_NoMoreLives", -2, -3, 0);
        Button(holder, "HolderNoMoreLives/HolderTable/Table/NoMoreLives_Back", 2, -3, 0);
        Button(holder, "HolderNoMoreLives/HolderTable/TotalCoinsBar", 0, 3, 0);
        Engine.Attach<LifeManager_new>(life, l => l.shopHolder = shop);
    }

    /// <summary>The native ad layout under Canvas/parent/NativeAdHolder.</summary>
    static FacebookNativeAd NativeAdHolder(string parent)
    {
        GameObject go = GameObject.Find("Canvas/" + parent + "/NativeAdHolder");
        Transform t = go.transform;
        // The ad's AnimationHolder starts inactive.
        t.Find("AnimationHolder").gameObject.SetActive(false);
        return Engine.Attach<FacebookNativeAd>(go, ad =>
        {
            ad.title = t.Find("Title").GetComponent<Text>();
            ad.coverImage = t.Find("Cover").GetComponent<Image>();
            ad.iconImage = t.Find("Icon").GetComponent<Image>();
            ad.callToAction = t.Find("CallToAction").GetComponent<Text>();
            ad.callToActionButton = t.Find("CallToAction").GetComponent<Button>();
            ad.adChoiceIcon = t.Find("AdChoices").GetComponent<Image>();
            ad.hasCoverImage = true;
            // Each holder gets its own placement, as in placement_Levels for the level screen.
            ad.placementID = "placement_" + parent;
        });
    }

    static void MainScreen()
    {
        Camera();
        NativeAdHolder("MainScreen");
        At("TotalCoinsText_Main", 8, 5, -1);
    }

    /// <summary>The back button and coins bar that the menus put LifeManager beside.</summary>
    static void MenuBar()
    {
        // The back holder is a 3 by 3 tap target at z -1.
        Button("HolderButtonBack", 0, 0, -1, 3, 3);
        GameObject.Find("HolderButtonBack/ButtonBack");
        Button("HolderButtonBack/CoinsBar", 9, -1, 0, 2, 1).transform.Find("coins partikli 1");
        At("HolderTotalBar/TotalBar/TotalBarText", 0, 0, 0);
        At("TotalCoinsText_Main", 0, 0, -1);
    }

    static void WorldScreen()
    {
        Camera();
        MenuBar();
        Transform[] worlds = new Transform[StagesParser.totalSets];
        for (int i = 0; i < worlds.Length; i++)
        {
            // World buttons are named "0", "1" and onward and sit 3.5 apart along x: world 0 at 0,
            // world 1 at 3.5, world 2 at 7.
            worlds[i] = Button(i.ToString(), 3.5f * i, 0, 0, 3, 3).transform;
            worlds[i].Find("HolderWorld/WorldStarsText");
            worlds[i].Find("HolderWorld/WorldLevelStar").GetComponent<SpriteRenderer>();
            worlds[i].Find("HolderWorld/BoardWorld/HolderWorldsPictures/WorldBg" + (i + 1));
            worlds[i].Find("HolderWorld/BoardWorld/HolderWorldsPictures/LockedWorld/RequiredStarsHolder/RequiredStarsText");
        }
        // WorldManager gets the world buttons in index order, with x bounds of 0 and 14.
        Engine.Attach<WorldManager>(new GameObject("WorldManager"), w => { w.obj = worlds; w.minXPos = 0; w.maxXPos = 14; });
    }

    static void LevelScreen()
    {
        Camera();
        MenuBar();
        GameObject.Find("Canvas");
        NativeAdHolder("Levels");
        Transform grid = At("Grid1", 0, 0).transform;
        // Four sprites, Leaf1 to Leaf4; each board's LevelsOpen has a child named like each of
        // them.
        Sprite[] leafs = Enumerable.Range(1, 4).Select(n => new Sprite { name = "Leaf" + n }).ToArray();
        for (int i = 0; i < 10; i++)
        {
            // Ten boards in two rows of five: column i % 5 and row i / 5, so board 0 sits at (-8,
            // 2), board 4 at (8, 2), board 5 at (-8, -2) and board 9 at (8, -2).
            Transform board = Button(grid, i.ToString(), -8 + 4 * (i % 5), 2 - 4 * (i / 5), 0, 3, 3).transform;
            Transform open = board.Find("HolderLevelBoard/LevelsOpen");
            board.Find("HolderLevelBoard/LevelClose");
            foreach (Sprite leaf in leafs) open.Find(leaf.name);
            // Every star's shine renderer starts off; the third star uses Shine3, the first two
            // use Shine.
            for (int s = 1; s <= 3; s++) open.Find("HolderStar" + s + "/HolderShine/" + (s == 3 ? "Shine3" : "Shine")).GetComponent<Renderer>().enabled = false;
        }
        for (int w = 1; w <= StagesParser.totalSets; w++)
        {
            // Each world has a WorldNumber child, and both it and its first child start hidden.
            Transform number = GameObject.Find("World").transform.Find("WorldNumber" + w);
            number.GetChild(0).gameObject.SetActive(false);
            number.gameObject.SetActive(false);
        }
        Engine.Attach<LevelManager>(new GameObject("LevelManager"), l =>
        {
            // The level screen has a single grid, Grid1.
            l.obj = new[] { grid };
            l.arrayOfLeafs = leafs;
            l.xDist = 20;
        });
    }

    /// <summary>
    /// A level: the monkey on the ground at x 0, 90 coins from x 2, the finish at x 60; the first
    /// level also has the two tutorial triggers. HUD and screens are under _GameManager/_GUI.
    /// </summary>
    static void Level()
    {
        Camera();
        NativeAdHolder("PausePopup");
        NativeAdHolder("LevelFailed");
        NativeAdHolder("LevelCompleted");
        NativeAdHolder("LevelCompleted169");
        GameObject gm = new GameObject("_GameManager");
        Transform gui = gm.transform.Find("_GUI");

        // The GO screen is a 30 by 20 tap target at z -3, covering the level; the session taps it
        // to start the run.
        GameObject go = Button(gui, "GO screen", 0, 0, -3, 30, 20);
        GameObject go2 = gui.Find("GO screen 2").gameObject;
        Button(gui, "HolderPause/Pause", 0, 0, 0, 1.5f, 1.5f);
        // The pause and coins holders are placed at z -8, in front of the -5 boards.
        gui.Find("HolderPause").localPosition = new Vector3(0, 0, -8);
        gui.Find("HolderCoinsBar").localPosition = new Vector3(0, 0, -8);
        Button(gui, "HolderCoinsBar/CoinsBar", 0, 0, 0, 3, 1).transform.Find("coins partikli 1");
        gui.Find("CoinsGamePlayText");

        Transform pause = gui.Find("HolderPauseScreen");
        pause.localPosition = new Vector3(0, 0, -5);
        Button(pause, "PauseScreen/HoleButtonsMenu_Pause", -4, -3).transform.Find("Menu_Pause");
        Button(pause, "PauseScreen/HoleButtonsPlay_Pause", 0, -3).transform.Find("Play_Pause");
        Button(pause, "PauseScreen/HoleButtonsRestart_Pause", 4, -3).transform.Find("Restart_Pause");
        pause.Find("PauseScreen/PauseLevelText");

        Transform failed = gui.Find("HolderFailed");
        failed.localPosition = new Vector3(0, 0, -5);
        // Each clip gets a length of 0.5 through Clip.
        Clip(Button(failed, "FailedBoard/HoleButtonsMenu_Failed", -3, -3).transform.Find("Menu_Failed"), "ClickMenu");
        Clip(Button(failed, "FailedBoard/HoleButtonsRestart_Failed", 3, -3).transform.Find("Restart_Failed"), "ClickRestart");
        failed.Find("FailedBoard/FailedLevelText");

        Transform win = gui.Find("HolderCompleted_Win");
        win.localPosition = new Vector3(0, 0, -5);
        win.Find("BoardCompleted/Level Completed Text/NumberText/NumberShadow");
        win.Find("BoardCompleted/Level Completed Text/CompletedText/CompletedTextShadow");
        win.Find("BoardCompleted/Level Completed Text/LevelText/LevelShadow");
        foreach (string b in new[] { "Menu", "Next", "Restart" })
        {
            // Win-board buttons: Menu at x -4, Restart at 0, Next at 4, all at y -3.
            GameObject hole = Button(win, "BoardCompleted/HoleButtons" + b + "_Win", b == "Menu" ? -4 : b == "Next" ? 4 : 0, -3);
            // The win buttons start untappable with grey sprites; the session watches the Next
            // collider to know the win board is ready.
            hole.GetComponent<Collider>().enabled = false;
            hole.transform.Find(b + "_Win").GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
            Clip(hole.transform.Find(b + "_Win"), "Click" + b);
        }
        for (int s = 1; s <= 3; s++) win.Find("BoardCompleted/HolderStar" + s);
        win.Find("BoardCompleted/CompletedCoinsTextUp");
        win.Find("BoardCompleted/CompletedCoinsTextUp2");
        gui.Find("HolderShine_Win");

        Transform rate = gui.Find("RateHolder");
        // Every rate dialog shares this path prefix under RateHolder.
        string table = "RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/";
        Button(rate, table + "RateThisApp/RateButtonNO", -3, -3, -1);
        Button(rate, table + "RateThisApp/RateButtonYES", 3, -3, -1);
        Button(rate, table + "AdColonyClip/WatchButtonNO", -3, -3, -1);
        Button(rate, table + "AdColonyClip/WatchButtonYES", 3, -3, -1);
        Button(rate, table + "FacebookLike/LikeBananaIsland_button", -3, 0, -1).transform.Find("Disabled").GetComponent<Renderer>().enabled = false;
        Button(rate, table + "FacebookLike/LikeZenvirix_button", 3, 0, -1).transform.Find("Disabled").GetComponent<Renderer>().enabled = false;
        Button(rate, table + "FacebookLike/FacebookLikeExit", 5, 3, -1, 1, 1);
        rate.Find(table + "FacebookLike/TotalCoinsBar/TotalCoinsText/TotalCoinsTextsenka");
        // The second rate text, the not-available text and the like page all start hidden.
        rate.Find(table + "RateThisApp/RateText2").gameObject.SetActive(false);
        rate.Find(table + "AdColonyClip/Text_NotAvailable").gameObject.SetActive(false);
        rate.Find(table + "FacebookLike").gameObject.SetActive(false);

        Transform unlocked = gm.transform.Find("WORLD UNLOCKED TURBO HOLDER");
        for (int w = 1; w <= StagesParser.totalSets; w++)
        {
            // Every world's picture and number under the unlock holder starts hidden, and then the
            // holder itself is hidden.
            unlocked.Find("WORLD UNLOCKED HOLDER/AllWorldPicturesHolder/WorldBg" + w).gameObject.SetActive(false);
            unlocked.Find("WORLD UNLOCKED HOLDER/Number Holder/WorldNumber" + w).gameObject.SetActive(false);
        }
        unlocked.gameObject.SetActive(false);

        GameObject monkey = new GameObject("Monkey") { tag = "Monkey" };
        monkey.AddComponent<Rigidbody2D>();
        monkey.AddComponent<Collider2D>();
        GameObject magnet = monkey.transform.Find("CoinMagnet").gameObject;
        // The magnet's 8 by 8 trigger area starts inactive.
        magnet.AddComponent<Collider2D>().size = new Vector2(8, 8);
        Engine.Attach<CoinMagnet>(magnet);
        magnet.SetActive(false);
        // The shield is parented to the monkey, so it moves with it.
        At("Shield", 0, 0).transform.parent = monkey.transform;
        Engine.Attach<MonkeyController2D>(monkey);

        for (int c = 0; c < 90; c++)
            Thing("Novcic", "Novcic", 2 + 0.5f * c, 0);
        Thing("Finish", "Finish", 60, 0);
        // Only the first level scene gets the tutorials: triggers at x 10 + 20t, which is 30 and
        // 50, each tied to a screen that starts inactive with its collider off.
        if (Application.loadedLevel == FirstLevel)
        {
            for (int t = 1; t <= 2; t++)
            {
                GameObject screen = Button(gui, "Tutorial" + t + "_Screen", 0, 0, -6, 30, 20);
                screen.GetComponent<Collider>().enabled = false;
                screen.SetActive(false);
                Engine.Attach<TutorialEvents>(Thing("Tutorial" + t, "Untagged", 10 + 20 * t, 0), e => e.tutorialScreen = screen);
            }
        }

        // It must share the object with Manage, since SetRandomStarsManager.GoBack reads Manage
        // through GetComponent.
        gm.AddComponent<SetRandomStarsManager>();
        Engine.Attach<Manage>(gm, m =>
        {
            m.goScreen = go;
            m.goScreen2 = go2;
            m.showPauseAnimation = new AnimationClip { name = "ShowPause" };
            m.dropPauseAnimation = new AnimationClip { name = "DropPause" };
        });
    }

    /// <summary>The button's click animation lasts half a second.</summary>
    static void Clip(Transform button, string clip) => button.GetComponent<Animation>()[clip].length = 0.5f;

    /// <summary>A 2D box in the level that the monkey runs into.</summary>
    public static GameObject Thing(string name, string tag, float x, float y)
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, 0);
        // The 2D collider is what the monkey runs into; the tag tells the kind of thing apart.
        go.AddComponent<Collider2D>();
        return go;
    }

    /// <summary>An object by its full path from a root, active or not.</summary>
    public static GameObject Get(string path)
    {
        // The path needs at least one slash: the first part is found as a root object and the rest
        // through Transform.Find, which also reaches inactive children; for example
        // "Grid1/0/HolderLevelBoard" splits into "Grid1" and "0/HolderLevelBoard".
        int slash = path.IndexOf('/');
        return GameObject.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1)).gameObject;
    }

    /// <summary>The texts that the active objects show, with their paths.</summary>
    public static string Describe()
    {
        // Texts that are empty are skipped, and line breaks become spaces, so each text prints on
        // a single line.
        return string.Join("\n", UnityEngine.Object.FindObjectsOfType<TextMesh>()
            .Where(t => t.text.Length > 0)
            .Select(t => Path(t.transform) + ": " + t.text.Replace("\n", " ")));
    }

    /// <summary>
    /// The path is built from the root down, as in _GameManager/_GUI/CoinsGamePlayText.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
