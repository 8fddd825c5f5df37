/*
 * Tests InjectPrefabAdvanced, found under the home screen including inactive children, which
 * places a set-up clone of its prefab when home opens. The clone only appears after a frame runs,
 * carries the spot's animator controller, outfit override, sorting layers and material, and is
 * replaced on the next visit. Editor preview is driven through Host.Validate with
 * Application.isPlaying switched. The last test maps ad states to context ids.
 */
using Common.Managers.States;
using UnityEngine;
using Xunit;

public class InjectionAndAdsTests : SceneTest
{
    private static InjectPrefabAdvanced GirlSpot()
    {
        return Screen(Common.Managers.MenuManager.MenuStates.home).GetComponentInChildren<InjectPrefabAdvanced>(true);
    }

    [Fact]
    public void TheInjectorSpawnsAFreshSetUpCloneAtTheEndOfTheFrame()
    {
        InjectPrefabAdvanced spot = GirlSpot();
        spot.changeMaterialTo = new Material();
        Get<Common.Managers.MenuManager>().GoToHome();
        // Nothing exists right after GoToHome; the clone appears after one 0.02 s frame.
        Assert.Equal(0, spot.transform.childCount);
        Host.Frame(0.02f);

        Assert.Equal(1, spot.transform.childCount);
        GameObject girl = spot.transform.GetChild(0).gameObject;
        Assert.Equal("Girl(Clone)", girl.name);
        Animator animator = girl.GetComponent<Animator>();
        Assert.Same(spot.animatorControllerToSet, animator.runtimeAnimatorController);
        Assert.True(animator.GetBool("Wave"));
        SetGirlOutfit outfit = girl.GetComponent<SetGirlOutfit>();
        Assert.True(outfit.overrideGirlOutfit);
        Assert.Equal(SetGirlOutfit.GirlType.cool, outfit.girlTypeToOverride);
        SpriteRenderer body = girl.transform.GetChild(0).GetComponent<SpriteRenderer>();
        // Only the first renderer moves to "OverHomeGirl" and the second keeps "Default", because
        // the prefab's ChangeSortingLayerRecursively limits which renderers change.
        Assert.Equal("OverHomeGirl", body.sortingLayerName);
        Assert.Equal("Default", girl.transform.GetChild(1).GetComponent<SpriteRenderer>().sortingLayerName);
        Assert.Same(spot.changeMaterialTo, body.sharedMaterial);
        Assert.True(girl.transform.FindChildRecursively("Glasses").gameObject.activeSelf);
        // Glasses is on in the clone but off in the prefab, so setup changes the clone and leaves
        // the prefab as it was.
        Assert.False(spot.prefab.transform.FindChildRecursively("Glasses").gameObject.activeSelf);

        // A second visit leaves one child that is a different object, so the old clone is replaced
        // rather than kept.
        Get<Common.Managers.MenuManager>().GoToHome();
        Host.Frame(0.02f);
        Assert.Equal(1, spot.transform.childCount);
        Assert.NotSame(girl, spot.transform.GetChild(0).gameObject);
    }

    [Fact]
    public void WithoutANamedListEveryRendererChangesLayer()
    {
        InjectPrefabAdvanced spot = GirlSpot();
        // With the prefab's ChangeSortingLayerRecursively removed, each SpriteRenderer under the
        // spot takes layerName.
        Object.DestroyImmediate(spot.prefab.GetComponent<ChangeSortingLayerRecursively>());
        spot.layerName = "Front";
        Get<Common.Managers.MenuManager>().GoToHome();
        Host.Frame(0.02f);

        foreach (SpriteRenderer renderer in spot.GetComponentsInChildren<SpriteRenderer>())
            Assert.Equal("Front", renderer.sortingLayerName);
    }

    [Fact]
    public void TheEditorPreviewSpawnsAtOnceOnlyOutsidePlay()
    {
        InjectPrefabAdvanced spot = GirlSpot();
        spot.testSpawnInEditor = true;
        // While playing, validation spawns nothing. Outside play, after two validations the flag
        // reads false, and setting it again then validating leaves one child.
        Host.Validate(spot);
        Assert.Equal(0, spot.transform.childCount);

        Application.isPlaying = false;
        Host.Validate(spot);
        Host.Validate(spot);
        Assert.False(spot.testSpawnInEditor);
        spot.testSpawnInEditor = true;
        Host.Validate(spot);
        Assert.Equal(1, spot.transform.childCount);
    }

    private class PausedTitle : TitleScreenState
    {
    }

    [Fact]
    public void OnlyTheTitleScreenStateMapsToTheTitleScreenContext()
    {
        // A subclass of TitleScreenState gives "undefined", so only the exact type maps to
        // "titlescreen".
        Assert.Equal("titlescreen", AdsContext.StateToStringId(new TitleScreenState()));
        Assert.Equal("undefined", AdsContext.StateToStringId(new PausedTitle()));
    }
}
