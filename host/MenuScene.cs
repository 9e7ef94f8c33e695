// Scene 0, the menu, made in code: the camera looks along +z at panels 10 units away. Each panel is a
// MenuElement whose "show" clip slides it from off the screen into view; only touchables carry
// colliders. Objects whose Start reads another's are made after it.
using UnityEngine;

/// <summary>
/// Instances live only inside the static Build. The camera and the root panel are kept in fields
/// because Root reads view, and Root, Options and NewPlayer read root. Build must set both before
/// it calls those helpers.
/// </summary>
class MenuScene
{
    /// <summary>
    /// The distance, in world units, by which each panel starts to the right of its place and each
    /// bar starts below its place.
    /// </summary>
    const float Hidden = 30;
    readonly Session session;
    readonly Assets assets;
    Camera view;
    MenuElement root;

    MenuScene(Session session, Assets assets)
    {
        this.session = session;
        this.assets = assets;
    }

    /// <summary>
    /// Session registers this builder for scene 0 and clears its lists before calling it. Each call
    /// builds the whole menu again on a fresh instance.
    /// </summary>
    public static void Build(Session session, Assets assets)
    {
        new MenuScene(session, assets).Build();
    }

    void Build()
    {
        // The camera sits at the origin, so panels and the info board at z 10 are 10 units in
        // front of it.
        var camera = Make.Node("Camera", null, 0, 0, 0);
        camera.tag = "MainCamera";
        view = camera.AddComponent<Camera>();
        // The text input sits on the camera object. NewPlayer later gives it its field and labels,
        // so the same component serves the new player panel.
        var input = camera.AddComponent<playMenuTextInput>();
        input.inputStyle.font = new Font { name = "Input", material = Make.Plain };

        new GameObject("InputManager").AddComponent<TalvemexInputManager>();
        var score = new GameObject("ScoreScript").AddComponent<ScoreScript>();
        new GameObject("FacebookMgr").AddComponent<FacebookMgr>();
        var purchases = new GameObject("PurchasesManager").AddComponent<PurchasesManager>();
        // The four product ids are handed over as plain strings in this order.
        purchases.products = new[] { "robot15k", "robot80k", "robot200k", "robot500k" };

        // The info board is made before the panels. Root later points its Shop button at the shop
        // panel, and Shop adds its coin text to the board.
        var board = InfoBoard();
        // Only the root panel is created with mainPanel set to true. All the others start as
        // non-main panels.
        root = Panel("root", true);
        var summary = Panel("summary_screen", false);
        var robots = Panel("robots", false);
        var shop = Panel("shop", false);
        var achievements = Panel("achievements", false);
        var options = Panel("options", false);
        var newPlayer = Panel("new_player", false);
        var levels = Panel("levels", false);
        var loadingPanel = Panel("loading", false);
        var facebook = Panel("facebook", false);
        var leaderboards = Panel("leaderboards", false);
        var share = Panel("share", false);

        // The targets follow the order of the labels in Root, so index 2 is the shop, which the
        // board's Shop button also uses. Summary, loading and leaderboards are not in the list, so
        // no root button opens them.
        Root(new[] { levels, robots, shop, achievements, options, facebook, share, newPlayer }, board);
        Summary(summary);
        Robots(robots);
        Shop(shop, board);
        Achievements(achievements);
        Options(options);
        NewPlayer(newPlayer, input);
        // The levels panel gets the loading panel so its level buttons can switch to it.
        Levels(levels, loadingPanel);
        Loading(loadingPanel);
        Facebook(facebook, leaderboards, score);
        Leaderboards(leaderboards);
        Share(share);
        // Every panel except root and loading gets a Back button in its top left corner. The name
        // is built from the panel name, for example "robots" gives "RobotsBack".
        foreach (var panel in new[] { summary, robots, shop, achievements, options, newPlayer, levels, facebook, leaderboards, share })
            Make.Button<MenuPrevElement>(Camel(panel.name) + "Back", panel.transform, -7.5f, 3.6f, "Back", 2.5f, 1);

        // The manager sits at z 10 like the panels. Its four sounds are children of it, and it
        // starts from the root panel.
        var manager = Make.Node("MenuManager", null, 0, 0, 10).AddComponent<MenuManager>();
        manager.initClick = Make.Sound("Click", manager.transform);
        manager.initBack = Make.Sound("Back", manager.transform);
        manager.initBlock = Make.Sound("Block", manager.transform);
        manager.initBackGround = Make.Sound("Music", manager.transform);
        manager.rootElement = root;
        // A text 18 units in front of the camera, with its renderer off and a Points component. It
        // is handed to the manager as DynamiTexts.
        var text = Make.Text("MenuText", camera.transform, new Vector3(0, 0, 18), string.Empty);
        text.renderer.enabled = false;
        text.gameObject.AddComponent<Points>();
        manager.DynamiTexts = text.gameObject;
    }

