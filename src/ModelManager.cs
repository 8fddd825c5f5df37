/*
 * Builds the list of settings modules for the model and keeps typed references to most of them in
 * public fields. PopUpManager and RandomEventManager reach timeBasedRandomEventSettings through
 * Get<ModelManager>(). ConstructModelModules fills the fields as it builds the list, so they stay
 * null until it has run.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Managers;

public class ModelManager : AbstractModelManager
{
	public RetentionNotificationsTextsModule retentionNotificationsTexts;
	public IOSAppURLModule iOSAppURL;
	public AdsFreeModule adsFree;
	public TimeBasedRateUsReminderModule timeBasedRateUs;

	public SimpleAdRequirementsModule simpleAdRequirements;
	public TimeBasedAdRequirementsModule timeBasedAdRequirements;
	public GlobalBannerModule globalBanner;

	public SeeOtherGamesModule sog;
	public FBFanpageModule fb;

	public ChatBotSettingsModule chatbotSettings;
    public TranslationSettingsModule translationSettings;
	public TimeBasedRandomEventModule timeBasedRandomEventSettings;
	public LevelBasedPopupReminderModule popupReminderSettings;
    public DatingSettingsModule datingSettings;

	protected override int modelVersion { get { return 7; }}

	protected override List<ModelModule> ConstructModelModules ()
	{
		List<ModelModule> result = new List<ModelModule> ();
		result.Add (retentionNotificationsTexts = new RetentionNotificationsTextsModule ());
		result.Add (adsFree = new AdsFreeModule());
		result.Add (iOSAppURL = new IOSAppURLModule()); 
		result.Add (timeBasedRateUs = new TimeBasedRateUsReminderModule());
		result.Add (chatbotSettings = new ChatBotSettingsModule ());
        result.Add(translationSettings = new TranslationSettingsModule());
		result.Add (timeBasedRandomEventSettings = new TimeBasedRandomEventModule());
		result.Add(popupReminderSettings = new LevelBasedPopupReminderModule ());
        result.Add(datingSettings = new DatingSettingsModule());


		{
			// The two ad modules get different page lists: one includes "title" and the other
			// "home", alongside "undefined".
			List<string> disabledPages = new List<string>() { "undefined", "title"};
			result.Add(simpleAdRequirements = new SimpleAdRequirementsModule(disabledPages));

			List<string> disabledTimeBasedPages = new List<string>() { "undefined", "home" };
			result.Add(timeBasedAdRequirements = new TimeBasedAdRequirementsModule(disabledTimeBasedPages));
			result.Add(globalBanner = new GlobalBannerModule());
		}
		// These two modules are not kept in fields, so they are reachable only through the
		// returned list.
		result.Add (new TapjoyPlacementsModule (new string[]{"Title", "Title_nofloor"}));
		result.Add (new AdWaterfallOrdersModule ());
		result.Add (sog = new SeeOtherGamesModule());
		result.Add (fb = new FBFanpageModule());
		return result;
	}
}
