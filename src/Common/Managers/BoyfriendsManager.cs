/*
 * Keeps the chosen boyfriend, three outfit indexes and a chatbot history, and persists them in
 * PlayerPrefs under keys that start with PREF_ID. Init loads the stored values, but Save runs only
 * when the app pauses or quits, so changes such as SetBoyfriend stay in memory until then.
 * ResetProgress deletes the same keys and calls Load, which puts the choice and outfit fields back
 * to their defaults. The history is stored as one JSON string and is deduplicated both when saved
 * and when loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Common.Managers
{
    public class BoyfriendsManager : Manager
    {
        /// <summary>
        /// Inspector entry for each boyfriend; of its fields, this class reads only name.
        /// </summary>
        [System.Serializable]
        public struct Boyfriend
        {
            public string name;
            public string nameTranslationID;

            [Multiline]
            public string story;
            public string storyTranslationID;
        }
        private const string PREF_ID = "manager.boyfriends.";

        public Boyfriend[] boyfriends;

        public string choosedBoyfriendName;
        public int choosedBoyfriendIndex;

        public bool choosed;

        public int[][] outfitIndexes;

        public int[] sebastianOutfitIndexes;
        public int[] chrisOutfitIndexes;
        public int[] owenOutfitIndexes;
        public int[] calebOutfitIndexes;

        /// <summary>
        /// SetBoyfriend sets all three to the boyfriend's index, so picking index 2 gives body,
        /// shorts and shoe index 2.
        /// </summary>
        public int bodyOutfitIndex;
        public int shortsOutfitIndex;
        public int shoeOutfitIndex;

        public List<RememberedChatMessage> chatbotHistory = new List<RememberedChatMessage>();

        public override void Init()
        {
            Load();
        }

        /// <summary>
        /// The index must be within boyfriends, or the array access throws before any field
        /// changes; nothing is written to PlayerPrefs here.
        /// </summary>
        public void SetBoyfriend(int index)
        {
            choosedBoyfriendName = boyfriends[index].name;
            choosedBoyfriendIndex = index;

            bodyOutfitIndex = choosedBoyfriendIndex;
            shortsOutfitIndex = choosedBoyfriendIndex;
            shoeOutfitIndex = choosedBoyfriendIndex;
            choosed = true;
        }

        public void ResetProgress()
        {
            // The same keys as Save and Load; the chatbot key's own leading dot makes a double dot
            // in the stored key.
            PlayerPrefs.DeleteKey(PREF_ID + "name.current");
            PlayerPrefs.DeleteKey(PREF_ID + "index.current");

            PlayerPrefs.DeleteKey(PREF_ID + "choosed");

            PlayerPrefs.DeleteKey(PREF_ID + "body.outfit.index");
            PlayerPrefs.DeleteKey(PREF_ID + "shorts.outfit.index");
            PlayerPrefs.DeleteKey(PREF_ID + "shoe.outfit.index");

            PlayerPrefs.DeleteKey(PREF_ID + ".chatbot.history");

            Load();
        }

        /// <summary>
        /// Unity passes true when the app goes to the background; resuming does not reload anything
        /// here.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
        }

        void OnApplicationQuit()
        {
            Save();
        }

        private void Save()
        {
            PlayerPrefs.SetString(PREF_ID + "name.current", choosedBoyfriendName);
            PlayerPrefs.SetInt(PREF_ID + "index.current", choosedBoyfriendIndex);

            // PlayerPrefs has no bool type, so the flag is stored as 1 or 0.
            if(choosed)
            {
                PlayerPrefs.SetInt(PREF_ID + "choosed", 1);
            }
            else
            {
                PlayerPrefs.SetInt(PREF_ID + "choosed", 0);
            }

            PlayerPrefs.SetInt(PREF_ID + "body.outfit.index", bodyOutfitIndex);
            PlayerPrefs.SetInt(PREF_ID + "shorts.outfit.index", shortsOutfitIndex);
            PlayerPrefs.SetInt(PREF_ID + "shoe.outfit.index", shoeOutfitIndex);

            SaveChatbotHistory();
        }

        private void Load()
        {
            // Defaults apply when a key is missing, as on first run or after ResetProgress:
            // "sebastian", index 0, not chosen, all outfits 0.
            choosedBoyfriendName = PlayerPrefs.GetString(PREF_ID + "name.current", "sebastian");
            choosedBoyfriendIndex = PlayerPrefs.GetInt(PREF_ID + "index.current", 0);

            // Any stored number other than 1 reads as false.
            choosed = (PlayerPrefs.GetInt(PREF_ID + "choosed", 0) == 1);

            bodyOutfitIndex = PlayerPrefs.GetInt(PREF_ID + "body.outfit.index", 0);
            shortsOutfitIndex = PlayerPrefs.GetInt(PREF_ID + "shorts.outfit.index", 0);
            shoeOutfitIndex = PlayerPrefs.GetInt(PREF_ID + "shoe.outfit.index", 0);

            LoadChatbotHistory();
        }

        private void SaveChatbotHistory()
        {
            // Duplicates are dropped using RememberedChatMessage's equality, and the field is
            // replaced, so the in-memory history is deduplicated as well.
            chatbotHistory = chatbotHistory.Distinct().ToList();

            string history = Common.Utils.JSONHelper.ToJson(chatbotHistory.ToArray());

            Debug.Log($"[{nameof(BoyfriendsManager)}]: {chatbotHistory.Count}");
            Debug.Log($"[{nameof(BoyfriendsManager)}]: {history}");

            PlayerPrefs.SetString(PREF_ID + ".chatbot.history", history);
        }

        private void LoadChatbotHistory()
        {
            string history = PlayerPrefs.GetString(PREF_ID + ".chatbot.history", string.Empty);
            Debug.Log($"[{nameof(BoyfriendsManager)}]: {history}");

            try
            {
                // If parsing throws, the catch leaves chatbotHistory as it was, which is the field
                // initializer's empty list when nothing was loaded before.
                RememberedChatMessage[] historyMessages = Common.Utils.JSONHelper.FromJson<RememberedChatMessage>(history);

                chatbotHistory = new List<RememberedChatMessage>();

                foreach (var message in historyMessages)
                {
                    chatbotHistory.Add(message);
                }

                chatbotHistory = chatbotHistory.Distinct().ToList();
            }
            catch
            {
                Debug.LogWarning($"[BOYFRIENDS MANAGER]: There is no chatbot history yet.");
            }
        }
    }
}
