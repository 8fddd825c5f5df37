/*
 * Each of these modules has empty bodies for both overrides, so each goes through
 * AbstractModelManager.Init's three passes (describe, receive settings, react) without effect.
 * They add no keys, so a GetInt or GetFloat call for a key that none of them describes, and that
 * has no parsable downloaded value, would throw KeyNotFoundException from the defaults lookup. The
 * settings field still gets set on each one in the second pass.
 */
using System.Collections.Generic;
using Common.Model;

namespace Common.Managers
{
    // The modules of services that are not rebuilt here (notifications, store links, ads,
    // Tapjoy, rate-us, Facebook, chat bot, translation): ModelManager builds them, nothing reads them,
    // and they give no defaults.

    public class RetentionNotificationsTextsModule : ModelModule
    {
        /// <summary>
        /// Adds no keys to the shared ModelDescription, so the defaults dictionary is the same
        /// after this call as before it.
        /// </summary>
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        /// <summary>
        /// Runs only after every module has its settings, but this one reads nothing from them.
        /// </summary>
        public override void OnModelDownloaded()
        {
        }
    }

    public class IOSAppURLModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class AdsFreeModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class TimeBasedRateUsReminderModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class SimpleAdRequirementsModule : ModelModule
    {
        /// <summary>
        /// The list passed in is not stored, and the base constructor runs as usual, so the module
        /// behaves the same whatever list it gets.
        /// </summary>
        public SimpleAdRequirementsModule(List<string> disabledPages)
        {
        }

        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class TimeBasedAdRequirementsModule : ModelModule
    {
        public TimeBasedAdRequirementsModule(List<string> disabledPages)
        {
        }

        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class GlobalBannerModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class SeeOtherGamesModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class FBFanpageModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class ChatBotSettingsModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class TranslationSettingsModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class TapjoyPlacementsModule : ModelModule
    {
        /// <summary>
        /// The placements array is not kept, so every instance behaves the same.
        /// </summary>
        public TapjoyPlacementsModule(string[] placements)
        {
        }

        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }

    public class AdWaterfallOrdersModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }
}
