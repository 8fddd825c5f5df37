/*
 * Checks persistence and text files end to end. State set on the managers is saved on quit and
 * read back by a fresh scene load, and a broken saved chat history falls back to empty. Mini-game
 * and cut-scene texts round-trip through files under Application.dataPath. Export writes key;text
 * lines under Resources/ExportedTexts, and import reads key-tab-text lines from
 * Resources/ImportTexts and applies them by key. A missing folder or file leaves the texts as they
 * were.
 */
using System.IO;
using System.Linq;
using Common.Managers;
using UnityEngine;
using Xunit;

public class SavingAndTextTests : SceneTest
{
    [Fact]
    public void OnQuitEveryManagerSavesAndANewStartLoadsItBack()
    {
        // Everything set below must survive Host.Quit followed by a fresh load, with no pause
        // step, unlike Restart.
        Get<GirlManager>().SetGirl(3);
        Get<GirlManager>().SetGirlName("anna");
        Get<GirlManager>().bodyOutfitIndex = 4;
        Get<GirlManager>().UnlockCurrentBody();
        // Body 4 is unlocked and applied with ChangeOutfit before quitting, and the reload shows
        // body 4 along with the shoe 3 that SetGirl(3) set.
        Get<GirlManager>().ChangeOutfit();
        Get<BoyfriendsManager>().SetBoyfriend(2);
        Get<BoyfriendsManager>().chatbotHistory.Add(new RememberedChatMessage { player = true, message = "Hi" });
        Get<BoyfriendsManager>().chatbotHistory.Add(new RememberedChatMessage { player = false, message = "Hello, {0}" });
        Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted = true;
        Get<MiniGamesManager>().miniGamesList[2].miniGameUnlocked = true;
        Get<CutScenesManager>().cutScenesList[1].showed = true;
        Get<GameProgressManager>().level = 2;
        Get<GameProgressManager>().loveProgress = 50;
        Get<GameProgressManager>().EnableDog();
        Get<MusicManager>().ChangeMusic();
        Host.Quit();
        Host.Unload();
        StartScene();

        GirlManager girl = Get<GirlManager>();
        // The lowercase name given to SetGirlName reads back capitalized, as "Anna".
        Assert.Equal(("Anna", 3, true, 4, 3), (girl.choosedGirlName, girl.choosedGirlIndex, girl.choosed, girl.bodyOutfitIndex, girl.shoeOutfitIndex));
        Assert.True(girl.bodyUnlockedIndexes[4]);
        BoyfriendsManager boyfriend = Get<BoyfriendsManager>();
        // Boyfriend 2 reloads as "owen" with shoe 2, and the chat history keeps its order, its
        // speaker flags and the literal {0} placeholder.
        Assert.Equal(("owen", 2, true, 2), (boyfriend.choosedBoyfriendName, boyfriend.choosedBoyfriendIndex, boyfriend.choosed, boyfriend.shoeOutfitIndex));
        Assert.Equal(new[] { (true, "Hi"), (false, "Hello, {0}") }, boyfriend.chatbotHistory.Select(m => (m.player, m.message)));
        Assert.True(Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted);
        Assert.True(Get<MiniGamesManager>().miniGamesList[2].miniGameUnlocked);
        // Mini-game 3 was never touched, so it stays locked, and only the flags set above change.
        Assert.False(Get<MiniGamesManager>().miniGamesList[3].miniGameUnlocked);
        Assert.True(Get<CutScenesManager>().cutScenesList[1].showed);
        // The first frame's decay tick takes 2 at level 2.
        Assert.Equal((2, 48), (Get<GameProgressManager>().level, Get<GameProgressManager>().loveProgress));
        Assert.True(Get<GameProgressManager>().homeDog.activeSelf);
        Assert.False(Get<MusicManager>().musicEnabled);
    }

    [Theory]
    [InlineData("not json")]
    [InlineData("{}")]
    public void ABadChatHistoryLeavesTheHistoryEmpty(string saved)
    {
        // Both a non-JSON string and an empty JSON object must load as an empty list without
        // disturbing the rest of the load: the boyfriend name is still the first-start
        // "sebastian".
        PlayerPrefs.SetString("manager.boyfriends..chatbot.history", saved);
        Restart();

        Assert.Empty(Get<BoyfriendsManager>().chatbotHistory);
        Assert.Equal("sebastian", Get<BoyfriendsManager>().choosedBoyfriendName);
    }

    [Fact]
    public void TextsAreExportedWithSemicolonsAndImportedWithTabs()
    {
        Get<MiniGamesManager>().ExportTexts();
        Get<CutScenesManager>().ExportTexts();
        string[] games = File.ReadAllLines(Path.Combine(folder, "Resources/ExportedTexts/mini_games_manager.txt"));
        // The 18 lines run from minigame.0.tutorial to minigame.8.title, each with its key and
        // text joined by a semicolon.
        Assert.Equal(18, games.Length);
        Assert.Equal("minigame.0.tutorial;Tap to play.", games[0]);
        Assert.Equal("minigame.8.title;tapToKissBusStop", games[17]);
        string[] scenes = File.ReadAllLines(Path.Combine(folder, "Resources/ExportedTexts/cut_scene_manager.txt"));
        // Cut-scene lines are keyed cutscene.N.dialogue.M, and index 6 holds scene 3's third
        // dialogue.
        Assert.Equal("cutscene.3.dialogue.2;Not quite.", scenes[6]);

        // Import files use a tab between key and text, with one entry per line, and importing sets
        // both the text and its translation ID.
        WriteData("Resources/ImportTexts/mini_games_manager.txt", "minigame.0.title\tSmile\nminigame.0.tutorial\tTap her\n");
        WriteData("Resources/ImportTexts/cut_scene_manager.txt", "cutscene.0.dialogue.0\tHi there!\n");
        Get<MiniGamesManager>().ImportTexts();
        Get<CutScenesManager>().ImportTexts();

        MiniGame first = Get<MiniGamesManager>().miniGamesList[0];
        Assert.Equal(("Smile", "minigame.0.title", "Tap her", "minigame.0.tutorial"), (first.miniGameTitle, first.titleTranslationID, first.tutorialDescription, first.tutorialTranslationID));
        // Game 1 has no entry in the import file, so its title stays tapToTalk, yet it still ends
        // up with a translation ID; cut scene 1 likewise keeps its text.
        MiniGame second = Get<MiniGamesManager>().miniGamesList[1];
        Assert.Equal(("tapToTalk", "minigame.1.title"), (second.miniGameTitle, second.titleTranslationID));
        Assert.Equal("Hi there!", Get<CutScenesManager>().cutScenesList[0].dialogueConfig[0].text);
        Assert.Equal("Nice to meet you.", Get<CutScenesManager>().cutScenesList[1].dialogueConfig[0].text);
    }

    [Fact]
    public void ImportWithoutItsFolderChangesNothing()
    {
        // The first pair of calls runs with no ImportTexts folder, and the later call has the
        // folder but only an unrelated file.
        Get<MiniGamesManager>().ImportTexts();
        Get<CutScenesManager>().ImportTexts();
        WriteData("Resources/ImportTexts/other.txt", "");
        Get<MiniGamesManager>().ImportTexts();

        // Neither case changes the title or sets a translation ID, which stays null on a first
        // start.
        Assert.Equal("tapToSmile", Get<MiniGamesManager>().miniGamesList[0].miniGameTitle);
        Assert.Null(Get<MiniGamesManager>().miniGamesList[0].titleTranslationID);
    }
}
