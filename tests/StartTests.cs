/*
 * Starts the scene under set conditions to check what the first frame sets up: remote settings
 * from the file named by REMOTE_SETTINGS_FILE, saved cut-scene flags, the hourly random-event key,
 * and the first music clip and screen. Small Recorder managers log their Init calls to a static
 * list. That list shows the order in which managers initialize after their declared dependencies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Managers;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void StartInitsTheManagersWithTheRemoteSettings()
    {
        // Spaces around the equals sign are accepted, so limit 1 becomes 50, while limit 2 and the
        // decay rate keep their defaults.
        WriteData("settings.txt", "love.level.limit.1 = 50\nrandomevent.minigame.chance=oops\n");
        Environment.SetEnvironmentVariable("REMOTE_SETTINGS_FILE", Path.Combine(folder, "settings.txt"));
        PlayerPrefs.SetInt("cutscenes.list.1.showed", 1);
        Host.Unload();
        StartScene();

        ModelManager model = Get<ModelManager>();
        Assert.Equal(50, model.datingSettings.GetLoveLevelLimit(1));
        Assert.Equal(300, model.datingSettings.GetLoveLevelLimit(2));
        Assert.Equal(60f, model.datingSettings.GetLoveDecreasePerTime());
        // A value that is not a number keeps the default.
        Assert.Equal(0.5f, model.timeBasedRandomEventSettings.ChanceToShowRandomMiniGame());
        Assert.NotNull(model.fb);
        // loveMax is built from the level limits and shows the overridden 50 at index 1.
        Assert.Equal(new[] { 1, 50, 300, 600, 1000 }, Get<GameProgressManager>().loveMax);
        Assert.True(PlayerPrefs.HasKey("manager.randomevent.hourly"));
        Assert.Equal("interface", Get<MusicManager>().musicSource.clip.name);
        // The saved showed flag for cut scene 1 is dropped because no mini-game is completed yet,
        // and the next test shows the flags kept once mini-game 0 is done.
        Assert.False(Get<CutScenesManager>().cutScenesList[1].showed);
        Assert.Equal("loading", TopScreen<MenuManager>());
    }

    [Fact]
    public void TheFirstCutScenesReplayOnlyUntilTheFirstMiniGameIsDone()
    {
        PlayerPrefs.SetInt("cutscenes.list.0.showed", 1);
        PlayerPrefs.SetInt("cutscenes.list.4.showed", 1);
        PlayerPrefs.SetInt("minigames.list.0.completed", 1);
        Host.Unload();
        StartScene();

        Assert.True(Get<CutScenesManager>().cutScenesList[0].showed);
        Assert.True(Get<CutScenesManager>().cutScenesList[4].showed);
    }

    private class Recorder : Manager
    {
        /// <summary>
        /// The list is static and shared by every subclass, so it must be cleared before each use,
        /// and each entry is the concrete type's name.
        /// </summary>
        public static readonly List<string> inits = new List<string>();

        public override void Init()
        {
            inits.Add(GetType().Name);
        }
    }

    private class First : Recorder
    {
    }

    private class Second : Recorder
    {
        public override Type[] GetDependencies()
        {
            return new[] { typeof(First) };
        }
    }

    private class Third : Recorder
    {
        public override Type[] GetDependencies()
        {
            // Third depends on both others, and listing Second before First must not change the
            // order.
            return new[] { typeof(Second), typeof(First) };
        }
    }

    [Fact]
    public void AManagerInitsOnceAfterItsDependencies()
    {
        Recorder.inits.Clear();
        GameObject managers = new GameObject("Managers");
        // Components are added in the reverse of their dependency order, and two frames run to
        // show that no manager inits twice.
        managers.AddComponent<Third>();
        managers.AddComponent<Second>();
        managers.AddComponent<First>();
        Host.Frame(0.02f);
        Host.Frame(0.02f);

        Assert.Equal(new[] { "First", "Second", "Third" }, Recorder.inits);
        // Manager.Get returns the very component found on the scene object.
        Assert.Same(managers.GetComponent<Second>(), Manager.Get<Second>());
    }
}
