/*
 * Tracks relationship level, love progress and which home object is shown, and saves them in
 * PlayerPrefs on pause and quit. Love decays in steps: while the game runs, UpdateLove adds the
 * level's negative per-step amount every decreaseTimer seconds. At Init or resume, the time since
 * the saved quit timestamp is turned into whole steps and applied at once. AddLove and
 * CheckLoveProgress carry leftover love into the next level once the level's limit is reached, and
 * CheckLoveProgress also asks CutScenesManager for 50% and 100% scenes. ResetProgress clears its
 * own and other managers' saved progress and returns to boyfriend choice.
 */
using UnityEngine;
using System;
using Common.Utils;
using Common.Behaviours;

namespace Common.Managers
{
    public class GameProgressManager : Manager
    {
        const string PREF_KEY = "manager.gameprogress.";

        public const int MINI_GAME_LOVE_BASE = 1;

        /// <summary>
        /// Saved as its int value, so reordering the members changes what old saves load as.
        /// </summary>
        public enum HomeStatus
        {
            SINGLE,
            WITH_BOYFRIEND,
            WITH_DOG,
            WITH_BABY
        }

        [Header("Home")]
        public GameObject homeSingle;
        public GameObject homeBoy;
        public GameObject homeDog;
        public GameObject homeBaby;
        public HomeStatus homeStatus;

        [Header("Makeup")]
        public bool makeupActive;

        [Header("Level progress")]
        public int level;
        public int loveProgress;
        /// <summary>
        /// Starts at 0, so the first Update already applies one decay step.
        /// </summary>
        float timer;

        public int[] loveMax = { 10, 20, 30 };
        public int[] decreasePerMin = { 0, 1, 2, 3 };
        /// <summary>
        /// Time between decay steps; Init replaces it with the model setting.
        /// </summary>
        public float decreaseTimer = 60;

        DateTime lastTimePlayed;
        /// <summary>
        /// Timestamps from Misc.GetTimeStamp; their difference divided by decreaseTimer gives the
        /// number of elapsed decay steps.
        /// </summary>
        public int lastTimeStamp;
        public int currentTimeStamp;
        int lastTimeMinutes;
        MenuManager menuManager;
        CutScenesManager cutScenesManager;
        MiniGamesManager miniGamesManager;
        BoyfriendsManager boyfriendsManager;

        ModelManager modelManager;

        /// <summary>
        /// AddLove sets plannedLoveToAdd to the base amount and adds makeup bonuses to
        /// plannedExtraLoveToAdd, which is not reset in this class.
        /// </summary>
        public int plannedLoveToAdd = 0;
        public int plannedExtraLoveToAdd = 0;

        /// <summary>
        /// Limit for the current level; a level past the end of loveMax makes the read throw.
        /// </summary>
        public int loveMaxProgress
        {
            get
            {
                return loveMax[level];
            }
        }

        /// <summary>
        /// Load must come first so that the decay below uses the saved level, love and quit time.
        /// </summary>
        public override void Init()
        {
            boyfriendsManager = Get<BoyfriendsManager>();
            menuManager = Get<MenuManager>();
            cutScenesManager = Get<CutScenesManager>();
            miniGamesManager = Get<MiniGamesManager>();

            modelManager = Get<ModelManager>();

            Load();

            decreaseTimer = modelManager.datingSettings.GetLoveDecreasePerTime();

            // Settings are read before the offline decay, so a cold start decays with the same
            // values as a resume.
            for (int i = 0; i < 4; i++)
            {
                loveMax[i] = modelManager.datingSettings.GetLoveLevelLimit(i);

                decreasePerMin[i] = modelManager.datingSettings.GetLoveDecreasePerLevel(i);
            }

            // Example: decreaseTimer 60 and a difference of 150 give 2.5, floored to 2 steps, and
            // at level 2 with -2 per step love drops by 4. Because decreaseTimer is a float, the
            // division is not an integer division.
            lastTimeMinutes = Mathf.FloorToInt((currentTimeStamp - lastTimeStamp) / decreaseTimer);

            if (loveProgress > 0 && lastTimeMinutes > 0)
            {
                // The decay value is negative, so this subtracts love.
                loveProgress += decreasePerMin[level] * lastTimeMinutes;
            }
            // Decay can overshoot, e.g. love 3 minus 4, so the result is clamped to 0.
            if (loveProgress < 0)
            {
                loveProgress = 0;
            }

            CheckHomeProgress();
        }

