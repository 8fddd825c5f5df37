/*
 * Exercises the cut-scene manager inside a loaded scene: playing a scene by prefab or by index,
 * reading its dialogue, finishing it, and where FinishCutScene sends the menu. Each test gets
 * managers with Get and reads the active menu screen with TopScreen, so the assertions follow the
 * menu state rather than private fields. Later tests cover the love-scene pickers, the cut-scene
 * animator's end-of-clip event, and three state-machine behaviours driven directly with an
 * Animator.
 */
using System.Linq;
using Common.Managers;
using UnityEngine;
using Xunit;

public class CutSceneTests : SceneTest
{
    [Fact]
    public void ACutScenePlaysItsDialogueAndFinishesWhereItSays()
    {
        CutScenesManager cutScenes = Get<CutScenesManager>();
        // Scene 5 is played by prefab; the test expects one line keyed "cutscene.5.dialogue.0", a
        // girl speaker with a neutral face, the "kiss" sound and no dialogue animator.
        cutScenes.PlayCutScene(cutScenes.cutScenesList[5].cutScenePrefab);
        Assert.Equal("cutscene", TopScreen<MenuManager>());
        Assert.Equal(1, cutScenes.GetDialogueLength());
        Assert.Equal("cutscene.5.dialogue.0", cutScenes.GetDialogueText(0));
        Assert.Equal(CutScenesManager.DialogueType.dialogueGirl, cutScenes.GetDialogueType(0));
        Assert.Equal(CutScenesManager.ExpressionType.neutral, cutScenes.GetDialogueExpression(0));
        // playedOneShots records each one-shot sound, so Last() is the sound PlayCutScene started.
        Assert.Equal("kiss", Get<MusicManager>().soundSource.playedOneShots.Last().name);
        Assert.Null(cutScenes.GetDialogueAnimator(0));

        // The first mini-game is marked completed before finishing. Afterwards the scene is
        // recorded as shown, the menu is back home, and the home view has switched from the single
        // girl to the boy.
        Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted = true;
        cutScenes.FinishCutScene();
        Assert.True(cutScenes.AlreadyShowedCutScene(cutScenes.cutScenesList[5].cutScenePrefab));
        Assert.Equal("home", TopScreen<MenuManager>());
        Assert.True(Get<GameProgressManager>().homeBoy.activeSelf);
        Assert.False(Get<GameProgressManager>().homeSingle.activeSelf);

        // Shown once: the scene is chosen but not opened again.
        cutScenes.PlayCutScene(cutScenes.cutScenesList[5].cutScenePrefab);
        // The second play is recognised as a repeat, so the top screen stays "home".
        Assert.True(cutScenes.CutSceneAlreadyShowed());
        Assert.Equal("home", TopScreen<MenuManager>());
    }

    [Fact]
    public void AFailureSceneShowsOneRandomLine()
    {
        CutScenesManager cutScenes = Get<CutScenesManager>();
        // ChooseCutSceneNo selects by index without a prefab; scene 3 holds one line drawn from
        // three keys.
        cutScenes.ChooseCutSceneNo(3);

        Assert.Equal(1, cutScenes.GetDialogueLength());
        string line = cutScenes.GetDialogueText(0);
        Assert.Contains(line, new[] { "cutscene.3.dialogue.0", "cutscene.3.dialogue.1", "cutscene.3.dialogue.2" });
        // Index 2 lies past the length of 1 yet returns the same text as index 0.
        Assert.Equal(line, cutScenes.GetDialogueText(2));
    }

    /// <summary>
    /// Each row gives the scene, the top screen after finishing and the scene selected next; for
    /// example scene 3 goes to the mini-game screen keeping scene 3, while scene 4 wraps to scene 0
    /// on the cut-scene screen.
    /// </summary>
    [Theory]
    [InlineData(0, "cutscene", 1)]
    [InlineData(1, "cutscene", 9)]
    [InlineData(3, "miniGame", 3)]
    [InlineData(4, "cutscene", 0)]
    public void FinishCutSceneFollowsItsRoute(int scene, string screen, int nextScene)
    {
        CutScenesManager cutScenes = Get<CutScenesManager>();
        // The finished scene's home object is enabled, not that of the scene it leads to.
        cutScenes.cutScenesList[nextScene].enableObject = CutScene.EnableHomeObject.DOG;
        cutScenes.cutScenesList[scene].enableObject = CutScene.EnableHomeObject.BOY;
        cutScenes.ChooseCutSceneNo(scene);
        cutScenes.FinishCutScene();

        Assert.Equal(screen, TopScreen<MenuManager>());
        // GetCutScenePrefab now returns the next scene's prefab, compared by reference.
        Assert.Same(cutScenes.cutScenesList[nextScene].cutScenePrefab, cutScenes.GetCutScenePrefab());
        Assert.True(Get<GameProgressManager>().homeBoy.activeSelf);
    }

