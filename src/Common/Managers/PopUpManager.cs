/*
 * Keeps a history of popup screens and shows or hides them with Animator transitions. The screens
 * array is indexed by PopUpStates values. GoToPopUpNo pushes the matching screen through GoToMenu,
 * and a number greater than screens.Length pops through GoBack instead. Animate activates a
 * screen, sets its Canvas sort order to the current history size, and sets an Animator bool to
 * show or hide it. Random event popups are chosen from entries whose level requirement is met by
 * GameProgressManager's level. That manager is fetched in Init, so random-event calls need Init to
 * have run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Common.Managers
{
    public class PopUpManager : Manager
    {
        /// <summary>
        /// Each slot must sit at the index of its PopUpStates value, since GoToPopUpNo indexes this
        /// array with the enum's number.
        /// </summary>
        public GameObject[] screens;

        [Serializable]
        public struct RandomEvent
        {
            public PopUpStates popup;
            public int neededLevelToShow;
        }

        /// <summary>
        /// This is the pool for ShowRandomEventPopUp; each entry becomes eligible once the player's
        /// level reaches neededLevelToShow.
        /// </summary>
        public RandomEvent[] randomEventPopUps;

        public enum PopUpStates
        {
            loading = 0,
            whatsYourName = 1,
            rateUs = 2,
            film = 3,
            dinner = 4,
            gift = 5,
            invite = 6,
            goingOutside = 7,
            broke = 8,
            flowers = 9,
            support = 10,
            thanksForRating = 11,
            settings = 12,
            changeYourName = 13,
            applymakeup = 14,
            changeclothes = 15,
            TUTORIALGotboyfriend = 16,
            TUTORIALLoveslider = 17,
            levelUp = 18,
            unlockClothes = 19,
            randomMiniGame = 20,

            /// <summary>
            /// With fewer than 9999 screens, this value is greater than screens.Length, so
            /// GoToPopUpNo treats it as GoBack.
            /// </summary>
            back = 9999,
        }

        [SerializeField]
        string m_animationPropertyName;

        [SerializeField]
        GameObject m_initialScreen;

        /// <summary>
        /// The last element is the screen on top. Awake seeds the first element with the initial
        /// screen.
        /// </summary>
        [SerializeField]
        List<GameObject> m_navigationHistory;

        GameProgressManager gameProgressManager;
        MiniGamesManager miniGamesManager;

        public override Type[] GetDependencies()
        {
            return new Type[] { typeof (GameProgressManager) };
        }

        public void GoBack()
        {
            // At least one entry always stays, so the initial screen is never popped.
            if (m_navigationHistory.Count > 1)
            {
                int index = m_navigationHistory.Count - 1;

                // The screen below is animated in before the top entry is removed, so it gets the
                // larger sort order. For example, with a count of 3 it gets order 3, then the
                // closing screen gets order 2 after removal. The revealed screen therefore draws
                // above the one animating out.
                Animate(m_navigationHistory[index - 1], true);

                GameObject current = m_navigationHistory[index];
                m_navigationHistory.RemoveAt(index);

                Animate(current, false);
            }
        }

        public void ShowInitial()
        {
            GoToPopUpNo((int)PopUpStates.loading);
        }

        public void ShowWhatsYourName()
        {
            GoToPopUpNo((int)PopUpStates.whatsYourName);
        }

        public void ShowRateUs()
        {
            GoToPopUpNo((int)PopUpStates.rateUs);
        }

        public void ShowApplyMakeup()
        {
            GoToPopUpNo((int)PopUpStates.applymakeup);
        }

        public void ShowChangeClothes()
        {
            GoToPopUpNo((int)PopUpStates.changeclothes);
        }

        public void ShowFilm()
        {
            GoToPopUpNo((int)PopUpStates.film);
        }

        public void ShowDinner()
        {
            GoToPopUpNo((int)PopUpStates.dinner);
        }

        public void ShowGift()
        {
            GoToPopUpNo((int)PopUpStates.gift);
        }

        public void ShowInvite()
        {
            GoToPopUpNo((int)PopUpStates.invite);
        }

        public void ShowGoingOutside()
        {
            GoToPopUpNo((int)PopUpStates.goingOutside);
        }

        public void ShowBroke()
        {
            GoToPopUpNo((int)PopUpStates.broke);
        }

        public void ShowFlowers()
        {
            GoToPopUpNo((int)PopUpStates.flowers);
        }

        public void ShowSupport()
        {
            GoToPopUpNo((int)PopUpStates.support);
        }

        public void ShowThanksForRating()
        {
            GoToPopUpNo((int)PopUpStates.thanksForRating);
        }

        public void ShowTutorial()
        {
            GoToPopUpNo((int)PopUpStates.TUTORIALGotboyfriend);
        }

        public void ShowLevelUp()
        {
            GoToPopUpNo((int)PopUpStates.levelUp);
        }

        public void ShowUnlockClothes()
        {
            GoToPopUpNo((int)PopUpStates.unlockClothes);
        }

        public void ShowRandomMiniGamePopUp()
        {
            GoToPopUpNo((int)PopUpStates.randomMiniGame);
        }

        public void ShowDevRandomEvent()
        {
            float rand = UnityEngine.Random.value;
            // Random.value lies in [0, 1]. With a chance of 0.5, a roll of 0.3 shows a minigame
            // and a roll of 0.7 shows an event.
            float miniGameChance = Get<ModelManager>().timeBasedRandomEventSettings.ChanceToShowRandomMiniGame();
            if (rand < miniGameChance)
            {
                ShowRandomMiniGamePopUp();
            }
            else
            {
                ShowRandomEventPopUp();
            }
        }

        public void ShowRandomEventPopUp()
        {
            List<int> randomEvents = new List<int>();
            int curLevel = gameProgressManager.level;

            // Indices into randomEventPopUps are collected, not the popups, so the chosen entry is
            // looked up afterwards.
            for (int i = 0; i < randomEventPopUps.Length; i++)
            {
                if (curLevel >= randomEventPopUps[i].neededLevelToShow)
                {
                    randomEvents.Add(i);
                }
            }


            // If no event meets the level requirement, a minigame popup is shown instead.
            if (randomEvents.Count == 0)
            {
                ShowRandomMiniGamePopUp();
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so each eligible index is
                // equally likely.
                int randomIndex = randomEvents[UnityEngine.Random.Range(0, randomEvents.Count)];
                PopUpStates popup = randomEventPopUps[randomIndex].popup;
                GoToPopUpNo((int)popup);
            }
        }

        public void GoToMenu(GameObject target)
        {
            if (target == null)
            {
                return;
            }

            // The previous top screen is animated out but stays in the history, so GoBack can
            // bring it back.
            if (m_navigationHistory.Count > 0)
            {
                Animate(m_navigationHistory[m_navigationHistory.Count - 1], false);
            }

            // Nothing prevents pushing a screen that is already in the history; it is simply added
            // again.
            m_navigationHistory.Add(target);

            Animate(target, true);
        }

        public void GoToPopUpNo(int popupNo)
        {
            if (popupNo > screens.Length)
            {
                GoBack();
            }
            else
            {
                GoToMenu(screens[popupNo]);
            }
        }

        private void Animate(GameObject target, bool direction)
        {
            if (target == null)
            {
                return;
            }

            // The target is activated even when hiding so its Animator can play the hide
            // transition; nothing here deactivates it.
            target.SetActive(true);

            Canvas targetCanvas = target.GetComponent<Canvas>();
            if (targetCanvas != null)
            {
                targetCanvas.overrideSorting = true;
                // The sort order is the history size at call time, so a screen pushed by GoToMenu
                // draws above those already in the history.
                targetCanvas.sortingOrder = m_navigationHistory.Count;
            }

            Animator animator = target.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool(m_animationPropertyName, direction);
            }
        }

        void Awake()
        {
            // The serialized list is replaced at Awake, so the history always starts with just the
            // initial screen.
            m_navigationHistory = new List<GameObject>
		    {
			    m_initialScreen
		    };
        }

        public override void Init()
        {
            gameProgressManager = Get<GameProgressManager>();
        }
    }
}
