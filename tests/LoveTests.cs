/*
 * Tests the love meter in GameProgressManager: levelling through AddLove and CheckLoveProgress,
 * the home slider animating to the new value, loss of love over play time and time away, and
 * ResetProgress. Values are set on the manager and read back, time passes through Frames, and
 * saved state goes through PlayerPrefs keys under "manager.gameprogress.". Cut scenes 6 and 7 are
 * the half-love and full-love scenes.
 */
using Common.Behaviours;
using Common.Managers;
using Common.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoveTests : SceneTest
{
    [Fact]
    public void TheHomeSliderFillsRebasesAndOpensTheLevelUpPopUp()
    {
        GameProgressManager progress = Get<GameProgressManager>();
        progress.level = 1;
        progress.loveProgress = 90;
        Get<MenuManager>().GoToHome();
        HomeLoveSlider homeSlider = Screen(MenuManager.MenuStates.home).GetComponentInChildren<HomeLoveSlider>();
        Slider slider = homeSlider.GetComponent<Slider>();
        // At level 1 the slider's maximum is 100, and it starts at the stored 90.
        Assert.Equal(100f, slider.maxValue);
        Assert.Equal(90f, slider.value);

        // 90 + 30 = 120 passes level 1's limit of 100, so the level becomes 2 with 20 carried
        // over.
        progress.AddLove(30);
        Assert.Equal(2, progress.level);
        Assert.Equal(20, progress.loveProgress);
        // updateSlider starts the animation: after 0.3 s the value lies between 90 and 100, and 2
        // s later the slider is set to level 2's maximum of 300 at 20, the flag is cleared and
        // "levelUp" opens.
        homeSlider.updateSlider = true;
        Frames(0.3f);
        Assert.InRange(slider.value, 91f, 99.9f);
        Frames(2f);

        Assert.Equal(300f, slider.maxValue);
        Assert.Equal(20f, slider.value);
        Assert.False(homeSlider.updateSlider);
        Assert.Equal("levelUp", TopScreen<PopUpManager>());
    }

    [Fact]
    public void AddLoveLevelsUpOnceWithCarryOverAndTheMakeupBonus()
    {
        GameProgressManager progress = Get<GameProgressManager>();
        // One call raises the level only once: from level 0, 500 ends at level 1 with 499, though
        // 499 is over level 1's limit of 100.
        progress.AddLove(500);
        Assert.Equal(1, progress.level);
        Assert.Equal(499, progress.loveProgress);

        progress.loveProgress = 0;
        // With makeupActive set, AddLove(-5) from 0 leaves 10 both in loveProgress and in
        // plannedExtraLoveToAdd.
        progress.makeupActive = true;
        progress.AddLove(-5);
        Assert.Equal(10, progress.loveProgress);
        Assert.Equal(10, progress.plannedExtraLoveToAdd);

        // Level 4 does not rise even with 5000 added.
        progress.level = 4;
        progress.AddLove(5000);
        Assert.Equal(4, progress.level);
    }

    [Fact]
    public void CheckLoveProgressShowsTheHalfAndFullLoveScenes()
    {
        GameProgressManager progress = Get<GameProgressManager>();
        progress.level = 1;
        progress.loveProgress = 49;
        // Under 50 at level 1 nothing opens and the menu stays on "loading"; at 50 the half-love
        // scene 6 plays.
        progress.CheckLoveProgress();
        Assert.Equal("loading", TopScreen<MenuManager>());

        progress.loveProgress = 50;
        progress.CheckLoveProgress();
        Assert.Same(Get<CutScenesManager>().cutScenesList[6].cutScenePrefab, Get<CutScenesManager>().GetCutScenePrefab());
        Assert.Equal("cutscene", TopScreen<MenuManager>());

        // 110 passes level 1's limit of 100, giving level 2 with 10 left and the full-love scene
        // 7.
        progress.loveProgress = 110;
        progress.CheckLoveProgress();
        Assert.Equal(2, progress.level);
        Assert.Equal(10, progress.loveProgress);
        Assert.Same(Get<CutScenesManager>().cutScenesList[7].cutScenePrefab, Get<CutScenesManager>().GetCutScenePrefab());

        // The top level stays the top level.
        progress.level = 4;
        progress.loveProgress = 1000;
        progress.CheckLoveProgress();
        Assert.Equal(4, progress.level);

        // EnableDog shows the dog and hides the boy on the home screen.
        progress.EnableDog();
        Assert.True(progress.homeDog.activeSelf);
        Assert.False(progress.homeBoy.activeSelf);
    }

    [Fact]
    public void LoveDecaysEachIntervalAndForTheTimeAway()
    {
        GameProgressManager progress = Get<GameProgressManager>();
        progress.level = 1;
        progress.loveProgress = 10;
        // 121 s of frames at level 1 take love from 10 to 8.
        Frames(121f);
        Assert.Equal(8, progress.loveProgress);

        // A saved level, love and a quit time 250 s back are reloaded with Host.Unload and
        // Scene.Load; decreasePerMin is set before the first frame so the loss for time away uses
        // level 1's rate of 1.
        PlayerPrefs.SetInt("manager.gameprogress.level", 1);
        PlayerPrefs.SetInt("manager.gameprogress.loveProgress", 10);
        PlayerPrefs.SetInt("manager.gameprogress.quittimestamp", Misc.GetTimeStamp() - 250);
        Host.Unload();
        Scene.Load();
        Get<GameProgressManager>().decreasePerMin = new[] { 0, 1, 2, 3, 4 };
        Host.Frame(0.02f);
        // Four intervals of 60 s at -1 leave 6; the first frame's tick takes one more.
        Assert.Equal(5, Get<GameProgressManager>().loveProgress);

        // Resuming after a pause with the quit time again 250 s back takes the same four points: 5
        // becomes 1.
        Host.Pause(true);
        PlayerPrefs.SetInt("manager.gameprogress.quittimestamp", Misc.GetTimeStamp() - 250);
        Host.Pause(false);
        Assert.Equal(1, Get<GameProgressManager>().loveProgress);
    }

    [Fact]
    public void ResetProgressClearsTheGameAndAsksForABoyfriend()
    {
        // Each kind of progress is set first (developer mode, boyfriend, mini-game flags, a shown
        // scene, the baby, level 3) so that ResetProgress can be seen to undo each one.
        MonoBehaviourSingleton<DeveloperModeBehaviour>.get.developerMode = true;
        Get<BoyfriendsManager>().SetBoyfriend(1);
        Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted = true;
        Get<MiniGamesManager>().miniGamesList[4].miniGameUnlocked = true;
        Get<CutScenesManager>().cutScenesList[4].showed = true;
        Get<GameProgressManager>().EnableBaby();
        Get<GameProgressManager>().level = 3;
        Host.Pause(true);

        Get<GameProgressManager>().ResetProgress();

        // After reset mini-game 0 is unlocked again, the boyfriend name reads "sebastian" while
        // choosed is false, the level is 0 and the single-girl home is shown.
        Assert.False(Object.FindObjectOfType<DeveloperModeBehaviour>().developerMode);
        Assert.False(Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted);
        Assert.False(Get<MiniGamesManager>().miniGamesList[4].miniGameUnlocked);
        Assert.True(Get<MiniGamesManager>().miniGamesList[0].miniGameUnlocked);
        Assert.False(Get<CutScenesManager>().cutScenesList[4].showed);
        Assert.False(Get<BoyfriendsManager>().choosed);
        Assert.Equal("sebastian", Get<BoyfriendsManager>().choosedBoyfriendName);
        Assert.Equal(0, Get<GameProgressManager>().level);
        Assert.True(Get<GameProgressManager>().homeSingle.activeSelf);
        Assert.False(Get<GameProgressManager>().homeBaby.activeSelf);
        Assert.Equal("chooseBoy", TopScreen<MenuManager>());
    }
}
