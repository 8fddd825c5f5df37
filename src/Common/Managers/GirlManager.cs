/*
 * Tracks the chosen heroine (name, index and whether one was chosen) and the clothing shown in
 * three slots (body, shorts, shoe), together with per-slot unlocked flags, all stored in
 * PlayerPrefs under keys starting with "manager.girl.". Init loads the saved state first and then
 * marks every girl's preset pieces unlocked, so presets stay available even when saved flags read
 * 0. SetGirl copies one girl's preset into the current and last-committed indexes, while
 * ChangeOutfit commits browsed indexes and raises change flags. Save runs on pause and on quit and
 * writes the last-committed indexes, so indexes browsed without a ChangeOutfit call are not kept.
 */
using UnityEngine;

namespace Common.Managers {
    public class GirlManager : Manager {
        /// <summary>
        /// Prefix for every PlayerPrefs key this class reads or writes, e.g.
        /// "manager.girl.body.unlocked.3".
        /// </summary>
        const string PREF_ID = "manager.girl.";
        public Girl[] girls;
        public string choosedGirlName;
        public int choosedGirlIndex;
        public bool choosed;
        /// <summary>
        /// Each preset array is read as [0] body, [1] shorts and [2] shoe, so each needs at least
        /// three entries and every value must be a valid index into the matching unlocked array.
        /// </summary>
        public int[] coolGirlOutfitIndexes;
        public int[] fashionGirlOutfitIndexes;
        public int[] geekGirlOutfitIndexes;
        public int[] successGirlOutfitIndexes;
        /// <summary>
        /// Indexed by outfit index; Load and Save only touch as many flags as the array already
        /// holds, so its length fixes how many body outfits exist.
        /// </summary>
        [HideInInspector]
        public bool[] bodyUnlockedIndexes;
        [HideInInspector]
        public bool[] shortsUnlockedIndexes;
        [HideInInspector]
        public bool[] shoeUnlockedIndexes;
        /// <summary>
        /// Current indexes may step one past either end while the player cycles outfits; the
        /// IsUnlockedCurrent methods wrap them back into range.
        /// </summary>
        public int bodyOutfitIndex;
        public int shortsOutfitIndex;
        public int shoeOutfitIndex;
        /// <summary>
        /// Last committed indexes; Save persists these, and ChangeOutfit compares against them to
        /// detect a change.
        /// </summary>
        public int lastBodyOutfitIndex;
        public int lastShortsOutfitIndex;
        public int lastShoeOutfitIndex;
        /// <summary>
        /// Cleared by LevelBasedPopupReminderModule when it decides to show the change-clothes
        /// reminder.
        /// </summary>
        public bool outfitChanged;

        [System.Serializable]
        public struct Girl {
            public string name;
            public string nameTranslationID;
            public string story;
            public string storyTranslationID;
        }

        /// <summary>
        /// Order matters: Load overwrites the unlocked arrays from PlayerPrefs, so unlocking the
        /// defaults must come after it.
        /// </summary>
        public override void Init() {
            Load();
            UnlockDefaultClothes();
        }

        /// <summary>
        /// Null or empty names are stored unchanged; otherwise only the first character is
        /// upper-cased, e.g. "anna" becomes "Anna" and "mARY" becomes "MARY".
        /// </summary>
        public void SetGirlName(string name) {
            if (string.IsNullOrEmpty(name)) {
                choosedGirlName = name;
                return;
            }

            char[] nameChars = name.ToCharArray();
            nameChars[0] = char.ToUpper(nameChars[0]);
            choosedGirlName = new string(nameChars);
        }

