/*
 * Walks the menu and pop-up screen stacks through MenuManager and PopUpManager, reading the top
 * screen's name after each move. Menu states act as requests: GoToStateNo picks the first setup
 * step not yet done. Those steps run from choosing a girl, through her name and the boyfriend, to
 * the first cut scene and then home. The choice is worked out from saved progress after a restart
 * too. The stack tests check that the top screen is active, shown through its Animator's Show flag
 * and sorted above the rest, and that going back restores the screen below.
 */
using System;
using Common.Managers;
using TMPro;
using UnityEngine;
using Xunit;

public class ScreenTests : SceneTest
{
    [Fact]
    public void SetupSkipsTheStepsAlreadyDoneAlsoAfterANewStart()
    {
        MenuManager menu = Get<MenuManager>();
        // On a first start nothing is chosen, so asking for chooseGirl stays on that screen.
        menu.GoToStateNo((int)MenuManager.MenuStates.chooseGirl);
        Assert.Equal("chooseGirl", TopScreen<MenuManager>());

        Get<GirlManager>().SetGirl(1);
        // SetGirlName stores the name capitalized, and with girl and name both set the same
        // request skips ahead to chooseBoy.
        Get<GirlManager>().SetGirlName("anna");
        Assert.Equal("Anna", Get<GirlManager>().choosedGirlName);
        menu.GoToStateNo((int)MenuManager.MenuStates.chooseGirl);
        Assert.Equal("chooseBoy", TopScreen<MenuManager>());

        Get<BoyfriendsManager>().SetBoyfriend(2);
        // Restart saves on pause, so the choices made so far steer the next request.
        Restart();
        // Cut scene 4 is chosen here, yet while mini-game 0 is not completed the setup flow takes
        // scene 0's prefab instead.
        Get<CutScenesManager>().ChooseCutSceneNo(4);
        Get<MenuManager>().GoToStateNo((int)MenuManager.MenuStates.chooseBoy);

        // Home before the first mini-game is done plays cut scene 0.
        Assert.Equal("cutscene", TopScreen<MenuManager>());
        Assert.Same(Get<CutScenesManager>().cutScenesList[0].cutScenePrefab, Get<CutScenesManager>().GetCutScenePrefab());
        Get<MenuManager>().GoToMenu(Screen(MenuManager.MenuStates.sms));
        // The SMS screen heads its text with the saved boyfriend name, capitalized and followed by
        // a colon.
        Assert.Equal("Owen:", Screen(MenuManager.MenuStates.sms).GetComponentInChildren<TextMeshProUGUI>().text);

        // Once mini-game 0 is completed, the same request lands on home.
        Get<MiniGamesManager>().miniGamesList[0].miniGameCompleted = true;
        Get<MenuManager>().GoToStateNo((int)MenuManager.MenuStates.chooseGirl);
        Assert.Equal("home", TopScreen<MenuManager>());
    }

    [Fact]
    public void AnEmptyNameKeepsTheNameStep()
    {
        Get<GirlManager>().SetGirl(0);
        // An empty name does not count as done, so the request stops at the name step.
        Get<GirlManager>().SetGirlName("");
        Get<MenuManager>().GoToStateNo((int)MenuManager.MenuStates.chooseGirl);

        Assert.Equal("whatsYourName", TopScreen<MenuManager>());
    }