    // "summary_screen" gives "SummaryScreen".
    static string Camel(string name)
    {
        // Each piece between underscores gets its first character upper-cased. Every piece needs
        // at least one character, because w[0] is read.
        return string.Concat(System.Array.ConvertAll(name.Split('_'), w => char.ToUpper(w[0]) + w.Substring(1)));
    }

    // A panel off the screen to the right, brought into view by its "show" clip. Hiding one panel and
    // showing the next fit inside the 0.75 s that a switch locks input for.
    MenuElement Panel(string name, bool mainPanel)
    {
        // x is Hidden, y is -0.7 and z is 10, with no parent. The show clip takes x from Hidden
        // back to 0.
        var go = Make.Node(name, null, Hidden, -0.7f, 10);
        Make.Animate(go, Make.Move("show", "", 'x', Hidden, 0, 0.35f));
        var showHide = go.AddComponent<MenuShowHide>();
        showHide.animationName = "show";
        showHide.mainPanel = mainPanel;
        // Session.Screen finds this child by the name "Background" and uses its visibility to
        // decide which panels are shown. Every MenuElement object needs a child with this name.
        Make.Box("Background", go.transform, new Vector3(0, 0, 0.3f), new Vector3(18, 9.6f, 0));
        return go.AddComponent<MenuElement>();
    }

    // A bar that slides up into its panel from below the screen.
    MenuShowHide Bar(string name, Transform panel, float y, string text)
    {
        // The bar starts at y -Hidden, under the panel, and 0.1 in front of it. Its show clip
        // takes y from -Hidden to the given y in 0.5 s.
        var go = Make.Node(name, panel, -5.5f, -Hidden, -0.1f);
        Make.Animate(go, Make.Move("show", "", 'y', -Hidden, y, 0.5f));
        Make.Box("BarBackground", go.transform, Vector3.zero, new Vector3(6, 1, 0));
        Make.Text(name + "Text", go.transform, new Vector3(0, 0, -0.1f), text);
        var bar = go.AddComponent<MenuShowHide>();
        bar.animationName = "show";
        bar.mainPanel = true;
        return bar;
    }

    /// <summary>
    /// A button that switches to the given panel. next may be null, as in InfoBoard, where Root
    /// fills it in later.
    /// </summary>
    MenuNextElement Next(string name, Transform panel, float x, float y, string label, MenuElement next)
    {
        var button = Make.Button<MenuNextElement>(name, panel, x, y, label);
        button.nextElement = next;
        return button;
    }

    GameObject InfoBoard()
    {
        // The board sits at y 5 and z 10 with no parent, so it does not slide with any panel.
        var go = Make.Node("InfoBoard", null, 0, 5, 10);
        var board = go.AddComponent<InfoBoard>();
        Make.Text("CoinsCaption", go.transform, new Vector3(-8, 0, 0), "Batteries:");
        board.CoinsText = Make.Text("Coins", go.transform, new Vector3(-6.2f, 0, 0), "0");
        Make.Text("PointsCaption", go.transform, new Vector3(-4, 0, 0), "Best:");
        board.PoinstText = Make.Text("BestPoints", go.transform, new Vector3(-2.5f, 0, 0), "0");
        board.RoboInfoText = Make.Text("RobotInfo", go.transform, new Vector3(1, 0, 0), string.Empty);
        board.RoboInfoCost = Make.Text("RobotPrice", go.transform, new Vector3(3, 0, 0), string.Empty);
        board.Background = Make.Box("BuyBackground", go.transform, new Vector3(2, 0, 0.1f), new Vector3(4, 1, 0)).renderer;
        // Root reaches the Shop button as child 0 of this node, which it finds by the name
        // "Buttons". A new child placed before the Shop button would receive the shop target
        // instead.
        var buttons = Make.Node("Buttons", go.transform, 0, 0, 0);
        Next("BoardShop", buttons.transform, 7.5f, 0, "Shop", null);
        return go;
    }