        /// <summary>
        /// Maps index 0 to the success preset, 1 to cool, 2 to fashion and 3 to geek; any other
        /// index leaves the current outfit as it is but still marks a girl as chosen.
        /// </summary>
        public void SetGirl(int index) {
            choosedGirlIndex = index;

            if (choosedGirlIndex == 0) {
                bodyOutfitIndex = successGirlOutfitIndexes[0];
                shortsOutfitIndex = successGirlOutfitIndexes[1];
                shoeOutfitIndex = successGirlOutfitIndexes[2];
            } else if (choosedGirlIndex == 1) {
                bodyOutfitIndex = coolGirlOutfitIndexes[0];
                shortsOutfitIndex = coolGirlOutfitIndexes[1];
                shoeOutfitIndex = coolGirlOutfitIndexes[2];
            } else if (choosedGirlIndex == 2) {
                bodyOutfitIndex = fashionGirlOutfitIndexes[0];
                shortsOutfitIndex = fashionGirlOutfitIndexes[1];
                shoeOutfitIndex = fashionGirlOutfitIndexes[2];
            } else if (choosedGirlIndex == 3) {
                bodyOutfitIndex = geekGirlOutfitIndexes[0];
                shortsOutfitIndex = geekGirlOutfitIndexes[1];
                shoeOutfitIndex = geekGirlOutfitIndexes[2];
            }

            // Syncing the last indexes keeps ChangeOutfit from treating the preset as a player
            // change.
            lastBodyOutfitIndex = bodyOutfitIndex;
            lastShortsOutfitIndex = shortsOutfitIndex;
            lastShoeOutfitIndex = shoeOutfitIndex;
            choosed = true;
        }

        /// <summary>
        /// Commits only when at least one slot differs, e.g. body 3 against a last body of 2; it
        /// then raises outfitChanged and sets the shared "minigames.new.clothes" value that the
        /// reminder module reads.
        /// </summary>
        public void ChangeOutfit() {
            if (bodyOutfitIndex != lastBodyOutfitIndex || shortsOutfitIndex != lastShortsOutfitIndex || shoeOutfitIndex != lastShoeOutfitIndex) {
                lastBodyOutfitIndex = bodyOutfitIndex;
                lastShortsOutfitIndex = shortsOutfitIndex;
                lastShoeOutfitIndex = shoeOutfitIndex;
                outfitChanged = true;
                PlayerPrefs.SetInt("minigames.new.clothes", 1);
            }
        }

        /// <summary>
        /// Each girl's three preset pieces are unlocked; presets sharing an index simply set the
        /// same flag twice.
        /// </summary>
        void UnlockDefaultClothes() {
            bodyUnlockedIndexes[successGirlOutfitIndexes[0]] = true;
            bodyUnlockedIndexes[coolGirlOutfitIndexes[0]] = true;
            bodyUnlockedIndexes[fashionGirlOutfitIndexes[0]] = true;
            bodyUnlockedIndexes[geekGirlOutfitIndexes[0]] = true;

            shortsUnlockedIndexes[successGirlOutfitIndexes[1]] = true;
            shortsUnlockedIndexes[coolGirlOutfitIndexes[1]] = true;
            shortsUnlockedIndexes[fashionGirlOutfitIndexes[1]] = true;
            shortsUnlockedIndexes[geekGirlOutfitIndexes[1]] = true;

            shoeUnlockedIndexes[successGirlOutfitIndexes[2]] = true;
            shoeUnlockedIndexes[coolGirlOutfitIndexes[2]] = true;
            shoeUnlockedIndexes[fashionGirlOutfitIndexes[2]] = true;
            shoeUnlockedIndexes[geekGirlOutfitIndexes[2]] = true;
        }

        /// <summary>
        /// No range check here, so the index should first pass through IsUnlockedCurrentBody, which
        /// wraps it.
        /// </summary>
        public void UnlockCurrentBody() {
            bodyUnlockedIndexes[bodyOutfitIndex] = true;
        }

        public void UnlockCurrentShorts() {
            shortsUnlockedIndexes[shortsOutfitIndex] = true;
        }

        public void UnlockCurrentShoe() {
            shoeUnlockedIndexes[shoeOutfitIndex] = true;
        }

        /// <summary>
        /// Wraps the index in place before the lookup: with 5 body outfits, -1 becomes 4 and 5
        /// becomes 0. Any negative value goes to the last slot and any value past the end goes to
        /// 0.
        /// </summary>
        public bool IsUnlockedCurrentBody() {
            if (bodyOutfitIndex < 0) {
                bodyOutfitIndex = bodyUnlockedIndexes.Length - 1;
            } else if (bodyOutfitIndex > (bodyUnlockedIndexes.Length - 1)) {
                bodyOutfitIndex = 0;
            }

            return bodyUnlockedIndexes[bodyOutfitIndex];
        }

        public bool IsUnlockedCurrentShorts() {
            if (shortsOutfitIndex < 0) {
                shortsOutfitIndex = shortsUnlockedIndexes.Length - 1;
            } else if (shortsOutfitIndex > (shortsUnlockedIndexes.Length - 1)) {
                shortsOutfitIndex = 0;
            }

            return shortsUnlockedIndexes[shortsOutfitIndex];
        }

