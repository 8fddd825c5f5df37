/*
 * Schedules random-event popups by storing target times in PlayerPrefs as DateTime.ToBinary
 * strings, then compares them with the current time to show popups through PopUpManager. There are
 * two day-based definitions, each with a delay in days and a stored flag recording that it has
 * been shown. There is also one hourly event whose delay is a random number of hours in a range
 * set from the model. ScheduleRandomEvent never overwrites a stored time, so the show methods
 * delete a key before scheduling it again. The Try methods use popupManager, which is set in Init.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;


namespace Common.Managers
{
    class RandomEventDefinition
    {
        const string ALREADY_OPENED_PREFIX_ID = "randomevent.already.opened";


        public RandomEventDefinition(string callbackData, uint delay)
        {
            this.callbackData = callbackData;
            this.delay = delay;
        }

        public string callbackData;
        public uint delay;

        /// <summary>
        /// The flag is stored per callbackData. The setter writes 1 whatever value is assigned, so
        /// assigning false still marks the definition as opened.
        /// </summary>
        public bool openedOnceAlready
        {
            get { return PlayerPrefs.GetInt(ALREADY_OPENED_PREFIX_ID + callbackData, 0) == 1; }
            set { PlayerPrefs.SetInt(ALREADY_OPENED_PREFIX_ID + callbackData, 1); }
        }
    }

    public class RandomEventManager : Manager
    {
        const string PREF_KEY = "manager.randomevent.";

        /// <summary>
        /// The order matters: TryToShowDailyRandomEvent treats index 0 as the one-time first event
        /// and index 1 as the repeating follow-up.
        /// </summary>
        RandomEventDefinition[] definitions = new RandomEventDefinition[]
        {
            new RandomEventDefinition("firsttime", 1),
            new RandomEventDefinition("nexttime", 2)
        };

        private int hourlyMin;
        private int hourlyMax;

        private PopUpManager popupManager;

        public override Type[] GetDependencies()
        {
            return new Type[] { typeof (PopUpManager) };
        }

        public override void Init()
        {
            popupManager = Get<PopUpManager>();
        }

        public void SetRandomEvent(int days)
        {
            bool found = false;
            foreach (RandomEventDefinition definition in definitions)
            {
                if (definition.delay == days)
                {
                    found = true;
                }
            }
        }

        public void SetHourlyEvent(int hoursMin, int hoursMax)
        {
            hourlyMin = hoursMin;
            hourlyMax = hoursMax;
        }

        public void ScheduleRandomEventsInDays()
        {
            List<RandomEventDefinition> sortedDefinitions = new List<RandomEventDefinition>(definitions);
            // This sorts by delay, largest first. For delays 1 and 2, 2 - 1 = 1 places the 2-day
            // definition first; 1 - 2 wraps as a uint and casts back to -1.
            sortedDefinitions.Sort((RandomEventDefinition d1, RandomEventDefinition d2) =>
            {
                return (int)(d2.delay - d1.delay);
            });

            foreach (RandomEventDefinition definition in sortedDefinitions)
            {
                // The loop stops at the first definition already opened. Before any is shown, both
                // are scheduled. After the first is shown, only the 2-day one is scheduled before
                // the loop reaches the opened first definition and stops.
                if (definition.openedOnceAlready)
                {
                    break;
                }
                DateTime timeToSend = DateTime.Now.AddDays(definition.delay);
                ScheduleRandomEvent(definition.callbackData, timeToSend);
            }
        }

        public void ScheduleRandomEventsInHours()
        {
            // The integer Random.Range excludes its maximum, so a range of 1 to 3 yields 1 or 2
            // hours.
            int randomHour = UnityEngine.Random.Range(hourlyMin, hourlyMax);
            DateTime timeToSend = DateTime.Now.AddHours(randomHour);
            ScheduleRandomEvent("hourly", timeToSend);
        }

        private void ScheduleRandomEvent(string callbackData, DateTime time)
        {
            if (!PlayerPrefs.HasKey(PREF_KEY + callbackData))
            {
                // The time is stored only when no entry exists for this key. An earlier pending
                // time therefore wins over a new request.
                PlayerPrefs.SetString(PREF_KEY + callbackData, time.ToBinary().ToString());
            }
        }

        private void ResetRandomEvents()
        {
            PlayerPrefs.DeleteKey(PREF_KEY + "firsttime");
            PlayerPrefs.DeleteKey(PREF_KEY + "nexttime");
        }

        public void TryToShowHourlyEvent()
        {
            if (PlayerPrefs.HasKey(PREF_KEY + "hourly"))
            {
                DateTime timeNow = DateTime.Now;
                // The stored string is parsed back to the ToBinary value; a non-numeric value
                // makes Convert.ToInt64 throw.
                long timestamp = Convert.ToInt64(PlayerPrefs.GetString(PREF_KEY + "hourly"));
                DateTime timeWhenToShow = DateTime.FromBinary(timestamp);

                if (DateTime.Compare(timeNow, timeWhenToShow) >= 0)
                {
                    float rand = UnityEngine.Random.value;
                    float miniGameChance = Get<ModelManager>().timeBasedRandomEventSettings.ChanceToShowRandomMiniGame();
                    if (rand < miniGameChance)
                    {
                        popupManager.ShowRandomMiniGamePopUp();
                    }
                    else
                    {
                        popupManager.ShowRandomEventPopUp();
                    }
                    // The old key is removed first, because ScheduleRandomEvent skips keys that
                    // already exist.
                    PlayerPrefs.DeleteKey(PREF_KEY + "hourly");
                    ScheduleRandomEventsInHours();
                }
            }
        }
        public void TryToShowDailyRandomEvent()
        {
            DateTime timeNow = DateTime.Now;
            // The first event is shown at most once. After its flag is set, only the second
            // definition is checked on later calls.
            if (!definitions[0].openedOnceAlready)
            {
                if (PlayerPrefs.HasKey(PREF_KEY + definitions[0].callbackData))
                {
                    long timestamp = Convert.ToInt64(PlayerPrefs.GetString(PREF_KEY + definitions[0].callbackData));
                    DateTime timeWhenToShow = DateTime.FromBinary(timestamp);

                    if (DateTime.Compare(timeNow, timeWhenToShow) >= 0)
                    {
                        // The flag is set before the popup opens. The first definition's stored
                        // time is left in place, but this branch is not entered again.
                        definitions[0].openedOnceAlready = true;
                        popupManager.ShowRandomEventPopUp();
                    }
                }
            }
            else
            {
                if (PlayerPrefs.HasKey(PREF_KEY + definitions[1].callbackData))
                {
                    long timestamp = Convert.ToInt64(PlayerPrefs.GetString(PREF_KEY + definitions[1].callbackData));
                    DateTime timeWhenToShow = DateTime.FromBinary(timestamp);

                    if (DateTime.Compare(timeNow, timeWhenToShow) >= 0)
                    {
                        // The key is deleted so ScheduleRandomEventsInDays can write a new time.
                        // That reschedules only the 2-day event, because the first definition is
                        // already flagged.
                        PlayerPrefs.DeleteKey(PREF_KEY + definitions[1].callbackData);

                        popupManager.ShowRandomEventPopUp();
                        ScheduleRandomEventsInDays();
                    }
                }
            }


        }
    }
}