    void Root(MenuElement[] targets, GameObject board)
    {
        // The labels pair with targets by index. The loop reads labels[i] for each target, so
        // targets must not outnumber labels.
        string[] labels = { "Play", "Robots", "Shop", "Achievements", "Options", "Facebook", "Share", "New Player" };
        for (int i = 0; i < targets.Length; i++)
            Next(labels[i].Replace(" ", "") + "Button", root.transform, -6 + 4 * (i % 4), 2.5f - 2 * (i / 4), labels[i], targets[i]);
        board.transform.FindChild("Buttons").GetChild(0).GetComponent<MenuNextElement>().nextElement = targets[2];

        var hideBar = Make.Button<MenuButtonHideBar>("HideBarButton", root.transform, -6, -1.5f, "Bar");
        // The side bar slides up to y -3.3 and the swipe bar to y -4.4, below the row of bar and
        // switch buttons at y -1.5.
        hideBar.bar = Bar("SideBar", root.transform, -3.3f, "Side bar");
        hideBar.activeMesh = Mark("HideBarMark", hideBar.transform, false);
        var toggle = Make.Button<MenuButtonSwitch>("SwitchButton", root.transform, -2, -1.5f, "Switch");
        toggle.remainMarked = true;
        toggle.activeMesh = Mark("SwitchMark", toggle.transform, false);
        root.gameObject.AddComponent<MenuSwipeBar>().bar = Bar("SwipeBar", root.transform, -4.4f, "Swipe bar");

        var title = Make.Node("Title", root.transform, 0, 3.9f, 0);
        // The label object has no parent. It reads the Title node through Label and the camera
        // through worldCamera, so view must already be set.
        var label = Make.Node("TitleLabel", null, 0, 0, 0).AddComponent<StaticTextMenuGUI>();
        label.Label = title;
        label.worldCamera = view;
        label.textStr = "Run, robot, run!";
        label.largeFont = label.smallFont = new Font { name = "Title", material = Make.Plain };
    }

    // An indicator the screen lists when it is seen.
    MeshRenderer Mark(string name, Transform parent, bool shown, float x = 1.2f, float y = 0.4f)
    {
        // A 0.3 by 0.3 box placed 0.2 in front of its parent at the given offset. Adding it to
        // session.Marks makes Screen list it whenever it renders, along with the button under it.
        var mark = Make.Box(name, parent, new Vector3(x, y, -0.2f), new Vector3(0.3f, 0.3f, 0));
        mark.renderer.enabled = shown;
        session.Marks.Add(mark);
        return mark.GetComponent<MeshRenderer>();
    }

    void Summary(MenuElement panel)
    {
        // The summary's point and battery values sit one unit above and below the panel centre,
        // each to the right of its caption.
        var summary = panel.gameObject.AddComponent<SummaryScreenMgr>();
        Make.Text("SummaryCaption", panel.transform, new Vector3(-2, 1, -0.1f), "Points:");
        summary.PointsLabel = Make.Text("SummaryPoints", panel.transform, new Vector3(1, 1, -0.1f), "0");
        Make.Text("SummaryCoinsCaption", panel.transform, new Vector3(-2, -1, -0.1f), "Batteries:");
        summary.CoinsLabel = Make.Text("SummaryCoins", panel.transform, new Vector3(1, -1, -0.1f), "0");
    }

