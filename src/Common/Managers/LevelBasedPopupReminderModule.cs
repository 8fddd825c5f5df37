/*
 * Registers default values for four remotely configurable settings and reads them back through
 * settings to answer two questions: whether the makeup reminder and whether the change-clothes
 * reminder should show now. Both decisions compare a PlayerPrefs counter with a configured period
 * using a remainder test. The makeup check uses the completed mini-game count that
 * MiniGamesManager increments, and the clothes check uses the value GirlManager sets when an
 * outfit is committed.
 */
using Common.Model;
using UnityEngine;

namespace Common.Managers {
public class LevelBasedPopupReminderModule : ModelModule {
	private const string shownMakeupReminderPrefID = "shownMakeupReminder";
	private const string appliedMakeupAlreadyPrefID = "appliedMakeupAlreadyPrefID";

    private string keyMakeupPower()
    {
		return "makeup.power";
    }
    private string keyChangeClothesReminder()
    {
		return "changeclothes.reminder";
    }

    private string keyMakeupReminderFirstLevel()
    {
		return "makeup.reminder.firstlevel";
    }

    private string keyMakeupReminderNextLevelDivider()
    {
		return "makeup.reminder.nextleveldivider";
    }
    
	/*
	 * default values, if remote config failes to download
     */
    public override void FillModelDescription(ModelDescription descriptions) {

        // With these defaults the makeup reminder first shows at 4 completed mini-games and then
        // every 8 after that (12, 20, ...).
        descriptions.AddDescription(keyMakeupReminderFirstLevel (), 4);
       
        descriptions.AddDescription(keyMakeupReminderNextLevelDivider (), 8);

		descriptions.AddDescription(keyMakeupPower (), 10);

		descriptions.AddDescription(keyChangeClothesReminder (), 3);
		

    }

    public override void OnModelDownloaded() {

	}

	public int MakeupPower()
    {
        return settings.GetInt(keyMakeupPower());
    }
	
	public bool HasToShowMakeupReminder()
    {
		// Falls back to 1 when no mini-game was ever completed.
		int completedMinigamesCount = PlayerPrefs.GetInt("minigames.completed.count", 1);
		int level = settings.GetInt(keyMakeupReminderFirstLevel());
		int nextLevelDivider = settings.GetInt(keyMakeupReminderNextLevelDivider());


        Debug.Log("MakeUp: " + completedMinigamesCount + " " + level + " " + nextLevelDivider + " " + (completedMinigamesCount - level)%nextLevelDivider);

		// Trace with the defaults: 4 matches the first level, 12 gives (12-4)%8 = 0 and shows, 7
		// gives 3 and does not. Counts below the first level give a negative remainder such as
		// (1-4)%8 = -3, so they never show. nextLevelDivider must be non-zero.
		if (completedMinigamesCount == level || (completedMinigamesCount - level) % nextLevelDivider == 0)
        {
            Debug.Log("showing");
			return true;
        }

		return false;
	}

    public bool HasToShowChangeClothesReminder()
    {
        // Reads the value GirlManager.ChangeOutfit sets to 1, defaulting to 1 when it was never
        // set.
        int clothesChanged = PlayerPrefs.GetInt("minigames.new.clothes", 1);
        // The setting is shifted by one, so the default 3 gives a divider of 4 and a value of 1
        // gives 1 % 4 = 1, which does not show; a setting of 0 gives a divider of 1, which shows
        // every time.
        int divider = settings.GetInt(keyChangeClothesReminder()) + 1;

        // A setting of -1 would make the divider 0, so it is replaced with 1 to keep the remainder
        // defined.
        if(divider == 0)
            divider = 1;
        

        Debug.Log("ChangeClothes: " + clothesChanged + " "+ divider + " " + (clothesChanged) % divider);


        if (clothesChanged % divider == 0)
        {
            Debug.Log("showing");
            // Clears GirlManager's flag so the commit that prompted this reminder is counted as
            // handled.
            Manager.Get<GirlManager>().outfitChanged = false;
            return true;
        }

        return false;
    }
    
    
}
}