    [Fact]
    public void GoToMenuAndGoBackKeepTheStackSortingAndAnimator()
    {
        MenuManager menu = Get<MenuManager>();
        GameObject loading = Screen(MenuManager.MenuStates.loading);
        GameObject title = Screen(MenuManager.MenuStates.title);
        // GoToMenu accepts a null screen, and the title pushed after it becomes the top screen.
        menu.GoToMenu(null);
        menu.GoToMenu(title);

        Assert.Equal("title", TopScreen<MenuManager>());
        Assert.True(title.activeSelf);
        // The top screen is active, sorts at 2 and has Show set, while the screen below is hidden
        // through Show false.
        Assert.Equal(2, title.GetComponent<Canvas>().sortingOrder);
        Assert.True(title.GetComponent<Animator>().GetBool("Show"));
        Assert.False(loading.GetComponent<Animator>().GetBool("Show"));

        menu.GoBack();
        menu.GoBack();
        // After the two GoBack calls, loading is on top again at sorting order 2, and the title
        // left behind drops to order 1 with Show false.
        Assert.Equal("loading", TopScreen<MenuManager>());
        Assert.True(loading.GetComponent<Animator>().GetBool("Show"));
        Assert.Equal(2, loading.GetComponent<Canvas>().sortingOrder);
        Assert.False(title.GetComponent<Animator>().GetBool("Show"));
        Assert.Equal(1, title.GetComponent<Canvas>().sortingOrder);

        // Going to the back state acts like GoBack.
        menu.GoToStateNo((int)MenuManager.MenuStates.title);
        menu.GoToStateNo((int)MenuManager.MenuStates.back);
        Assert.Equal("loading", TopScreen<MenuManager>());
    }

    [Fact]
    public void EveryPopUpCallOpensItsScreenAndBackReturns()
    {
        PopUpManager popUps = Get<PopUpManager>();
        // Each entry pairs a Show call with the pop-up state it must put on top, and the top
        // screen's name must equal the enum name, so screen names and enum names must stay in
        // step.
        var calls = new (Action show, PopUpManager.PopUpStates state)[]
        {
            (popUps.ShowInitial, PopUpManager.PopUpStates.loading),
            (popUps.ShowWhatsYourName, PopUpManager.PopUpStates.whatsYourName),
            (popUps.ShowRateUs, PopUpManager.PopUpStates.rateUs),
            (popUps.ShowApplyMakeup, PopUpManager.PopUpStates.applymakeup),
            (popUps.ShowChangeClothes, PopUpManager.PopUpStates.changeclothes),
            (popUps.ShowFilm, PopUpManager.PopUpStates.film),
            (popUps.ShowDinner, PopUpManager.PopUpStates.dinner),
            (popUps.ShowGift, PopUpManager.PopUpStates.gift),
            (popUps.ShowInvite, PopUpManager.PopUpStates.invite),
            (popUps.ShowGoingOutside, PopUpManager.PopUpStates.goingOutside),
            (popUps.ShowBroke, PopUpManager.PopUpStates.broke),
            (popUps.ShowFlowers, PopUpManager.PopUpStates.flowers),
            (popUps.ShowSupport, PopUpManager.PopUpStates.support),
            (popUps.ShowThanksForRating, PopUpManager.PopUpStates.thanksForRating),
            (popUps.ShowTutorial, PopUpManager.PopUpStates.TUTORIALGotboyfriend),
            (popUps.ShowLevelUp, PopUpManager.PopUpStates.levelUp),
            (popUps.ShowUnlockClothes, PopUpManager.PopUpStates.unlockClothes),
            (popUps.ShowRandomMiniGamePopUp, PopUpManager.PopUpStates.randomMiniGame),
        };
        foreach (var call in calls)
        {
            call.show();
            Assert.Equal(call.state.ToString(), TopScreen<PopUpManager>());
            Assert.True(popUps.screens[(int)call.state].activeSelf);
        }

        // Opening settings and then the back state returns to the last pop-up shown,
        // randomMiniGame.
        popUps.GoToPopUpNo((int)PopUpManager.PopUpStates.settings);
        popUps.GoToPopUpNo((int)PopUpManager.PopUpStates.back);
        Assert.Equal("randomMiniGame", TopScreen<PopUpManager>());
        // Eighteen pop-ups were pushed, and one more GoBack than that must still end on NoPopUp.
        for (int i = 0; i < calls.Length + 1; i++)
            popUps.GoBack();
        Assert.Equal("NoPopUp", TopScreen<PopUpManager>());
    }
}