    void Robots(MenuElement panel)
    {
        var go = Make.Node("RobotChoice", panel.transform, 0, 0, 0);
        var character = Make.Node("Character", go.transform, 0, 0.5f, -0.5f);
        var effect = Make.Particles("Puff", go.transform, 0, 0.5f, -0.5f, false);
        var name = Make.Text("RobotName", go.transform, new Vector3(0, -2, -0.1f), string.Empty);
        // One dot per robot asset, spaced 0.5 apart from x -1.25. Six robots would span -1.25 to
        // 1.25.
        var dots = new MeshRenderer[assets.Robots.Length];
        for (int i = 0; i < dots.Length; i++)
            dots[i] = Mark("Dot" + i, go.transform, false, -1.25f + 0.5f * i, -2.8f);
        var characters = go.AddComponent<MenuCharacters>();
        characters.Characters = assets.Robots;
        characters.CharactersPrice = new[] { 0, 5000, 10000, 20000, 40000, -1 };
        characters.RoboNameText = name;
        characters.Dots = dots;
        characters.CharacterParent = character.transform;
        characters.PuffEffect = effect;
        // Two marks shown from the start, above the left and right of the robot, handed to the
        // chooser as its motor and jetPack objects.
        characters.motor = Mark("AquaGearModel", go.transform, true, -1.5f, 1.5f).gameObject;
        characters.jetPack = Mark("JetPackModel", go.transform, true, 1.5f, 1.5f).gameObject;
        // Builds the two arrows. EAT_FORWARD gives ">" at x 4, and the other gives "<" at x -4.
        // Each arrow has a glow mark 0.9 above it that is shown from the start.
        foreach (var arrow in new[] { ChangeDirection.EAT_FORWARD, ChangeDirection.EAT_BACKWARD })
        {
            bool next = arrow == ChangeDirection.EAT_FORWARD;
            var button = Make.Button<CharacterChangeButton>(next ? "NextRobot" : "PreviousRobot", go.transform, next ? 4 : -4, 0.5f, next ? ">" : "<", 1.5f, 1.5f);
            button.type = arrow;
            button.Glow = Mark(next ? "NextGlow" : "PreviousGlow", button.transform, true, 0, 0.9f).gameObject;
        }
        Make.Button<BuyRoboButton>("BuyRobo", panel.transform, -6, -3.6f, "Buy");
        for (int level = 1; level <= 3; level++)
            Make.Button<Play>("Play" + level, panel.transform, -1 + 3.2f * level, -3.6f, "Play " + level).LevelIndex = level;
    }