        public bool IsUnlockedCurrentShoe() {
            if (shoeOutfitIndex < 0) {
                shoeOutfitIndex = shoeUnlockedIndexes.Length - 1;
            } else if (shoeOutfitIndex > (shoeUnlockedIndexes.Length - 1)) {
                shoeOutfitIndex = 0;
            }
            
            return shoeUnlockedIndexes[shoeOutfitIndex];
        }

        /// <summary>
        /// Saves on pause as well, since the app can stop without OnApplicationQuit being called.
        /// </summary>
        void OnApplicationPause(bool paused) {
            if (paused) {
                Save();
            }
        }

        void OnApplicationQuit() {
            Save();
        }

        void Save() {
            PlayerPrefs.SetString(PREF_ID + "name.current", choosedGirlName);
            PlayerPrefs.SetInt(PREF_ID + "index.current", choosedGirlIndex);
            // The bool is stored as 1 or 0, matching the == 1 test in Load.
            if (choosed) {
                PlayerPrefs.SetInt(PREF_ID + "choosed", 1);
            } else {
                PlayerPrefs.SetInt(PREF_ID + "choosed", 0);
            }
            // Committed indexes are stored, not the ones being browsed.
            PlayerPrefs.SetInt(PREF_ID + "body.outfit.index", lastBodyOutfitIndex);
            PlayerPrefs.SetInt(PREF_ID + "shorts.outfit.index", lastShortsOutfitIndex);
            PlayerPrefs.SetInt(PREF_ID + "shoe.outfit.index", lastShoeOutfitIndex);

            // One key per slot index, 1 for unlocked and 0 for locked.
            for (int i = 0; i < bodyUnlockedIndexes.Length; ++i) {
                int value = 0;
                if (bodyUnlockedIndexes[i]) {
                    value = 1;
                }
                PlayerPrefs.SetInt(PREF_ID + "body.unlocked." + i, value);
            }

            for (int i = 0; i < shortsUnlockedIndexes.Length; ++i) {
                int value = 0;
                if (shortsUnlockedIndexes[i]) {
                    value = 1;
                }
                PlayerPrefs.SetInt(PREF_ID + "shorts.unlocked." + i, value);
            }

            for (int i = 0; i < shoeUnlockedIndexes.Length; ++i) {
                int value = 0;
                if (shoeUnlockedIndexes[i]) {
                    value = 1;
                }
                PlayerPrefs.SetInt(PREF_ID + "shoe.unlocked." + i, value);
            }
        }

        /// <summary>
        /// With no saved data every value falls back to an empty name, index 0, not chosen and all
        /// slots locked.
        /// </summary>
        void Load() {
            choosedGirlName = PlayerPrefs.GetString(PREF_ID + "name.current", string.Empty);
            choosedGirlIndex = PlayerPrefs.GetInt(PREF_ID + "index.current", 0);
            choosed = (PlayerPrefs.GetInt(PREF_ID + "choosed", 0) == 1);
            bodyOutfitIndex = PlayerPrefs.GetInt(PREF_ID + "body.outfit.index", 0);
            shortsOutfitIndex = PlayerPrefs.GetInt(PREF_ID + "shorts.outfit.index", 0);
            shoeOutfitIndex = PlayerPrefs.GetInt(PREF_ID + "shoe.outfit.index", 0);
            // Current and last start equal, so no change is pending right after loading.
            lastBodyOutfitIndex = bodyOutfitIndex;
            lastShortsOutfitIndex = shortsOutfitIndex;
            lastShoeOutfitIndex = shoeOutfitIndex;

            // Missing keys read as 0, so slots never saved stay locked until UnlockDefaultClothes
            // runs.
            for (int i = 0; i < bodyUnlockedIndexes.Length; ++i) {
                bodyUnlockedIndexes[i] = (PlayerPrefs.GetInt(PREF_ID + "body.unlocked." + i, 0) == 1);
            }

            for (int i = 0; i < shortsUnlockedIndexes.Length; ++i) {
                shortsUnlockedIndexes[i] = (PlayerPrefs.GetInt(PREF_ID + "shorts.unlocked." + i, 0) == 1);
            }

            for (int i = 0; i < shoeUnlockedIndexes.Length; ++i) {
                shoeUnlockedIndexes[i] = (PlayerPrefs.GetInt(PREF_ID + "shoe.unlocked." + i, 0) == 1);
            }
        }
    }
}