    [Fact]
    public void TheBreakUpSceneResetsToChooseABoyfriend()
    {
        // A boyfriend is set first so that finishing scene 8 has a choice to clear: choosed
        // becomes false and the menu asks again.
        Get<BoyfriendsManager>().SetBoyfriend(2);
        Get<CutScenesManager>().ChooseCutSceneNo(8);
        Get<CutScenesManager>().FinishCutScene();

        Assert.Equal("chooseBoy", TopScreen<MenuManager>());
        Assert.False(Get<BoyfriendsManager>().choosed);
    }

    [Fact]
    public void LoveScenesArePickedByPercentLevelAndShown()
    {
        CutScenesManager cutScenes = Get<CutScenesManager>();
        // At the default level no half-love scene is available (-1), while the full-love scene is
        // index 7.
        Assert.Equal(-1, cutScenes.Get50PercentCutSceneIndex());
        Assert.Equal(7, cutScenes.Get100PercentCutSceneIndex());

        // At level 1 scene 6 becomes the half-love scene; once 6 and 7 are marked shown, both
        // pickers return -1.
        Get<GameProgressManager>().level = 1;
        Assert.Equal(6, cutScenes.Get50PercentCutSceneIndex());
        cutScenes.cutScenesList[6].showed = true;
        cutScenes.cutScenesList[7].showed = true;
        Assert.Equal(-1, cutScenes.Get50PercentCutSceneIndex());
        Assert.Equal(-1, cutScenes.Get100PercentCutSceneIndex());
    }

    [Fact]
    public void TheCutSceneAnimatorTellsTheStateMachineOnceItsClipEnds()
    {
        // The cut-scene screen is opened before the prefab is placed under it, and the animator is
        // wired to that screen's PlayMakerFSM so the events it sends can be read back.
        Get<MenuManager>().GoToCutScene();
        GameObject screen = Screen(MenuManager.MenuStates.cutscene);
        GameObject scene = Object.Instantiate(Get<CutScenesManager>().cutScenesList[2].cutScenePrefab, screen.transform);
        CutSceneAnimator animator = scene.GetComponent<CutSceneAnimator>();
        animator.playmakerController = screen.GetComponent<PlayMakerFSM>();
        // A named clip lets the "laugh" one-shot be identified among played sounds.
        animator.clipToPlayFromAnimation = new AudioClip { name = "laugh" };
        animator.PlayChoosenSound();
        Assert.Equal("laugh", Get<MusicManager>().soundSource.playedOneShots.Last().name);

        // The end event is expected after one second: none at 0.9 s, then exactly one
        // "animatorFinished" after 0.1 s more, with the scene object already removed from the
        // screen.
        Frames(0.9f);
        Assert.Empty(animator.playmakerController.receivedEvents);
        Frames(0.1f);
        Assert.Equal(new[] { "animatorFinished" }, animator.playmakerController.receivedEvents);
        Assert.Equal(0, screen.transform.childCount);
    }

    [Fact]
    public void StateMachineBehavioursHideAndResetTheirAnimators()
    {
        Animator animator = Screen(MenuManager.MenuStates.loading).GetComponent<Animator>();
        animator.Play("Hide");
        // Both behaviours are built with new and given the loading screen's Animator and its
        // current state, as Unity would pass them. While "Hide" plays DisableObject leaves the
        // object active; after 1.1 s the same call deactivates it.
        new DisableObject().OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(animator.gameObject.activeSelf);
        Frames(1.1f);
        new DisableObject().OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(animator.gameObject.activeSelf);

        animator.SetTrigger("Click");
        // Entering the state clears the "Click" trigger set just before.
        new ResetTrigger().OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(animator.GetBool("Click"));

        // One 0.02 s frame on the title screen lets TriggerAnimatorAtStart set "Intro" on its
        // Animator.
        Get<MenuManager>().GoToStateNo((int)MenuManager.MenuStates.title);
        Host.Frame(0.02f);
        Assert.True(Screen(MenuManager.MenuStates.title).GetComponentInChildren<TriggerAnimatorAtStart>().GetComponent<Animator>().GetBool("Intro"));
    }
}