    void Shop(MenuElement panel, GameObject board)
    {
        // The shop's coin text is added to the info board, so the board can show coins inside the
        // shop as well.
        board.GetComponent<InfoBoard>().ShopCoinsText = Make.Text("ShopCoins", panel.transform, new Vector3(0, 4, -0.1f), "0");
        var window = Make.Node("ShopList", panel.transform, 0, 0, 0);
        // The s0 clip scrolls the list from y 0 to 10 and s1 from 10 to 20, while s2 holds it at
        // 20. With rows 2.5 apart, each 10-unit step moves four rows. The scroll buttons get the
        // same three names in this order.
        var list = Make.Animate(window, Make.Move("s0", "", 'y', 0, 10, 0.5f), Make.Move("s1", "", 'y', 10, 20, 0.5f), Make.Move("s2", "", 'y', 20, 20, 0.5f));
        var target = window.AddComponent<ScrollAnimTarget>();
        target.currentAnimationName = "s0";
        var manager = panel.gameObject.AddComponent<ShopManager>();
        // The arguments are row, name, type, maximum level and cost. Immortal and the coin packs
        // have a maximum level of 0, so they get no level markers.
        manager.AquaGear = Item(window, 0, "AquaGear", EItemType.EIT_AQUAGEAR, 1, 5000);
        manager.JetPack = Item(window, 1, "JetPack", EItemType.EIT_JETPACK, 1, 10000);
        manager.Immortal = Item(window, 2, "Immortal", EItemType.EIT_IMMORTAL, 0, 1000);
        manager.BonusLevel = Item(window, 3, "BonusTime", EItemType.EIT_BONUSLEVEL, 5, 2000);
        manager.Multiplier = Item(window, 4, "Multiplier", EItemType.EIT_MULTIPLIER, 5, 2000);
        manager.Energy = Item(window, 5, "Energy", EItemType.EIT_ENERGY, 5, 2000);
        manager.Coinpack1 = Item(window, 6, "CoinPack1", EItemType.EIT_COINPACK_1, 0, 0);
        manager.CoinPack2 = Item(window, 7, "CoinPack2", EItemType.EIT_COINPACK_2, 0, 0);
        manager.CoinPack3 = Item(window, 8, "CoinPack3", EItemType.EIT_COINPACK_3, 0, 0);
        manager.CoinPack4 = Item(window, 9, "CoinPack4", EItemType.EIT_COINPACK_4, 0, 0);
        foreach (var forward in new[] { true, false })
        {
            var scroll = Make.Button<ItemShopScrollButton>(forward ? "ShopScrollForward" : "ShopScrollBackward", panel.transform, 8, forward ? -3 : 2, forward ? "v" : "^", 1.2f, 1.2f);
            scroll.type = forward ? EAnimsType.EAT_FORWARD : EAnimsType.EAT_BACKWARD;
            scroll.animDataHolder = target;
            scroll.target = list;
            scroll.animNames = new[] { "s0", "s1", "s2" };
        }
        var tiers = new UpgradeUse[3];
        // The Use and Buy buttons of a tier share one place at x 5 and y 3.5 - 2 * tier, that is
        // 1.5, -0.5 and -2.5. The Use button starts hidden, and the Buy button holds it in
        // useButton.
        for (int tier = 1; tier <= 3; tier++)
        {
            var use = Make.Button<UpgradeUse>("Tier" + tier + "Use", panel.transform, 5, 3.5f - 2 * tier, "Use tier " + tier);
            use.itemType = EItemType.EIT_ENERGY;
            use.itemLevel = (EItemUpgrade)tier;
            use.activeMaterial = session.Active;
            use.UnactiveMaterial = session.Inactive;
            use.gameObject.SetActive(false);
            // Registering the Use button in session.Materials makes Screen print which material it
            // shows.
            session.Materials.Add(use.gameObject);
            tiers[tier - 1] = use;
            var buy = Make.Button<UpgradeBuy>("Tier" + tier + "Buy", panel.transform, 5, 3.5f - 2 * tier, "Buy tier " + tier);
            buy.itemType = EItemType.EIT_ENERGY;
            buy.itemLevel = (EItemUpgrade)tier;
            // The cost doubles with each tier: 500 * 2^tier gives 1000, 2000 and 4000.
            buy.cost = 500 * (1 << tier);
            buy.useButton = use.gameObject;
        }
        // After all three exist, each Use button gets the other two tiers' buttons. The lambda
        // compares against the current loop value, so each Use button's own entry is left out.
        foreach (var use in tiers)
            use.otherTierButton = System.Array.FindAll(tiers, t => t != use);
    }

    // A shop row: the item, its active bar, price, level counter and level markers.
    ItemController Item(GameObject list, int row, string name, EItemType type, int maxLevel, int cost)
    {
        // The row button is 7 by 1.8 at x -3, and rows go down 2.5 apart from y 3. Row 9 sits at y
        // -19.5, which is why the list scrolls up by as much as 20.
        var item = Make.Button<ItemController>(name, list.transform, -3, 3 - 2.5f * row, name, 7, 1.8f);
        item.itemType = type;
        item.ItemMaxLevel = maxLevel;
        item.Cost = cost;
        Mark("shop_active_bar", item.transform, true, -3.2f, 0);
        Make.Text("InfoPrice", item.transform, new Vector3(2.5f, 0.4f, -0.15f), string.Empty);
        item.CounterText = Make.Text(name + "Level", item.transform, new Vector3(2.5f, -0.4f, -0.15f), "0");
        // One marker per level, 0.4 apart from x -1 and hidden at first. A maximum level of 0
        // gives an empty array.
        item.Markers = new Renderer[maxLevel];
        for (int i = 0; i < maxLevel; i++)
            item.Markers[i] = Mark(name + "Marker" + (i + 1), item.transform, false, -1 + 0.4f * i, -0.6f);
        return item;
    }

