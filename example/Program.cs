// The start: it does the engine's part and no more. It loads the game's scene, runs three seconds of
// frames, prints what the player sees, then pauses and quits, so that the managers save.
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Behaviours;
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene.Load has to run before the first frame, because Load's own summary says that Start, which
/// inits the managers, is sent on that frame. The reads below depend on those inits having run.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Load();
        // 180 frames of 1/60 s each: 180 / 60 = 3 seconds.
        for (int frame = 0; frame < 180; frame++)
        {
            Host.Frame(1f / 60f);
        }

        // Manager.Get looks the manager up by type. Scene.Load adds exactly one component of each
        // manager type, all on the single "Managers" object, so each Get here returns the one
        // built there.
        GameProgressManager progress = Manager.Get<GameProgressManager>();
        // TopScreen reads the last entry of the manager's private navigation history. It throws
        // ArgumentOutOfRangeException if that history is empty.
        Console.WriteLine("Screen: " + Scene.TopScreen(Manager.Get<MenuManager>()).name);
        Console.WriteLine("Pop-up: " + Scene.TopScreen(Manager.Get<PopUpManager>()).name);
        Console.WriteLine("Level: " + progress.level);
        Console.WriteLine("Love: " + progress.loveProgress + " of " + progress.loveMaxProgress);
        Console.WriteLine("Music: " + Manager.Get<MusicManager>().musicSource.clip.name);

        Host.Pause(true);
        Host.Quit();
    }
}

