/*
 * Navigates between menu screens with a history stack of GameObjects: GoToMenu pushes a screen and
 * animates it in over the previous one, and GoBack pops the top screen and brings back the one
 * below it. MenuStates values are cast to int and used as indexes into screens, so the screens
 * array must follow the enum order. GoToStateNo skips setup steps the player has already finished,
 * using state from the girl, boyfriend and mini-game managers cached in Init. Animate gives each
 * screen's Canvas a sorting order equal to the history size, so newer screens draw above older
 * ones.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Managers;

namespace Common.Managers {
public class MenuManager : Manager {

    private GirlManager girlManager;
    private BoyfriendsManager boyfriendsManager;
    private MiniGamesManager miniGamesManager;

    /// <summary>
    /// Indexed by (int)MenuStates, e.g. screens[6] is the home screen.
    /// </summary>
    public GameObject[] screens;

    public enum MenuStates
    {
        loading,
        title,
        chooseGirl,
        whatsYourName,
        chooseBoy,
        miniGame,
        home,
		dressUp,
        sms,
        goOut,
        cutscene,
		backToMiniGame,
        /// <summary>
        /// back lies far beyond any screens length, so GoToStateNo turns it into a GoBack call.
        /// </summary>
        back = 9999
    }

    [SerializeField]
    private string m_animationPropertyName;

    [SerializeField]
    private GameObject m_initialScreen;

    [SerializeField]
    private List<GameObject> m_navigationHistory;

    private void Awake()
    {
        // Replaces any serialized history so navigation always starts from the initial screen
        // alone.
        m_navigationHistory = new List<GameObject>() { m_initialScreen };
    }

    public void GoBack()
    {
        // With only the initial screen left there is nothing to return to, so the call does
        // nothing.
        if (m_navigationHistory.Count > 1)
        {
            var currentIndex = m_navigationHistory.Count - 1;
            var lastScreenIndex = currentIndex - 1;

            // Animate the Last screen
            Animate(m_navigationHistory[lastScreenIndex], true);

            // Animate and remove the current screen
            var currentScreen = m_navigationHistory[currentIndex];
            m_navigationHistory.RemoveAt(currentIndex);
            Animate(currentScreen, false);
        }
    }

    public void GoToMenu(GameObject target)
    {
        if (target == null)
            return;

        // Animate the current Screen
        if (m_navigationHistory.Count > 0)
            Animate(m_navigationHistory[m_navigationHistory.Count - 1], false);

        // Add Screen to the Stack and animate
        m_navigationHistory.Add(target);
        Animate(target, true);
    }

	public void GoBackToMiniGame()
	{
		GoToMenu(screens[(int)MenuStates.backToMiniGame]);
	}

    public void GoToMiniGame()
    {
        GoToMenu(screens[(int)MenuStates.miniGame]);
    }

    public void GoToHome()
    {
        GoToMenu(screens[(int)MenuStates.home]);
    }

    public void GoToCutScene()
    {
        GoToMenu(screens[(int)MenuStates.cutscene]);
    }

    public void GoOut()
    {
        GoToMenu(screens[(int)MenuStates.goOut]);
    }

    public void GoToChooseBoy()
    {
        GoToMenu(screens[(int)MenuStates.chooseBoy]);
    }

    /// <summary>
    /// Redirects cascade in order: chooseGirl with a girl already chosen becomes whatsYourName,
    /// then chooseBoy if a name is set, then home if a boyfriend is chosen, and home turns into cut
    /// scene 0 while the first mini-game is not completed. Init must have run first so the cached
    /// managers are set.
    /// </summary>
    public void GoToStateNo(int stateNo)
    {
        var stateIndex = (MenuStates)stateNo;
       
        if (stateIndex == MenuStates.chooseGirl && girlManager.choosed) {
            stateIndex = MenuStates.whatsYourName;
        }

        if (stateIndex == MenuStates.whatsYourName && girlManager.choosedGirlName.Length > 0) {
            stateIndex = MenuStates.chooseBoy;
        }

        if (stateIndex == MenuStates.chooseBoy && boyfriendsManager.choosed) {
            stateIndex = MenuStates.home;
        }

        if (stateIndex == MenuStates.home && !miniGamesManager.miniGamesList[0].miniGameCompleted) {
            stateIndex = MenuStates.cutscene;
            Manager.Get<CutScenesManager>().ChooseCutSceneNo(0);
        }
        
		// Values above screens.Length, such as back, pop instead of pushing.
		if ((int)stateIndex > screens.Length)
        {
            GoBack();
		}
        else
        {
            GoToMenu(screens[(int)stateIndex]);
        }
    }
	
    /// <summary>
    /// direction true shows the screen and false hides it; the animator receives the same bool
    /// under m_animationPropertyName.
    /// </summary>
    private void Animate(GameObject target, bool direction)
    {
        if (target == null)
            return;

		// A screen that is already active and is being shown again is switched off and back on.
		if (target.activeSelf)
        {
			if (direction) {
				target.SetActive (false);
			}
		}

        // Screens being hidden are activated too; hiding is left to the animator bool.
        target.SetActive(true);

		var canvas = target.GetComponent<Canvas>();
		if (canvas != null) {
			canvas.overrideSorting = true;
			canvas.sortingOrder = m_navigationHistory.Count;
		}

        var animator = target.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetBool(m_animationPropertyName, direction);
        }
    }

    /// <summary>
    /// Caches the other managers used by GoToStateNo.
    /// </summary>
    public override void Init() {
        girlManager = Get<GirlManager>();
        boyfriendsManager = Get<BoyfriendsManager>();
        miniGamesManager = Get<MiniGamesManager>();
    }
}
}
