/*
 * Registers the dating tuning keys with default values in a ModelDescription and reads them back
 * through typed getters on the inherited settings. Each key comes from one builder method that
 * both registration and lookup call, so the two use the same string. The level-based keys are
 * registered for levels 0 to 3 only.
 */
using Common.Model;

namespace Common.Managers
{
    public class DatingSettingsModule : ModelModule
    {
        public DatingSettingsModule() : base()
        {

        }

        /// <summary>
        /// For level 2 this gives "love.level.limit.2".
        /// </summary>
        string keyLoveLevelLimit(int level)
        {
            return "love.level.limit." + level.ToString();
        }

        string keyLoveDecreasePerTime()
        {
            return "love.decrease.per.time";
        }

        string keyLoveDecreasePerLevel(int level)
        {
            return "love.decrease.per.level." + level.ToString();
        }

        string keyBodyOutfitUnlockedAmount()
        {
            return "clothes.body.unlocked";
        }

        string keyShortsOutfitUnlockedAmount()
        {
            return "clothes.shorts.unlocked";
        }

        string keyShoeOutfitUnlockedAmount()
        {
            return "clothes.shoe.unlocked";
        }

        string keyBlackBGCooldown()
        {
            return "blackbg.cooldown";
        }

        /// <summary>
        /// Love limits default to 1, 100, 300 and 600 for levels 0 to 3, and GameProgressManager
        /// copies them into loveMax.
        /// </summary>
        public override void FillModelDescription(ModelDescription descriptions)
        {
            descriptions.AddDescription(keyLoveLevelLimit(0), 1);
            descriptions.AddDescription(keyLoveLevelLimit(1), 100);
            descriptions.AddDescription(keyLoveLevelLimit(2), 300);
            descriptions.AddDescription(keyLoveLevelLimit(3), 600);
            // This default of 60 becomes GameProgressManager.decreaseTimer, the time between decay
            // steps.
            descriptions.AddDescription(keyLoveDecreasePerTime(), 60f);

            // The decrease values are negative because GameProgressManager adds them to love, so
            // level 3 loses 3 per step.
            descriptions.AddDescription(keyLoveDecreasePerLevel(0), 0);
            descriptions.AddDescription(keyLoveDecreasePerLevel(1), -1);
            descriptions.AddDescription(keyLoveDecreasePerLevel(2), -2);
            descriptions.AddDescription(keyLoveDecreasePerLevel(3), -3);

            descriptions.AddDescription(keyBodyOutfitUnlockedAmount(), 2);
            descriptions.AddDescription(keyShortsOutfitUnlockedAmount(), 2);
            descriptions.AddDescription(keyShoeOutfitUnlockedAmount(), 2);

            descriptions.AddDescription(keyBlackBGCooldown(), 2f);
        }

        public override void OnModelDownloaded()
        {

        }

        public int GetLoveLevelLimit(int level)
        {
            return settings.GetInt(keyLoveLevelLimit(level));
        }

        public float GetLoveDecreasePerTime()
        {
            return settings.GetFloat(keyLoveDecreasePerTime());
        }

        public int GetLoveDecreasePerLevel(int level)
        {
            return settings.GetInt(keyLoveDecreasePerLevel(level));
        }

        public int GetBodyUnlockedAmount()
        {
            return settings.GetInt(keyBodyOutfitUnlockedAmount());
        }

        public int GetShortsUnlockedAmount()
        {
            return settings.GetInt(keyShortsOutfitUnlockedAmount());
        }

        public int GetShoeUnlockedAmount()
        {
            return settings.GetInt(keyShoeOutfitUnlockedAmount());
        }

        public float GetBlackBGCooldown()
        {
            return settings.GetFloat(keyBlackBGCooldown());
        }
    }
}