/// <summary>
/// The game's scene as the engine would load it: blank objects stand for art, and private
/// [SerializeField] fields are set the way the scene loader sets them.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Instance fields that are not public. Without NonPublic, GetField returns null for the
    /// private fields that TopScreen and Set reach, and the next GetValue or SetValue call throws
    /// NullReferenceException.
    /// </summary>
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Builds the scene inactive, then activates it, which sends Awake and OnEnable; the first frame
    /// sends Start, which inits the managers.
    /// </summary>
    public static void Load()
    {
        // Prefabs are assets, not part of the scene: they wait under a root that stays inactive.
        GameObject prefabs = Root("Prefabs");
        // Every root starts inactive, so no component added below it gets Awake or OnEnable until
        // its root is activated at the end of Load. This lets all the fields be filled first.
        GameObject managers = Root("Managers");
        GameObject canvas = Root("Screens");
        GameObject popUps = Root("PopUps");

        // All managers share one GameObject. The order they are added in does not set their init
        // order, since Manager.InitOnce inits dependencies first.
        managers.AddComponent<ModelManager>();
        MusicManager music = managers.AddComponent<MusicManager>();
        GirlManager girls = managers.AddComponent<GirlManager>();
        BoyfriendsManager boyfriends = managers.AddComponent<BoyfriendsManager>();
        MiniGamesManager miniGames = managers.AddComponent<MiniGamesManager>();
        CutScenesManager cutScenes = managers.AddComponent<CutScenesManager>();
        MenuManager menu = managers.AddComponent<MenuManager>();
        GameProgressManager progress = managers.AddComponent<GameProgressManager>();
        PopUpManager popUp = managers.AddComponent<PopUpManager>();
        managers.AddComponent<RandomEventManager>();
        managers.AddComponent<DeveloperModeBehaviour>();

        // Music and sound get separate child objects, and so separate AudioSources.
        music.musicSource = Child(managers, "Music").AddComponent<AudioSource>();
        music.soundSource = Child(managers, "Sound").AddComponent<AudioSource>();
        music.interfaceMusicClip = Clip("interface");
        music.buttonClickClip = Clip("click");

        // Four of each, named after the enum value at each index. If an enum defines fewer than
        // four values, Enum.ToString gives the number instead, for example "3".
        girls.girls = new GirlManager.Girl[4];
        boyfriends.boyfriends = new BoyfriendsManager.Boyfriend[4];
        for (int i = 0; i < 4; i++)
        {
            girls.girls[i].name = ((SetGirlOutfit.GirlType)i).ToString();
            boyfriends.boyfriends[i].name = ((SetBoyfriendOutfit.BoyfriendType)i).ToString();
        }
        // Each girl type lists three indexes, all equal to that type's own number, from 0 for
        // success to 3 for geek.
        girls.successGirlOutfitIndexes = new[] { 0, 0, 0 };
        girls.coolGirlOutfitIndexes = new[] { 1, 1, 1 };
        girls.fashionGirlOutfitIndexes = new[] { 2, 2, 2 };
        girls.geekGirlOutfitIndexes = new[] { 3, 3, 3 };
        // Six unlock flags per category, all false as a new bool array.
        girls.bodyUnlockedIndexes = new bool[6];
        girls.shortsUnlockedIndexes = new bool[6];
        girls.shoeUnlockedIndexes = new bool[6];

        // Positions in this list matter: the code below uses 2 (success), 3 (failure), 5 (moving
        // in), 6 (half love) and 7 (full love) by index. Inserting or reordering entries rewires
        // the mini-games and the flags.
        List<CutScene> list = new List<CutScene>
        {
            NewCutScene(prefabs, "Opening", MenuManager.MenuStates.cutscene, 1, "Hello!"),
            NewCutScene(prefabs, "Meeting", MenuManager.MenuStates.miniGame, 0, "Nice to meet you.", "Let's play!"),
            NewCutScene(prefabs, "Success", MenuManager.MenuStates.home, 0, "That was fun!"),
            NewCutScene(prefabs, "Failure", MenuManager.MenuStates.backToMiniGame, 0, "Oops.", "Try again.", "Not quite."),
            NewCutScene(prefabs, "FirstHome", MenuManager.MenuStates.home, 0, "Welcome home."),
            NewCutScene(prefabs, "MovingIn", MenuManager.MenuStates.home, 0, "Can I move in?"),
            NewCutScene(prefabs, "HalfLove", MenuManager.MenuStates.home, 0, "I like you."),
            NewCutScene(prefabs, "FullLove", MenuManager.MenuStates.home, 0, "I love you!"),
            NewCutScene(prefabs, "BreakUp", MenuManager.MenuStates.chooseBoy, 0, "Goodbye."),
        };
        // Then the intro of each mini-game, at 9 + its index.
        for (int i = 0; i < 9; i++)
        {
            // The nine fixed scenes come first, so intro i lands at 9 + i: intro 0 at 9 and intro
            // 8 at 17, making 18 scenes in all.
            list.Add(NewCutScene(prefabs, "Intro" + i, MenuManager.MenuStates.backToMiniGame, 0, "Ready?"));
        }
        // CutScene is a struct, so the edits below go straight through scenes[i] on the array. A
        // change made through a local copy or a foreach variable would be lost.
        CutScene[] scenes = list.ToArray();
        scenes[3].isFailureCutscene = true;
        scenes[5].enableObject = CutScene.EnableHomeObject.BOY;
        // MovingIn has a single line, so index 0 is its only dialogue.
        scenes[5].dialogueConfig[0].playSound = Clip("kiss");
        scenes[6].showAt50PercentLove = true;
        scenes[6].neededLevel = 1;
        scenes[7].showAt100PercentLove = true;
        scenes[7].enableObject = CutScene.EnableHomeObject.DOG;
        // IDs come from array positions. For example, Failure (index 3) gives
        // "cutscene.3.dialogue.0" through "cutscene.3.dialogue.2", so reordering the list renames
        // the IDs.
        for (int i = 0; i < scenes.Length; i++)
        {
            for (int j = 0; j < scenes[i].dialogueConfig.Length; j++)
                scenes[i].dialogueConfig[j].translationID = "cutscene." + i + ".dialogue." + j;
        }
        cutScenes.cutScenesList = scenes;

        // One game per MiniGameType value from 0 to 8, taken by casting i. This matches the nine
        // intro scenes.
        MiniGame[] games = new MiniGame[9];
        for (int i = 0; i < games.Length; i++)
        {
            MiniGamesManager.MiniGameType type = (MiniGamesManager.MiniGameType)i;
            // Every game shares the Success and Failure prefabs. Only game 0 gets a one-time
            // success scene (MovingIn). The {0} and {1} in the lines are filled in through
            // Formatted.
            games[i] = new MiniGame
            {
                miniGameType = type,
                miniGamePrefab = MiniGamePrefab(prefabs, type),
                introCutScene = scenes[9 + i].cutScenePrefab,
                successCutScene = scenes[2].cutScenePrefab,
                failureCutScene = scenes[3].cutScenePrefab,
                oneTimeSuccessCutScene = i == 0 ? scenes[5].cutScenePrefab : null,
                miniGameTitle = type.ToString(),
                tutorialDescription = "Tap to play.",
                dialogueIntroConfig = new[] { Line(MiniGamesManager.DialogueType.dialogueGirl, "{1}, shall we?", MiniGamesManager.ExpressionType.happy) },
                dialogueFailureConfig = new[] { Line(MiniGamesManager.DialogueType.dialogueBoy, "Never mind, {0}.", MiniGamesManager.ExpressionType.sad) },
                dialogueSuccessConfig = Line(MiniGamesManager.DialogueType.dialogueBoy, "Well done, {0}!", MiniGamesManager.ExpressionType.loving),
            };
        }
        miniGames.miniGamesList = games;
        miniGames.minigameSuccessClip = Clip("success");
        miniGames.minigameFailureClip = Clip("failure");

        // Twelve screens, where index i is named after MenuStates value i. Screen 0 is made active
        // here to match m_initialScreen below, while the others stay inactive.
        menu.screens = Screens(canvas, typeof(MenuManager.MenuStates), 12);
        menu.screens[0].SetActive(true);
        // The field name must match a private field declared on the manager's own runtime type, or
        // Set throws.
        Set(menu, "m_animationPropertyName", "Show");
        Set(menu, "m_initialScreen", menu.screens[0]);
        // Casting the enum to int works as an index only because Screens builds index i from enum
        // value i.
        GameObject home = menu.screens[(int)MenuManager.MenuStates.home];
        menu.screens[(int)MenuManager.MenuStates.cutscene].AddComponent<PlayMakerFSM>();
        GameObject logo = Child(menu.screens[(int)MenuManager.MenuStates.title], "Logo");
        logo.AddComponent<Animator>();
        logo.AddComponent<TriggerAnimatorAtStart>().triggerName = "Intro";
        GameObject boyfriendName = Child(menu.screens[(int)MenuManager.MenuStates.sms], "BoyfriendName");
        boyfriendName.AddComponent<TextMeshProUGUI>();
        boyfriendName.AddComponent<SetBoyfriendName>().appendOnEnd = ":";

        progress.homeSingle = Child(home, "HomeSingle");
        progress.homeBoy = Child(home, "HomeBoy");
        progress.homeDog = Child(home, "HomeDog");
        progress.homeBaby = Child(home, "HomeBaby");
        progress.loveMax = new[] { 1, 100, 300, 600, 1000 };
        progress.decreasePerMin = new[] { 0, -1, -2, -3, -4 };
        // Builds the love slider, the map and the injected girl under the home screen.
        Home(home, prefabs);

        // Twenty-one pop-up screens, with index i named after PopUpStates value i.
        popUp.screens = Screens(popUps, typeof(PopUpManager.PopUpStates), 21);
        // The needed levels rise from 0 to 3: film and dinner show from level 0, then gift,
        // flowers and invite from levels 1, 2 and 3.
        popUp.randomEventPopUps = new[]
        {
            RandomEvent(PopUpManager.PopUpStates.film, 0),
            RandomEvent(PopUpManager.PopUpStates.dinner, 0),
            RandomEvent(PopUpManager.PopUpStates.gift, 1),
            RandomEvent(PopUpManager.PopUpStates.flowers, 2),
            RandomEvent(PopUpManager.PopUpStates.invite, 3),
        };
        Set(popUp, "m_animationPropertyName", "Show");
        // The initial pop-up screen is a separate "NoPopUp" child, not one of the 21 screens.
        Set(popUp, "m_initialScreen", Child(popUps, "NoPopUp"));
        SoundToggle(popUp.screens[(int)PopUpManager.PopUpStates.settings], music);

        // Each SetActive(true) wakes its root's components at once, so the managers get Awake and
        // OnEnable before the screens and pop-ups do. The Prefabs root is never activated.
        managers.SetActive(true);
        canvas.SetActive(true);
        popUps.SetActive(true);
    }

    /// <summary>
    /// The screen on top of a menu or pop-up manager's navigation history: the one the player sees.
    /// </summary>
    public static GameObject TopScreen(Manager manager)
    {
        // GetType gives the runtime type, and a private field is found only on the type that
        // declares it. So both MenuManager and PopUpManager have to declare m_navigationHistory
        // themselves.
        List<GameObject> history = (List<GameObject>)manager.GetType().GetField("m_navigationHistory", Private).GetValue(manager);
        return history[history.Count - 1];
    }

    /// <summary>
    /// The love slider, a map element for each mini-game type, and the spot where the girl's
    /// prefab is injected.
    /// </summary>
    private static void Home(GameObject home, GameObject prefabs)
    {
        GameObject slider = Child(home, "LoveSlider");
        slider.AddComponent<Slider>();
        slider.AddComponent<HomeLoveSlider>();

        GameObject map = Child(home, "Map");
        // Enum.GetValues returns the values in numeric order, so the map elements are created in
        // the same order as the games list.
        foreach (MiniGamesManager.MiniGameType type in Enum.GetValues(typeof(MiniGamesManager.MiniGameType)))
        {
            GameObject element = Child(map, type.ToString());
            element.AddComponent<Image>();
            MapElement mapElement = element.AddComponent<MapElement>();
            mapElement.miniGameType = type;
            mapElement.layoutElement = Child(element, "Layout");
            mapElement.shineElement = Child(element, "Shine");
            mapElement.overlay = Child(element, "Overlay");
            mapElement.buttonLocked = Child(element, "Locked");
            mapElement.buttonUnlocked = Child(element, "Play");
            mapElement.buttonUnlocked.AddComponent<Button>();
            mapElement.buttonCompleted = Child(element, "Replay");
            mapElement.buttonCompleted.AddComponent<Button>();
        }

        // The girl prefab stays under the inactive Prefabs root; the inject below only refers to
        // it.
        GameObject girl = Child(prefabs, "Girl");
        girl.AddComponent<Animator>();
        girl.AddComponent<SetGirlOutfit>();
        SpriteRenderer body = Child(girl, "Body").AddComponent<SpriteRenderer>();
        Child(girl, "Shadow").AddComponent<SpriteRenderer>();
        // Only Body is listed here, so the Shadow renderer is not among the named renderers.
        girl.AddComponent<ChangeSortingLayerRecursively>().spriteRenderers = new[] { body };
        // Glasses starts inactive, and its name matches findAndActivateObjectWithName below.
        Child(body.gameObject, "Glasses").SetActive(false);

        InjectPrefabAdvanced inject = Child(home, "GirlSpot").AddComponent<InjectPrefabAdvanced>();
        inject.prefab = girl;
        inject.animatorControllerToSet = new RuntimeAnimatorController { name = "HomeGirl" };
        inject.setTriggerOnInject = "Wave";
        inject.setGirlStartOutfit = true;
        inject.girlStartOutfit = SetGirlOutfit.GirlType.cool;
        inject.changeSortingLayer = true;
        inject.findAndActivateObjectWithName = "Glasses";
    }

    /// <summary>
    /// A mini-game's prefab: the girl and the boyfriend, the success dialogue, the tutorial, and the
    /// parts that its type needs.
    /// </summary>
    private static MiniGameController MiniGamePrefab(GameObject prefabs, MiniGamesManager.MiniGameType type)
    {
        // Each game prefab is named after its type and stays inactive under Prefabs.
        GameObject game = Child(prefabs, type.ToString());
        MiniGameController controller = game.AddComponent<MiniGameController>();
        // Character returns the inner animator; the holder around it has an Animator of its own.
        controller.girlAnimator = Character(game, "Girl");
        controller.boyfriendAnimator = Character(game, "Boyfriend");

        SuccessController success = Child(game, "Success").AddComponent<SuccessController>();
        success.girlDialogueAnimator = Child(success.gameObject, "GirlDialogue").AddComponent<Animator>();
        success.girlDialogueText = Child(success.girlDialogueAnimator.gameObject, "Text").AddComponent<TextMeshProUGUI>();
        success.boyDialogueAnimator = Child(success.gameObject, "BoyDialogue").AddComponent<Animator>();
        success.boyDialogueText = Child(success.boyDialogueAnimator.gameObject, "Text").AddComponent<TextMeshProUGUI>();

        TutorialController tutorial = Child(game, "Tutorial").AddComponent<TutorialController>();
        tutorial.tutorialAnimator = tutorial.gameObject.AddComponent<Animator>();
        tutorial.tutorialTitleText = Child(tutorial.gameObject, "Title").AddComponent<TextMeshProUGUI>();
        tutorial.tutorialDescriptionText = Child(tutorial.gameObject, "Description").AddComponent<TextMeshProUGUI>();
        GameObject play = Child(tutorial.gameObject, "Play");
        play.AddComponent<Button>();
        Child(play, "Label").AddComponent<TextMeshProUGUI>();

        // Only the two eating games get the food parts, with three dishes that start inactive.
        if (type == MiniGamesManager.MiniGameType.tapToEatRestaurant || type == MiniGamesManager.MiniGameType.tapToEatFastFood)
        {
            RandomizeAndDropFood food = game.AddComponent<RandomizeAndDropFood>();
            food.foodParent = Child(game, "Food").transform;
            food.dropFoodParent = Child(game, "Dropped").transform;
            foreach (string dish in new[] { "Burger", "Fries", "Cake" })
                Child(food.foodParent.gameObject, dish).SetActive(false);
        }
        // Only the singing game gets the song text and its three lines.
        if (type == MiniGamesManager.MiniGameType.tapToSing)
        {
            GameObject song = Child(game, "Song");
            song.AddComponent<Text>();
            song.AddComponent<RandomSingingText>().texts = new[] { "La la la", "Oh baby", "Tonight!" };
        }
        return controller;
    }

    /// <summary>
    /// The settings pop-up's sound switch, wired to MusicManager.ChangeSound as in the scene.
    /// </summary>
    private static void SoundToggle(GameObject settings, MusicManager music)
    {
        GameObject toggle = Child(settings, "SoundToggle");
        // No Button is added in this method, so the GetComponent<Button> call below expects one to
        // be on the toggle object after CustomToggle is added.
        CustomToggle customToggle = toggle.AddComponent<CustomToggle>();
        customToggle.onObject = Child(toggle, "On");
        customToggle.offObject = Child(toggle, "Off");
        customToggle.onObject.AddComponent<TextMeshProUGUI>();
        TranslateTextTMPro label = customToggle.onObject.AddComponent<TranslateTextTMPro>();
        label.defaultText = "Sound on";
        toggle.GetComponent<Button>().onClick.AddListener(music.ChangeSound);
    }

    /// <summary>
    /// Builds two levels named after the character, for example GirlHolder containing Girl, each
    /// with its own Animator.
    /// </summary>
    private static Animator Character(GameObject parent, string name)
    {
        GameObject holder = Child(parent, name + "Holder");
        holder.AddComponent<Animator>();
        return Child(holder, name).AddComponent<Animator>();
    }

    /// <summary>
    /// Each screen gets a Canvas and an Animator and starts inactive. Its name is the enum value's
    /// name at that index.
    /// </summary>
    private static GameObject[] Screens(GameObject parent, Type states, int count)
    {
        GameObject[] screens = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            screens[i] = Child(parent, Enum.GetName(states, i));
            screens[i].AddComponent<Canvas>();
            screens[i].AddComponent<Animator>();
            screens[i].SetActive(false);
        }
        return screens;
    }

    /// <summary>
    /// Lines alternate between girl and boy, starting with the girl, and the expression cycles
    /// through values 0 to 5. For Failure: "Oops." is girl with expression 0, "Try again." is boy
    /// with 1, and "Not quite." is girl with 2.
    /// </summary>
    private static CutScene NewCutScene(GameObject prefabs, string name, MenuManager.MenuStates playAfter, int playAfterIndex, params string[] lines)
    {
        GameObject prefab = Child(prefabs, name + "CutScene");
        prefab.AddComponent<Animator>();
        prefab.AddComponent<CutSceneAnimator>();
        CutScene scene = new CutScene { cutScenePrefab = prefab, playAfter = playAfter, playAfterMiniGameIndex = playAfterIndex };
        scene.dialogueConfig = new CutScene.Dialogue[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            // dialogueConfig holds structs, so each field is written directly on the array
            // element.
            scene.dialogueConfig[i].type = i % 2 == 0 ? CutScenesManager.DialogueType.dialogueGirl : CutScenesManager.DialogueType.dialogueBoy;
            scene.dialogueConfig[i].text = lines[i];
            scene.dialogueConfig[i].expression = (CutScenesManager.ExpressionType)(i % 6);
        }
        return scene;
    }

    private static MiniGame.Dialogue Line(MiniGamesManager.DialogueType type, string text, MiniGamesManager.ExpressionType expression)
    {
        return new MiniGame.Dialogue { type = type, text = text, expression = expression };
    }

    private static PopUpManager.RandomEvent RandomEvent(PopUpManager.PopUpStates popup, int neededLevel)
    {
        return new PopUpManager.RandomEvent { popup = popup, neededLevelToShow = neededLevel };
    }

    /// <summary>
    /// Created active and then deactivated, so components added later wait for SetActive(true).
    /// </summary>
    private static GameObject Root(string name)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    /// <summary>
    /// Passing false keeps the child's local position, rotation and scale rather than its world
    /// values. The child is itself active, but it counts as inactive while its root is inactive.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>
    /// GetField with Private finds only the instance non-public fields of target's runtime type. A
    /// misspelt name makes GetField return null, and SetValue then throws NullReferenceException.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, Private).SetValue(target, value);
    }
}
