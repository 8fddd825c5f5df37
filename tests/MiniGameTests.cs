/*
 * Tests a mini-game round end to end with the mini-game, cut-scene, menu and music managers, then
 * the parts of the mini-game prefabs. A round is chosen with ChooseMiniGame and started with
 * PlayMiniGame; FinishMiniGame and UpdateChoosedMiniGameStatus then grant love and unlock further
 * games, and the success and failure scenes come from the chosen game's prefabs. ShowMiniGame
 * places the chosen prefab under the mini-game screen and runs one frame so its components start.
 * Translations are written as tab-separated key and text lines, and a key without a line is shown
 * as it is.
 */
using System.Linq;
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests : SceneTest
{
    [Fact]
    public void ARoundPlaysTheIntroThenTheGameAndEndsWithLoveAndUnlocks()
    {
        MiniGamesManager games = Get<MiniGamesManager>();
        CutScenesManager cutScenes = Get<CutScenesManager>();
        Get<GirlManager>().SetGirlName("anna");
        Get<BoyfriendsManager>().SetBoyfriend(1);
        games.ChooseMiniGame(0);
        // The first play opens the intro cut scene; finishing it moves to the mini-game screen.
        games.PlayMiniGame();
        Assert.Equal("cutscene", TopScreen<MenuManager>());
        cutScenes.FinishCutScene();
        Assert.Equal("miniGame", TopScreen<MenuManager>());

        // Lines fill in boyfriend 1's name "chris" in lower case and the girl name capitalised as
        // "Anna".
        Assert.Equal("chris, shall we?", games.GetDialogueIntroText(0));
        Assert.Equal("Never mind, Anna.", games.GetDialogueFailureText(0));
        Assert.Equal("Well done, Anna!", games.GetDialogueSuccessText());
        Assert.Equal(MiniGamesManager.ExpressionType.loving, games.GetDialogueSuccessExpression());

        // Failure plays the chosen game's failureCutScene with the "failure" sound.
        games.PlayFailureCutScene();
        Assert.Same(games.choosedMiniGame.failureCutScene, cutScenes.GetCutScenePrefab());
        Assert.Equal("failure", Get<MusicManager>().soundSource.playedOneShots.Last().name);
        cutScenes.FinishCutScene();
        Get<MenuManager>().GoToHome();
        // Game 0 played again goes straight to the mini-game screen, with no intro scene.
        games.ChooseMiniGame(0);
        games.PlayMiniGame();
        Assert.Equal("miniGame", TopScreen<MenuManager>());

        // The 10 prepared points are added at the finish: from level 0 this ends at level 1 with
        // 9, as AddLove(500) ends with 499.
        games.PrepareLoveProgressToAddAtMinigameEnd(10);
        games.FinishMiniGame();
        games.UpdateChoosedMiniGameStatus(completed: true);
        Assert.Equal(1, Get<GameProgressManager>().level);
        Assert.Equal(9, Get<GameProgressManager>().loveProgress);
        Assert.True(games.miniGamesList[0].miniGameCompleted);
        // Completing game 0 unlocks game 3 but not game 4.
        Assert.True(games.miniGamesList[3].miniGameUnlocked);
        Assert.False(games.miniGamesList[4].miniGameUnlocked);

        // The first success uses oneTimeSuccessCutScene, counts one completion in
        // "minigames.completed.count", plays "success" and fades out the music; the next success
        // uses successCutScene.
        games.PlaySuccessCutScene();
        Assert.Same(games.choosedMiniGame.oneTimeSuccessCutScene, cutScenes.GetCutScenePrefab());
        Assert.Equal(1, PlayerPrefs.GetInt("minigames.completed.count"));
        Assert.Equal("success", Get<MusicManager>().soundSource.playedOneShots.Last().name);
        Assert.Equal(MusicManager.MusicStatus.FadingOut, Get<MusicManager>().status);
        cutScenes.FinishCutScene();
        games.PlaySuccessCutScene();
        Assert.Same(games.choosedMiniGame.successCutScene, cutScenes.GetCutScenePrefab());
        Assert.Equal("cutscene", TopScreen<MenuManager>());
    }

    [Fact]
    public void LevelsUnlockTheirMiniGames()
    {
        MiniGamesManager games = Get<MiniGamesManager>();
        // Unlocking game 2 directly sets only its own flag; game 1 stays locked.
        games.ChooseMiniGame(2);
        games.UpdateChoosedMiniGameStatus(unlocked: true);
        Assert.True(games.miniGamesList[2].miniGameUnlocked);
        Assert.False(games.miniGamesList[1].miniGameUnlocked);

        // Completing at level 2 unlocks game 6 but not game 7, and at level 3 game 8, so what is
        // unlocked depends on the current level.
        Get<GameProgressManager>().level = 2;
        games.UpdateChoosedMiniGameStatus(completed: true);
        Assert.True(games.miniGamesList[6].miniGameUnlocked);
        Assert.False(games.miniGamesList[7].miniGameUnlocked);

        Get<GameProgressManager>().level = 3;
        games.UpdateChoosedMiniGameStatus(completed: true);
        Assert.True(games.miniGamesList[8].miniGameUnlocked);
    }

    /// <summary>
    /// The frame lets the new prefab's components start before the test reads them.
    /// </summary>
    private GameObject ShowMiniGame(int index)
    {
        Get<MiniGamesManager>().ChooseMiniGame(index);
        Get<MenuManager>().GoToMiniGame();
        GameObject game = Object.Instantiate(Get<MiniGamesManager>().GetMiniGamePrefab(), Screen(MenuManager.MenuStates.miniGame).transform);
        Host.Frame(0.02f);
        return game;
    }

    [Fact]
    public void TheMiniGameScreensShowTheirTextsAndCharacters()
    {
        // "success.0" takes the girl name and then the boyfriend name; boyfriend 3 is "caleb".
        WriteData("Resources/translations.txt", "success.0\t{0} loves {1}\nminigame.0.title\tSmile, {0}!\n");
        Get<GirlManager>().SetGirlName("anna");
        Get<BoyfriendsManager>().SetBoyfriend(3);
        GameObject game = ShowMiniGame(0);
        MiniGameController controller = game.GetComponent<MiniGameController>();

        SuccessController success = game.GetComponentInChildren<SuccessController>();
        success.SetGirlDialogueText("success.0");
        Assert.Equal("Anna loves caleb", success.girlDialogueText.text);
        // A key missing from the file is shown as the key itself.
        success.SetBoyDialogueText("success.missing");
        Assert.Equal("success.missing", success.boyDialogueText.text);
        // Showing the girl's dialogue also sets "Talk" on the parent of the girl's animator.
        success.GirlDialogueShow();
        Assert.True(success.girlDialogueAnimator.GetCurrentAnimatorStateInfo(0).IsName("Show"));
        Assert.True(controller.girlAnimator.transform.parent.GetComponent<Animator>().GetBool("Talk"));
        success.BoyDialogueHide();
        Assert.True(success.boyDialogueAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hide"));
        // Each expression sets the animator bool of the same name capitalised: embarrassed gives
        // "Embarrassed", angry gives "Angry".
        success.SetGirlExpression(MiniGamesManager.ExpressionType.embarrassed);
        success.SetBoyExpression(MiniGamesManager.ExpressionType.angry);
        Assert.True(controller.girlAnimator.GetBool("Embarrassed"));
        Assert.True(controller.boyfriendAnimator.GetBool("Angry"));

        TutorialController tutorial = game.GetComponentInChildren<TutorialController>();
        // The title is filled in with the girl name, the missing description key is shown raw, and
        // without a translation the button label reads "PLAY".
        tutorial.SetTutorialTitleText("minigame.0.title");
        tutorial.SetTutorialDescriptionText("minigame.0.tutorial");
        tutorial.TutorialShow();
        Assert.Equal("Smile, Anna!", tutorial.tutorialTitleText.text);
        Assert.Equal("minigame.0.tutorial", tutorial.tutorialDescriptionText.text);
        Assert.Equal("PLAY", game.transform.FindChildRecursively("Label").GetComponent<TextMeshProUGUI>().text);
        Assert.True(tutorial.tutorialAnimator.GetCurrentAnimatorStateInfo(0).IsName("Show"));
    }

    [Fact]
    public void ThePlayButtonReadsItsTranslation()
    {
        // The play button shows its translation in upper case: "Go" becomes "GO".
        WriteData("Resources/translations.txt", "minigame.tutorial.button.play\tGo\n");
        GameObject game = ShowMiniGame(1);

        Assert.Equal("GO", game.transform.FindChildRecursively("Label").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void FoodIsShownDroppedAndEaten()
    {
        GameObject game = ShowMiniGame(2);
        RandomizeAndDropFood food = game.GetComponent<RandomizeAndDropFood>();
        // Dropping before any food is shown creates nothing.
        food.DropCurrentFood();
        Assert.Equal(0, food.dropFoodParent.childCount);

        food.ShowRandomFood();
        // Single throws unless exactly one transform other than foodParent exists, so one food
        // item is shown.
        GameObject shown = food.foodParent.GetComponentsInChildren<Transform>().Single(t => t != food.foodParent).gameObject;
        food.DropCurrentFood();
        Assert.False(shown.activeSelf);
        Rigidbody2D dropped = food.dropFoodParent.GetChild(0).GetComponent<Rigidbody2D>();
        // The dropped copy falls with gravity scale 15 and drag 0.1 and is destroyed after about 5
        // s: still present at 4.9 s, gone by 5.1 s.
        Assert.Equal(15f, dropped.gravityScale);
        Assert.Equal(0.1f, dropped.drag);
        Frames(4.9f);
        Assert.Equal(1, food.dropFoodParent.childCount);
        Frames(0.2f);
        Assert.Equal(0, food.dropFoodParent.childCount);

        food.ShowRandomFood();
        // Eating removes the shown food from foodParent.
        food.EatCurrentFood();
        Assert.DoesNotContain(food.foodParent.GetComponentsInChildren<Transform>(), t => t != food.foodParent);
    }

    [Fact]
    public void TheSongShowsOneOfItsTexts()
    {
        GameObject game = ShowMiniGame(5);
        RandomSingingText song = game.GetComponentInChildren<RandomSingingText>();

        // The Text shows one of the strings in texts.
        Assert.Contains(song.GetComponent<Text>().text, song.texts);
    }

    [Fact]
    public void TheSoundToggleAlternatesItsObjectsAndTheSound()
    {
        // The settings popup's toggle starts on with "Sound on"; one click turns it off, swaps the
        // on and off objects and disables sound in the music manager.
        Get<PopUpManager>().GoToPopUpNo((int)PopUpManager.PopUpStates.settings);
        CustomToggle toggle = Get<PopUpManager>().screens[(int)PopUpManager.PopUpStates.settings].GetComponentInChildren<CustomToggle>();
        Assert.True(toggle.onObject.activeSelf);
        Assert.False(toggle.offObject.activeSelf);
        Assert.Equal("Sound on", toggle.onObject.GetComponent<TextMeshProUGUI>().text);

        toggle.GetComponent<Button>().onClick.Invoke();
        Assert.False(toggle.isOn);
        Assert.True(toggle.offObject.activeSelf);
        Assert.False(toggle.onObject.activeSelf);
        Assert.False(Get<MusicManager>().soundEnabled);
    }
}
