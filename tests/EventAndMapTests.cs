/*
 * Tests random-event timing and the home map of mini-games. Event due times live in PlayerPrefs
 * under "manager.randomevent." keys as DateTime binary values in string form; the two helpers read
 * them and back-date them so a test can make an event due without waiting. Popup results are read
 * with TopScreen<PopUpManager>, where "NoPopUp" means nothing opened. Map tests find each
 * MapElement under the home screen by its mini-game type's name and check its status, buttons and
 * what a click opens.
 */
using System;
using System.IO;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventAndMapTests : SceneTest
{
    /// <summary>
    /// Parses with Convert.ToInt64 then DateTime.FromBinary, so the key must hold a number written
    /// from ToBinary, as MakeDue writes it.
    /// </summary>
    private static DateTime Scheduled(string name)
    {
        return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("manager.randomevent." + name)));
    }

    private static void MakeDue(string name)
    {
        // One minute in the past makes the event due at the next check.
        PlayerPrefs.SetString("manager.randomevent." + name, DateTime.Now.AddMinutes(-1).ToBinary().ToString());
    }

    [Fact]
    public void DailyEventsComeAfterOneDayThenEveryTwoDays()
    {
        RandomEventManager events = Get<RandomEventManager>();
        // Scheduling puts "firsttime" 24 hours ahead and "nexttime" 48 hours ahead; the 0.1-hour
        // lower bound allows for time passing before the check.
        events.ScheduleRandomEventsInDays();
        Assert.InRange((Scheduled("firsttime") - DateTime.Now).TotalHours, 23.9, 24);
        Assert.InRange((Scheduled("nexttime") - DateTime.Now).TotalHours, 47.9, 48);

        // Neither time has passed, so nothing opens.
        events.TryToShowDailyRandomEvent();
        Assert.Equal("NoPopUp", TopScreen<PopUpManager>());

        MakeDue("firsttime");
        events.TryToShowDailyRandomEvent();
        Assert.Contains(TopScreen<PopUpManager>(), new[] { "film", "dinner" });
        // After closing the popup, an immediate second try opens nothing.
        Get<PopUpManager>().GoBack();
        events.TryToShowDailyRandomEvent();
        Assert.Equal("NoPopUp", TopScreen<PopUpManager>());

        MakeDue("nexttime");
        events.TryToShowDailyRandomEvent();
        Assert.Contains(TopScreen<PopUpManager>(), new[] { "film", "dinner" });
        // Showing the "nexttime" event moves it 48 hours ahead again, which gives the
        // every-two-days rhythm.
        Assert.InRange((Scheduled("nexttime") - DateTime.Now).TotalHours, 47.9, 48);
    }

    [Fact]
    public void TheHourlyEventFollowsTheModelsChance()
    {
        // Right after load the hourly event is due between one and two hours later.
        Assert.InRange((Scheduled("hourly") - DateTime.Now).TotalHours, 0.99, 2);

        // The settings file named by REMOTE_SETTINGS_FILE sets the mini-game chance, and Restart
        // reloads so it is read. With chance 1 the due hourly event opens "randomMiniGame" and is
        // rescheduled into the future; with chance 0 the developer shortcut shows film or dinner.
        WriteData("settings.txt", "randomevent.minigame.chance=1\n");
        Environment.SetEnvironmentVariable("REMOTE_SETTINGS_FILE", Path.Combine(folder, "settings.txt"));
        Restart();
        Get<RandomEventManager>().TryToShowHourlyEvent();
        Assert.Equal("NoPopUp", TopScreen<PopUpManager>());
        MakeDue("hourly");
        Get<RandomEventManager>().TryToShowHourlyEvent();
        Assert.Equal("randomMiniGame", TopScreen<PopUpManager>());
        Assert.True(Scheduled("hourly") > DateTime.Now);

        WriteData("settings.txt", "randomevent.minigame.chance=0\n");
        Restart();
        Get<PopUpManager>().ShowDevRandomEvent();
        Assert.Contains(TopScreen<PopUpManager>(), new[] { "film", "dinner" });
    }

    [Fact]
    public void RandomEventsNeedTheirLevelElseTheMiniGamePopUpShows()
    {
        PopUpManager popUps = Get<PopUpManager>();
        // At level 1 each of 30 draws lands on film, dinner or gift.
        Get<GameProgressManager>().level = 1;
        for (int i = 0; i < 30; i++)
        {
            popUps.ShowRandomEventPopUp();
            Assert.Contains(TopScreen<PopUpManager>(), new[] { "film", "dinner", "gift" });
        }

        // With one event that needs level 2, nothing fits level 1 and the mini-game popup opens
        // instead.
        popUps.randomEventPopUps = new[] { new PopUpManager.RandomEvent { popup = PopUpManager.PopUpStates.invite, neededLevelToShow = 2 } };
        popUps.ShowRandomEventPopUp();
        Assert.Equal("randomMiniGame", TopScreen<PopUpManager>());
    }

    private static MapElement Element(MiniGamesManager.MiniGameType type)
    {
        // The child is found by the enum name, so each map child must be named after its
        // MiniGameType.
        return Screen(MenuManager.MenuStates.home).transform.FindChildRecursively(type.ToString()).GetComponent<MapElement>();
    }

    [Fact]
    public void TheMapShowsEachMiniGamesStateAndPlaysIt()
    {
        Get<MenuManager>().GoToHome();
        // One 0.02 s frame lets the elements work out their status after home opens.
        Host.Frame(0.02f);
        MapElement smile = Element(MiniGamesManager.MiniGameType.tapToSmile);
        MapElement talk = Element(MiniGamesManager.MiniGameType.tapToTalk);
        // An active element shows its unlocked button; a not-active one shows its overlay and
        // hides its map image.
        Assert.Equal(MapElement.Status.active, smile.status);
        Assert.True(smile.buttonUnlocked.activeSelf);
        Assert.Equal(MapElement.Status.notActive, talk.status);
        Assert.True(talk.overlay.activeSelf);
        Assert.False(talk.mapImage.enabled);

        Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted = true;
        Get<MiniGamesManager>().miniGamesList[1].miniGameUnlocked = true;
        // The Alpha1 key press is what leads the map to show the flags changed above.
        Host.PressKey(KeyCode.Alpha1);
        // The key is read after the frame's drawing, which shows the new state a frame later.
        Frames(0.04f);
        Assert.Equal(MapElement.Status.completed, smile.status);
        Assert.True(smile.buttonCompleted.activeSelf);
        Assert.Equal(MapElement.Status.active, talk.status);

        // Clicking the unlocked element selects game 1, stores 2 under "minigames.new.clothes" and
        // opens that game's intro cut scene.
        talk.buttonUnlocked.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Get<MiniGamesManager>().choosedMiniGame.index);
        Assert.Equal(2, PlayerPrefs.GetInt("minigames.new.clothes"));
        Assert.Equal("cutscene", TopScreen<MenuManager>());
        Assert.Same(Get<MiniGamesManager>().miniGamesList[1].introCutScene, Get<CutScenesManager>().GetCutScenePrefab());

        // With four completions recorded, clicking the completed element opens "applymakeup" and
        // selects game 0.
        PlayerPrefs.SetInt("minigames.completed.count", 4);
        smile.buttonCompleted.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("applymakeup", TopScreen<PopUpManager>());
        Assert.Equal(0, Get<MiniGamesManager>().choosedMiniGame.index);
    }

    [Fact]
    public void TheFirstUnlockedMiniGameIsTheLastUnlockedBeforeALockedOne()
    {
        MiniGamesManager games = Get<MiniGamesManager>();
        games.miniGamesList[3].miniGameType = MiniGamesManager.MiniGameType.tapToSmile;
        games.miniGamesList[5].miniGameType = MiniGamesManager.MiniGameType.tapToSmile;
        games.miniGamesList[3].miniGameUnlocked = true;
        games.miniGamesList[5].miniGameUnlocked = true;
        games.miniGamesList[4].miniGameType = MiniGamesManager.MiniGameType.tapToTalk;

        // The tapToSmile entries are 0, 3 and 5; with all three unlocked the walk passes 0 and 3
        // and returns 5.
        Assert.Equal(5, games.GetFirstUnlockedMiniGameOfType(MiniGamesManager.MiniGameType.tapToSmile).index);
        games.miniGamesList[3].miniGameUnlocked = false;
        // Locking 3 ends the walk there, so 0 is returned.
        Assert.Equal(0, games.GetFirstUnlockedMiniGameOfType(MiniGamesManager.MiniGameType.tapToSmile).index);
        // None unlocked: the first of the type.
        Assert.Equal(1, games.GetFirstUnlockedMiniGameOfType(MiniGamesManager.MiniGameType.tapToTalk).index);
    }
}
