// The game's scenes, Main, LevelSelect and WordGame, built as the Unity scenes would hold them: each script
// with the fields it reads, each button wired to the public method it calls. The game's data files (levels,
// translations) become TextAssets. The game events that no script listens to yet are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.Load while building is set, so no Awake or OnEnable runs until
/// the whole scene and every field set below are in place. Objects are then woken in the order they
/// are made here.
/// </summary>
public static class Scenes
{
    // The built-in test layout has the longest word list (8 words) and the longest word (TRANSPORTATION).
    const int MostWords = 8, LongestWord = 14;
    /// <summary>
    /// Each character becomes one sprite named by that character alone. Player.Show prints a goal
    /// slot's letter as the first character of its sprite's name, so every entry here has to stay a
    /// single character.
    /// </summary>
    const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZÁÉŐÚŰÍÜÖÓÑ";
    /// <summary>
    /// Each name is read as Translations/Strings_&lt;name&gt;.xml under the program's folder, in
    /// this order, every time a scene is built. A missing file makes File.ReadAllText throw in the
    /// middle of the build.
    /// </summary>
    static readonly string[] Languages = { "English", "Hungarian", "German", "Spanish", "Portuguese" };

    // The texts that LocalizationAssistant replaces, named by their labels.
    static readonly List<GameObject> labelled = new List<GameObject>();