    void Achievements(MenuElement panel)
    {
        var menu = panel.gameObject.AddComponent<MenuAchivments>();
        menu.Localmaterial = new Material("Local");
        menu.GlobalMaterial = new Material("Global");
        menu.Achivments = new Transform[30];
        // The content moves along the z of a frame turned so that its z points up the screen.
        var frame = Make.Node("AchievementFrame", panel.transform, 0, 0, -0.1f);
        // Turning the frame -90 degrees about x makes its local z run up the screen. Rows are
        // placed from z 3.5 down to -25.5, and each row is turned back by +90 to face the camera.
        frame.transform.localRotation = Quaternion.AngleAxis(-90, Vector3.right);
        var content = Make.Node("AchievementContent", frame.transform, 0, 0, 0);
        for (int i = 0; i < 30; i++)
        {
            var row = Make.Box("Achievement" + (i + 1), content.transform, new Vector3(-1, 0, 3.5f - i), new Vector3(12, 0.9f, 0));
            row.transform.localRotation = Quaternion.AngleAxis(90, Vector3.right);
            Make.Text("InfoText", row.transform, new Vector3(-1, 0, -0.1f), string.Empty);
            Mark("AchivmentMark", row.transform, false, -5.5f, 0);
            Make.Text("CountText", row.transform, new Vector3(5, 0, -0.1f), string.Empty);
            menu.Achivments[i] = row.transform;
        }
        // The scroll bar starts at z 3.5, the top of its range.
        var scrollBar = Make.Box("AchievementScrollBar", frame.transform, new Vector3(6.5f, 0, 3.5f), new Vector3(0.3f, 0.3f, 1));
        // An invisible touch area, 12 by 7.8 and with no label, over the rows. Swiping it moves
        // the content and the bar within the offsets set below.
        var swipe = Make.Button<MenuSwipeContent>("AchievementList", panel.transform, -0.5f, -0.8f, null, 12, 7.8f);
        swipe.renderer.enabled = false;
        swipe.SwipeTransform = content.transform;
        swipe.BarTransform = scrollBar.transform;
        swipe.minOffset = 0;
        swipe.maxOffset = 21;
        swipe.barMinOffset = -4;
        swipe.barMaxOffset = 3.5f;
        // The fill maps the bar's z range of -4 to 3.5 onto 0 to 1. For example, z 3.5 gives 7.5 /
        // 7.5 = 100%, and z -0.25 gives 50%.
        session.Meters.Add(new Session.Meter(scrollBar, () => (scrollBar.transform.localPosition.z + 4) / 7.5f));
    }

    void Options(MenuElement panel)
    {
        // true builds the music row at y 2.5 and false builds the sound row at y 0.5.
        foreach (var music in new[] { true, false })
        {
            float y = music ? 2.5f : 0.5f;
            Make.Text((music ? "Music" : "Sound") + "Caption", panel.transform, new Vector3(-6, y, -0.1f), music ? "Music" : "Sound");
            var bar = Make.Bar(music ? "MusicBar" : "SoundBar", panel.transform, new Vector3(0, y, 0), 8, 1);
            // The collider matches the 8 by 1 bar so that touches on the bar reach the volume
            // component.
            bar.AddComponent<BoxCollider>().size = new Vector3(8, 1, 0.2f);
            var volume = bar.AddComponent<soundBar>();
            volume.type = music ? ESoundBarType.EST_BGS : ESoundBarType.EST_SFX;
            volume.metter = Make.Bar(music ? "MusicMeter" : "SoundMeter", bar.transform, new Vector3(0, 0, -0.1f), 8, 0.6f);
            var meter = volume.metter;
            // The meter is captured per iteration, so each Meter reads its own bar, measured
            // against the full width of 8.
            session.Meters.Add(new Session.Meter(meter, () => Make.Fill(meter, 8)));
        }
        var mute = Make.Button<MuteSound>("Mute", panel.transform, -5, -1.5f, "Mute");
        mute.OnMaterial = new Material("SoundOn");
        mute.OffMaterial = new Material("SoundOff");
        session.Materials.Add(mute.gameObject);
        // Both device buttons share this one marker, which is shown from the start.
        var marker = Mark("DeviceMarker", panel.transform, true, 0, -2.2f);
        foreach (var mode in new[] { EDeviceMode.EDM_HUD, EDeviceMode.EDM_ACC })
        {
            var device = Make.Button<deviceSelector>(mode == EDeviceMode.EDM_HUD ? "DeviceHud" : "DeviceAccelerometer", panel.transform, mode == EDeviceMode.EDM_HUD ? -1 : 3, -1.5f, mode == EDeviceMode.EDM_HUD ? "Touch" : "Tilt");
            device.deviceType = mode;
            device.marker = marker.gameObject;
        }
        // After a reset, the menu goes back to the root panel.
        Make.Button<reset>("Reset", panel.transform, 6, -3.5f, "Reset").returnElement = root;
    }