        void Update()
        {
            UpdateLove();
        }

        private void UpdateLove()
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                // A single tick can take love below zero, e.g. 1 plus -3 gives -2; the next tick
                // takes the else branch and sets it to 0.
                if (loveProgress > 0)
                {
                    loveProgress += decreasePerMin[level];
                }
                else
                {
                    loveProgress = 0;
                }

                timer = decreaseTimer;

                // Each tick also forces a garbage collection and unloads unused assets.
                GC.Collect();
                Resources.UnloadUnusedAssets();
            }
        }

        // used when need to show popupReminder message(no extra love) before adding love to check an amount of added love
        public void AddLove(float howMuch)
        {
            // The cast truncates, so 2.9 adds 2. At most one level is gained per call: at level 1
            // with a limit of 100, love 90 plus 30 becomes 20 at level 2.
            plannedLoveToAdd = (int)howMuch;

            loveProgress += (int)howMuch;
            if (loveProgress < 0)
            {
                loveProgress = 0;
            }

            // extra power
            if (makeupActive)
            {
                // The makeup bonus is added after the clamp and counts toward the level check
                // below.
                loveProgress += Get<ModelManager>().popupReminderSettings.MakeupPower();
                plannedExtraLoveToAdd += Get<ModelManager>().popupReminderSettings.MakeupPower();
            }

            if (level < 4 && loveProgress >= loveMax[level])
            {
                loveProgress -= loveMax[level];
                level++;
            }
        }

        public void EnableBoy()
        {
            homeStatus = HomeStatus.WITH_BOYFRIEND;
            CheckHomeProgress();
        }

        public void EnableDog()
        {
            homeStatus = HomeStatus.WITH_DOG;

            CheckHomeProgress();
        }

        public void EnableBaby()
        {
            homeStatus = HomeStatus.WITH_BABY;

            CheckHomeProgress();
        }

        /// <summary>
        /// Exactly one home object is active for each known status; a stored value outside the enum
        /// leaves all four as they were.
        /// </summary>
        private void CheckHomeProgress()
        {
            switch (homeStatus)
            {
                case HomeStatus.SINGLE:
                    homeSingle.SetActive(true);
                    homeBoy.SetActive(false);
                    homeDog.SetActive(false);
                    homeBaby.SetActive(false);
                    break;
                case HomeStatus.WITH_BOYFRIEND:
                    homeSingle.SetActive(false);
                    homeBoy.SetActive(true);
                    homeDog.SetActive(false);
                    homeBaby.SetActive(false);
                    break;
                case HomeStatus.WITH_DOG:
                    homeSingle.SetActive(false);
                    homeBoy.SetActive(false);
                    homeDog.SetActive(true);
                    homeBaby.SetActive(false);
                    break;
                case HomeStatus.WITH_BABY:
                    homeSingle.SetActive(false);
                    homeBoy.SetActive(false);
                    homeDog.SetActive(false);
                    homeBaby.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Unlike AddLove, a level-up here also asks for a 100% cut scene, but only from level 2
        /// on, so reaching level 1 shows none.
        /// </summary>
        public void CheckLoveProgress()
        {
            // As in AddLove, level 4 is the top.
            if (level < 4 && loveProgress >= loveMax[level])
            {
                loveProgress -= loveMax[level];
                level++;

                if (level > 1)
                    ShowCutSceneAt100Percent();
            }
            else if (loveProgress >= loveMax[level] / 2)
            {
                ShowCutSceneAt50Percent();
            }
        }

        public void TryToShowFirstCutscene()
        {
            // Index 4 is fixed, so cutScenesList needs at least five entries.
            if (!cutScenesManager.cutScenesList[4].showed)
            {
                cutScenesManager.ChooseCutSceneNo(4);
                menuManager.GoToCutScene();
            }
        }

        public void ShowCutSceneAt100Percent()
        {
            int cutSceneIndex = cutScenesManager.Get100PercentCutSceneIndex();
            if (cutSceneIndex != -1)
            {
                cutScenesManager.ChooseCutSceneNo(cutSceneIndex);
                menuManager.GoToCutScene();
            }
        }

        public void ShowCutSceneAt50Percent()
        {
            // Integer division: a limit of 101 gives a threshold of 50.
            if (loveProgress >= loveMax[level] / 2)
            {
                int cutSceneIndex = cutScenesManager.Get50PercentCutSceneIndex();
                if (cutSceneIndex != -1)
                {
                    cutScenesManager.ChooseCutSceneNo(cutSceneIndex);
                    menuManager.GoToCutScene();
                }
            }
        }

        /// <summary>
        /// Clears this manager's keys and those of the mini-game, cut scene and boyfriend managers,
        /// then reloads and opens boyfriend choice. The quit timestamp is kept, so the next offline
        /// decay still counts from the last save.
        /// </summary>
        public void ResetProgress()
        {
            MonoBehaviourSingleton<DeveloperModeBehaviour>.get.DeveloperOff();

            PlayerPrefs.DeleteKey("minigames.completed.count");

            PlayerPrefs.DeleteKey(PREF_KEY + "homeStatus");
            PlayerPrefs.DeleteKey(PREF_KEY + "level");
            PlayerPrefs.DeleteKey(PREF_KEY + "loveProgress");

            miniGamesManager.ResetProgress();
            cutScenesManager.ResetProgress();
            boyfriendsManager.ResetProgress();

            Load();
            CheckHomeProgress();

            Get<MenuManager>().GoToChooseBoy();
        }

        private void Save()
        {
            PlayerPrefs.SetInt(PREF_KEY + "homeStatus", (int)homeStatus);

            PlayerPrefs.SetInt(PREF_KEY + "level", level);
            PlayerPrefs.SetInt(PREF_KEY + "loveProgress", loveProgress);

            // Init and resume measure offline decay from this stored quit time.
            PlayerPrefs.SetInt(PREF_KEY + "quittimestamp", Misc.GetTimeStamp());
        }

        private void Load()
        {
            homeStatus = (HomeStatus)PlayerPrefs.GetInt(PREF_KEY + "homeStatus", 0);

            level = PlayerPrefs.GetInt(PREF_KEY + "level", 0);
            loveProgress = PlayerPrefs.GetInt(PREF_KEY + "loveProgress", 0);

            // With no saved quit time the default is now, so the elapsed time is zero.
            lastTimeStamp = PlayerPrefs.GetInt(PREF_KEY + "quittimestamp", Misc.GetTimeStamp());
            currentTimeStamp = Misc.GetTimeStamp();
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
            else
            {
                // Reloads what the pause just saved and refreshes currentTimeStamp, then applies
                // the offline decay in the same way Init does.
                Load();

                lastTimeMinutes = Mathf.FloorToInt((currentTimeStamp - lastTimeStamp) / decreaseTimer);

                if (loveProgress > 0 && lastTimeMinutes > 0)
                {
                    loveProgress += decreasePerMin[level] * lastTimeMinutes;
                }
                if (loveProgress < 0)
                {
                    loveProgress = 0;
                }
            }
        }

        void OnApplicationQuit()
        {
            Save();
        }
    }
}