    /// <summary>
    /// Must run before the first scene command, because Engine.Load only logs an error for a scene
    /// name it does not know. Engine.Boot leaves the registered builders in place, so registering
    /// once before booting is enough.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Main", MainScene);
        Engine.RegisterScene("LevelSelect", LevelSelectScene);
        Engine.RegisterScene("WordGame", WordGameScene);
    }

    /// <summary>
    /// The Main panel starts shown and the consent panel hidden. MainScreenManager.ShowPanel
    /// switches between them by the object names Main and EUconsent, so those names must match the
    /// panels array.
    /// </summary>
    static void MainScene()
    {
        var localization = EveryScene();
        var screen = Make("MainScreen");
        var main = Make("Main", screen.transform);
        // The lambda reads GameModel.Instance only when Quit is clicked. While this builder runs,
        // no script has been woken yet.
        MakeButton("Quit", main.transform, () => GameModel.Instance.QuitGame());
        var consent = Panel("EUconsent", screen.transform, "ConsentText");
        screen.AddComponent<MainScreenManager>().panels = new[] { main, consent };
        var control = screen.AddComponent<EuConsentControl>();
        control.theMenu = consent;
        MakeButton("Accept", consent.transform, control.Accept);
        MakeButton("Details", consent.transform, control.Details);
        // Copied last, after every translated label of this scene, including the ones EveryScene
        // made for the shop panels. A translated label made after this line would not reach
        // LocalizationAssistant; the same holds for the other two builders.
        localization.objects = labelled.ToArray();
    }

    static void LevelSelectScene()
    {
        var localization = EveryScene();
        var screen = Make("LevelSelect");
        var manager = screen.AddComponent<LevelSelectManager>();
        manager.categoryListContainer = Make("Categories", screen.transform);
        var animals = Category("Animals", manager.categoryListContainer.transform, null, 0);
        var food = Category("Food", manager.categoryListContainer.transform, animals, 2);
        // LevelList starts inactive, so Engine.Load, which wakes only objects active in the
        // hierarchy, does not wake the LevelListItem scripts made under it.
        var list = Make("LevelList", screen.transform, false);
        manager.levelList = list.AddComponent<ScrollRect>();
        manager.levelListContainer = Make("Content", list.transform);
        manager.levelListTransform = manager.levelListContainer.AddComponent<RectTransform>();
        // One row is made for each level of the larger category. With 5 Animals files and 3 Food
        // files, the rows are Level1Item to Level5Item, numbered from 1.
        for (int i = 0; i < Math.Max(animals.levels.Length, food.levels.Length); i++)
        {
            var item = Make("Level" + (i + 1) + "Item", manager.levelListContainer.transform).AddComponent<LevelListItem>();
            // The row's button gets no listener here, because MakeButton adds none for null.
            item.button = MakeButton("Level" + (i + 1), item.transform, null);
            item.nam = Label("Level" + (i + 1) + "Number", item.transform);
            item.design = Label("Level" + (i + 1) + "Design", item.transform);
            item.completed = Label("Level" + (i + 1) + "Time", item.transform);
        }
        // The row prefab sits under its own inactive Prefabs root, so Load wakes neither it nor
        // anything added to it.
        manager.levelListItemPrefab = Make("LevelListItem", Make("Prefabs", null, false).transform);
        manager.levelListItemPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(0, 100);
        manager.title = Label("SelectCategoryTitle", screen.transform, true);
        manager.weeklyPublicRank = Label("WeeklyRank", screen.transform);
        manager.fadePanelAnim = Make("FadePanel").AddComponent<Animator>();
        MakeButton("Back", screen.transform, manager.Back);
        MakeButton("Leaderboard", screen.transform, manager.Leaderboard);
        localization.objects = labelled.ToArray();
    }

    static CategoryDisplay Category(string name, Transform parent, CategoryDisplay unlockedBy, int unlockCount)
    {
        var category = Make(name + "Category", parent).AddComponent<CategoryDisplay>();
        category.categoryName = name;
        // Directory.GetFiles throws if the folder is missing. Ordering by path length first, then
        // by text, sorts numbered files naturally within one folder: Level2.txt comes before
        // Level10.txt, whereas plain ordinal order would put Level10.txt first.
        category.levels = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Levels", name))
            .OrderBy(f => f.Length).ThenBy(f => f).Select(Asset).ToArray();
        category.wordLengthSpec = "3-6";
        category.unlockCategory = unlockedBy;
        category.unlockCount = unlockCount;
        category.puzzleCount = Label(name + "Count", category.transform);
        category.wordLength = Label(name + "WordLength", category.transform);
        category.lockedNotification = Label(name + "Locked", category.transform);
        // The category's own button and its icon both start inactive and are listed in
        // unlockedContent. The button gets no listener here.
        var open = MakeButton(name, category.transform, null).gameObject;
        open.SetActive(false);
        var icon = Make(name + "Icon", category.transform, false);
        category.puzzleIconHolder = icon.AddComponent<Image>();
        // The sprite is blank and carries only the category's name.
        category.puzzleIconHolder.sprite = new Sprite { name = name };
        category.unlockedContent = new[] { open, icon };
        return category;
    }

    static void WordGameScene()
    {
        var localization = EveryScene();
        // DotBoardModel gets its own root object, made before Board, so it is woken before the
        // manager. Player.Show finds it with FindObjectOfType.
        Make("DotBoardModel").AddComponent<DotBoardModel>();
        var board = Make("Board");
        var manager = board.AddComponent<DotBoardManager>();
        // These events and the ones below are printed so a run's output shows when each fires.
        manager.onPuzzleStarted += (name, words) => Console.WriteLine("event: puzzle started: " + name + " " + words);
        manager.onNoWordFound += () => Console.WriteLine("event: no word found");
        manager.onHintReady += () => Console.WriteLine("event: hint ready");
        board.AddComponent<GameInputHandler>().onSelectionChanged += word => Console.WriteLine("event: selection changed: " + word);
        manager.boardContainer = Make("BoardContainer");

        // The prefabs hang under an inactive root, and Load wakes only objects active in the
        // hierarchy. The DotBehavior on the Dot prefab is therefore never woken as a prefab.
        var prefabs = Make("Prefabs", null, false).transform;
        manager.dotWrapperPrefab = Make("DotWrapper", prefabs);
        manager.dotTypePrefab = Make("Dot", prefabs);
        manager.dotTypePrefab.AddComponent<SpriteRenderer>();
        manager.dotTypePrefab.AddComponent<Animator>();
        manager.dotTypePrefab.AddComponent<CircleCollider2D>().radius = 1.2f;
        manager.dotTypePrefab.AddComponent<DotBehavior>();
        Make("Letter", manager.dotTypePrefab.transform).AddComponent<SpriteRenderer>();
        manager.connectLinePrefab = Make("ConnectLine", prefabs);
        manager.connectLinePrefab.AddComponent<LineRenderer>();
        manager.downIndicatorPrefab = Make("DownIndicator", prefabs);

        // Blank placeholder sprites, named by their letter.
        manager.letterSprites = Letters.Select(c => new Sprite { name = c.ToString() }).ToArray();
        // Eight goal words of 14 slots each cover the largest built-in layout. Player.Show lists
        // only the words and slots that are active.
        manager.wordContainers = new GoalWord[MostWords];
        for (int w = 0; w < MostWords; w++)
        {
            var goal = Make("GoalWord" + (w + 1));
            goal.AddComponent<Animator>();
            goal.AddComponent<ParticleSystem>();
            manager.wordContainers[w] = goal.AddComponent<GoalWord>();
            // Every GoalWord is handed the manager's own array, not a copy.
            manager.wordContainers[w].letterSprites = manager.letterSprites;
            manager.wordContainers[w].letterContainers = new GameObject[LongestWord];
            for (int i = 0; i < LongestWord; i++)
            {
                var slot = manager.wordContainers[w].letterContainers[i] = Make("Slot", goal.transform);
                // Slot i sits i units to the right of its word's origin.
                slot.transform.localPosition = new Vector3(i, 0);
                // The child has to be named Letter, because Player.Show picks the slot's
                // SpriteRenderer by that name.
                Make("Letter", slot.transform).AddComponent<SpriteRenderer>();
            }
        }
        var buttons = Make("Buttons").transform;
        MakeButton("Hint", buttons, manager.ShowHint);
        MakeButton("HintMulti", buttons, manager.ShowHintMulti);
        MakeButton("Undo", buttons, manager.Undo);
        MakeButton("Restart", buttons, manager.Restart);
        // Next gets a second listener, added after NextPuzzle. AnalyticsAndAdsAssistant.main is
        // read when the button is clicked, not while the scene is built.
        MakeButton("Next", buttons, manager.NextPuzzle).onClick.AddListener(() => AnalyticsAndAdsAssistant.main.MaybeShowAd());
        localization.objects = labelled.ToArray();
    }

    /// <summary>What every scene holds, in this order: the model, translations, sound, analytics and ads, the
    /// games service and the hint shop.</summary>
    static LocalizationAssistant EveryScene()
    {
        // Clearing here drops the labels of the scene built before. The calling builder copies the
        // list into localization.objects once it has made all of its own labels.
        labelled.Clear();
        // Made first, so among the objects of a new scene the GameModel is woken before every
        // other script.
        var model = Make("GameModel").AddComponent<GameModel>();
        model.puzzleList = new TextAsset[0];
        // The hint count is read when the event fires, through GameModel.Instance.
        model.onHintChanged += () => Console.WriteLine("event: hints changed: " + GameModel.Instance.Hints);
        model.onBoardWon += () => Console.WriteLine("event: board won");
        model.onPurchaseMade += () => Console.WriteLine("event: purchase made");

        var localization = Make("LocalizationAssistant").AddComponent<LocalizationAssistant>();
        localization.translations = Languages
            .Select(l => Asset(Path.Combine(AppContext.BaseDirectory, "Translations", "Strings_" + l + ".xml"))).ToArray();

        var audio = Make("AudioAssistant");
        // Three AudioSources are on the object before AudioAssistant is added to it.
        for (int i = 0; i < 3; i++) audio.AddComponent<AudioSource>();
        var sounds = audio.AddComponent<AudioAssistant>();
        sounds.clack = Clips("clack");
        sounds.click = Clips("click");
        sounds.removed = Clips("removed");
        sounds.select = Clips("select");
        sounds.win = Clips("win");
        sounds.wrong = Clips("wrong");
        sounds.opponentWord = Clips("opponentWord");

        var analytics = Make("AnalyticsAndAdsAssistant");
        // The analytics component sits on the same object and is handed directly to the
        // assistant's anal field.
        analytics.AddComponent<AnalyticsAndAdsAssistant>().anal = analytics.AddComponent<GoogleAnalyticsV3>();
        Make("PlayGamesAssistant").AddComponent<PlayGamesAssistant>();

        var shop = Make("PurchaseManager");
        var purchases = shop.AddComponent<PurchaseManager>();
        // Each panel starts hidden and holds one translated label, so its text joins labelled.
        purchases.iapError = Panel("IapError", shop.transform, "IapErrorText");
        purchases.adError = Panel("AdError", shop.transform, "AdErrorText");
        purchases.thanks = Panel("Thanks", shop.transform, "ThanksText");
        MakeButton("Buy100", shop.transform, purchases.Buy100Hints);
        MakeButton("Buy250", shop.transform, purchases.Buy250Hints);
        MakeButton("Buy500", shop.transform, purchases.Buy500Hints);
        MakeButton("Buy1000", shop.transform, purchases.Buy1000Hints);
        MakeButton("WatchAd", shop.transform, purchases.WatchAd);
        MakeButton("Restore", shop.transform, purchases.RestorePurchases);
        return localization;
    }

    /// <summary>
    /// A null parent makes a root object. Boot, Load and Shutdown destroy whole trees starting from
    /// roots, so children go with their root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>A panel, hidden at first, with its translated text.</summary>
    static GameObject Panel(string name, Transform parent, string label)
    {
        var panel = Make(name, parent, false);
        Label(label, panel.transform, true);
        return panel;
    }

    static Text Label(string name, Transform parent, bool translated = false)
    {
        var text = Make(name, parent).AddComponent<Text>();
        // Only labels made with translated set join labelled and are passed to
        // LocalizationAssistant.
        if (translated) labelled.Add(text.gameObject);
        return text;
    }

    static Button MakeButton(string name, Transform parent, Action onClick)
    {
        var button = Make(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static TextAsset Asset(string file)
    {
        // The asset takes the whole file as its text and the file name, without folder or
        // extension, as its name: Levels/Food/3.txt gives 3.
        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
    }

    static AudioClip[] Clips(string set)
    {
        // Each set holds two silent clips, named by the set and a number: Clips("win") gives win1
        // and win2.
        return new[] { new AudioClip { name = set + "1" }, new AudioClip { name = set + "2" } };
    }
}
