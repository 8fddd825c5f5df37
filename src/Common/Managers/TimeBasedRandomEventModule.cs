/*
 * Declares model keys with default values for random-event timing and the minigame chance. When
 * the model arrives, it pushes these values into RandomEventManager and schedules an hourly event.
 * ChanceToShowRandomMiniGame reads the current chance for PopUpManager and RandomEventManager.
 */
using Common;
using Common.Model;
using Common.Managers;
using UnityEngine;

namespace Common.Managers
{
    public class TimeBasedRandomEventModule : ModelModule
    {
        string keyFirstTimeRandomEvent()
        {
            return "randomevent.show.firsttime";
        }
        string keyNextTimeRandomEvent()
        {
            return "randomevent.show.nexttime";
        }
        string keyHourlyMinTimeRandomEvent()
        {
            return "randomevent.show.hourly.time.min";
        }
        string keyHourlyMaxTimeRandomEvent()
        {
            return "randomevent.show.hourly.time.max";
        }
        string keyChanceToShowRandomMiniGame()
        {
            return "randomevent.minigame.chance";
        }

        public override void FillModelDescription(ModelDescription descriptions)
        {
            // The defaults are 1 and 2 days, hourly bounds of 1 and 3, and a minigame chance of
            // 0.5. With Random.Range's exclusive maximum, the default hourly delay is 1 or 2
            // hours.
            descriptions.AddDescription(keyFirstTimeRandomEvent(), 1);
            descriptions.AddDescription(keyNextTimeRandomEvent(), 2);
            descriptions.AddDescription(keyHourlyMinTimeRandomEvent(), 1);
            descriptions.AddDescription(keyHourlyMaxTimeRandomEvent(), 3);
            descriptions.AddDescription(keyChanceToShowRandomMiniGame(), 0.5f);
        }

        public override void OnModelDownloaded()
        {
            RandomEventManager randomEventManager = Manager.Get<RandomEventManager>();
            randomEventManager.SetRandomEvent(settings.GetInt(keyFirstTimeRandomEvent()));
            randomEventManager.SetRandomEvent(settings.GetInt(keyNextTimeRandomEvent()));

            randomEventManager.SetHourlyEvent(settings.GetInt(keyHourlyMinTimeRandomEvent()), 
                settings.GetInt(keyHourlyMaxTimeRandomEvent()));
            // An hourly time already stored is kept, since scheduling only writes a missing key.
            randomEventManager.ScheduleRandomEventsInHours();
        }

        public float ChanceToShowRandomMiniGame()
        {
            return settings.GetFloat(keyChanceToShowRandomMiniGame());
        }
    }
}
