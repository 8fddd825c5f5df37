using System;
using System.IO;
using Common.Managers;
using UnityEngine;
using Xunit;

// The engine's stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts the start's scene afresh on a first start, with Application.dataPath in a
/// folder of its own and no remote settings.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid());

    protected SceneTest()
    {
        Host.Clear();
        Environment.SetEnvironmentVariable("REMOTE_SETTINGS_FILE", null);
        Directory.CreateDirectory(folder);
        Application.dataPath = folder;
        UnityEngine.Random.InitState(0);
        StartScene();
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    protected static T Get<T>() where T : Manager
    {
        return Manager.Get<T>();
    }

    /// <summary>Loads the scene and runs its first frame, which inits the managers.</summary>
    protected static void StartScene()
    {
        Scene.Load();
        Host.Frame(0.02f);
    }

    /// <summary>A new start: the managers save on pause, then the game loads again.</summary>
    protected static void Restart()
    {
        Host.Pause(true);
        Host.Unload();
        StartScene();
    }

    protected static void Frames(float seconds)
    {
        for (float time = 0f; time < seconds; time += 0.02f)
            Host.Frame(0.02f);
    }

    protected static string TopScreen<T>() where T : Manager
    {
        return Scene.TopScreen(Get<T>()).name;
    }

    protected static GameObject Screen(MenuManager.MenuStates state)
    {
        return Get<MenuManager>().screens[(int)state];
    }

    /// <summary>Writes a file under the test's Application.dataPath.</summary>
    protected void WriteData(string path, string text)
    {
        path = Path.Combine(folder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }
}