    void NewPlayer(MenuElement panel, playMenuTextInput input)
    {
        Make.Text("NameCaption", panel.transform, new Vector3(-5, 2, -0.1f), "Your name:");
        input.newGameTextField = Make.Node("NameField", panel.transform, 0, 2, 0);
        input.PlayerNameLabel = Make.Text("PlayerName", panel.transform, new Vector3(0, 0.5f, -0.1f), string.Empty);
        input.PlayerPointsLabel = Make.Text("PlayerPoints", panel.transform, new Vector3(0, -0.5f, -0.1f), string.Empty);
        input.CoinsInfoLabel = new[] { Make.Text("PlayerCoins", panel.transform, new Vector3(0, -1.5f, -0.1f), string.Empty) };
        // Saving a name returns to the root panel.
        Make.Button<SaveNewPlayer>("SaveName", panel.transform, 5, -3.5f, "Save").NextMenuElement = root;
    }

    void Levels(MenuElement panel, MenuElement loadingPanel)
    {
        for (int level = 1; level <= 3; level++)
        {
            // For levels 1 to 3, x is -6 + 5 * level, giving -1, 4 and 9. Level 2 reads its unlock
            // state under "Level2unLocked".
            var button = Make.Button<runLevel>("Level" + level, panel.transform, -6 + 5 * level, 0, "Level " + level);
            button.levelName = "level" + level;
            button.levelNumber = level;
            button.unlockingParamName = "Level" + level + "unLocked";
            button.loadingElem = loadingPanel;
            // Level 1 has no lock mark. Levels 2 and 3 get one shown 1.2 below their button.
            if (level > 1)
                button.lockElem = Mark("Level" + level + "Lock", panel.transform, true, -6 + 5 * level, -1.2f).gameObject;
        }
    }

    void Loading(MenuElement panel)
    {
        Make.Text("LoadingText", panel.transform, new Vector3(0, 0, -0.1f), "Loading...");
        Make.Box("LoadingIcon", panel.transform, new Vector3(0, -1.5f, -0.1f), new Vector3(1, 1, 0)).AddComponent<loading>();
    }

    void Facebook(MenuElement panel, MenuElement leaderboards, ScoreScript score)
    {
        // The login button gets the ScoreScript made in Build.
        Make.Button<Login>("FacebookLogin", panel.transform, -3, 0, "Log in").score = score;
        Next("LeaderboardsButton", panel.transform, 3, 0, "Scores", leaderboards);
    }

    void Leaderboards(MenuElement panel)
    {
        var board = panel.gameObject.AddComponent<Leaderboards>();
        // Ten rows, going down 0.75 at a time from y 3 to -3.75, with names on the left and points
        // on the right.
        board.users = new TextMesh[10];
        board.points = new TextMesh[10];
        for (int i = 0; i < 10; i++)
        {
            board.users[i] = Make.Text("User" + (i + 1), panel.transform, new Vector3(-2, 3 - 0.75f * i, -0.1f), string.Empty);
            board.points[i] = Make.Text("Score" + (i + 1), panel.transform, new Vector3(3, 3 - 0.75f * i, -0.1f), string.Empty);
        }
    }

    void Share(MenuElement panel)
    {
        Make.Button<TweeterShare>("Tweet", panel.transform, -5, 0, "Tweet");
        Make.Button<twitterShare>("TweetAgain", panel.transform, 0, 0, "Tweet again");
        Make.Button<fbShare>("FacebookShare", panel.transform, 5, 0, "Share");
    }
}
