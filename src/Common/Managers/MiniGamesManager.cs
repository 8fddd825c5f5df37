/*
 * Holds the mini-games configured in the Inspector and tracks which one is chosen, starting its
 * intro, success and failure cut scenes and moving the menu to the mini-game screen. Unlocked and
 * completed flags for every entry persist in PlayerPrefs as "minigames.list.{i}.unlocked" and
 * ".completed". Init stamps each entry with its list position and then loads, and status updates
 * write back through that stamped index. The dialogue getters read the chosen mini-game's config
 * and fill in the chosen girl and boyfriend names, and ImportTexts/ExportTexts exchange titles and
 * tutorials with text files under the project's Resources folder.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Managers {
    public class MiniGamesManager : Manager {
        public enum DialogueType {
            dialogueGirl,
            dialogueBoy,
            BlinkWhiteBGWithText,
            BlackBGWithText,
            AnimatorWithText
        }

        public enum ExpressionType {
            neutral,
            happy,
            angry,
            sad,
            loving,
            embarrassed
        }

        public enum MiniGameType {
            tapToSmile,
            tapToTalk,
            tapToEatRestaurant,
            tapToKissCinema,
            tapToCook,
            tapToSing,
            tapToShootPhoto,
            tapToEatFastFood,
            tapToKissBusStop
        }

        private const string PREF_KEY = "minigames.list.";

        public int initialUnlockedMiniGames = 5;

        [HideInInspector]
        public MiniGame choosedMiniGame;
        /// <summary>
        /// Init sets each entry's index to its position; later writes go to
        /// miniGamesList[choosedMiniGame.index] rather than to choosedMiniGame itself.
        /// </summary>
        public MiniGame[] miniGamesList;

        public AudioClip minigameSuccessClip;
        public AudioClip minigameFailureClip;

        private MenuManager menuManager;
        private GameProgressManager gameProgressManager;
        private GirlManager girlManager;
        private BoyfriendsManager boyfriendsManager;
        private CutScenesManager cutScenesManager;

        public int miniGameIndex;

        /// <summary>
        /// Set by PrepareLoveProgressToAddAtMinigameEnd and applied only when FinishMiniGame runs.
        /// </summary>
        private float loveProgressToAdd;

        public override void Init() {
            menuManager = Get<MenuManager>();
            gameProgressManager = Get<GameProgressManager>();
            girlManager = Get<GirlManager>();
            boyfriendsManager = Get<BoyfriendsManager>();
            cutScenesManager = Get<CutScenesManager>();

            // Indexes are assigned before Load, so they exist before any flags are read.
            for (var i = 0; i < miniGamesList.Length; ++i) {
                miniGamesList[i].index = i;
            }

            Load();
        }

        public GameObject GetMiniGamePrefab() {
            return choosedMiniGame.miniGamePrefab.gameObject;
        }

        /// <summary>
        /// The mini-game screen opens only if, after the intro starts, the cut scene manager
        /// reports its current cut scene as showed.
        /// </summary>
        public void PlayMiniGame() {
            PlayIntroCutScene();
            if (cutScenesManager.currentCutScene.showed) {
                menuManager.GoToMiniGame();
            }
        }

        public void ChooseMiniGame(int index) {
            choosedMiniGame = miniGamesList[index];
        }

        public string GetMiniGameTitle(int index) {
            return miniGamesList[index].miniGameTitle;
        }

        public void PlayIntroCutScene() {
            if (choosedMiniGame.introCutScene != null) {
                cutScenesManager.PlayCutScene(choosedMiniGame.introCutScene, true);
            }
        }

        public void PlaySuccessCutScene()
        {
            // Increments the counter that HasToShowMakeupReminder reads, e.g. a third win raises
            // it from 2 to 3.
            var completedMinigamesCount = PlayerPrefs.GetInt("minigames.completed.count", 0);
            completedMinigamesCount++;
            PlayerPrefs.SetInt("minigames.completed.count", completedMinigamesCount);

            gameProgressManager.makeupActive = false;
            Get<MusicManager>().Play(minigameSuccessClip, 1f, 1f);
            Get<MusicManager>().StopMusic(0.2f);

			// The first time, the one-time cut scene plays instead of the regular success scene;
			// the return skips the regular scene, and once the one-time scene has been shown,
			// later wins fall through to it.
			if (choosedMiniGame.oneTimeSuccessCutScene != null) {
				bool alreadyShowedOneTimeCutScene = 
					cutScenesManager.AlreadyShowedCutScene(
						choosedMiniGame.oneTimeSuccessCutScene
					    );
						
				if(alreadyShowedOneTimeCutScene == false)
				{
					cutScenesManager.PlayCutScene(
						choosedMiniGame.oneTimeSuccessCutScene, 
						false
					);
					return;
				}

			}

            if (choosedMiniGame.successCutScene != null)
            {
                cutScenesManager.PlayCutScene(
                    choosedMiniGame.successCutScene, 
                    false
                );
            }
        }

        public void PlayFailureCutScene() {
            // makeupActive is cleared and the failure clip plays only when a failure cut scene
            // exists; the music stops in every case.
            if (choosedMiniGame.failureCutScene != null) {

                gameProgressManager.makeupActive = false;
                cutScenesManager.PlayCutScene (choosedMiniGame.failureCutScene, false);
                Get<MusicManager>().Play(minigameFailureClip, 1f, 1f);
            }

            Get<MusicManager>().StopMusic(0.2f);
        }

        public int GetIntroLength() {
            return choosedMiniGame.dialogueIntroConfig.Length;
        }

        /// <summary>
        /// The success dialogue is a single config rather than an array, so its length is always 1.
        /// </summary>
        public int GetOutroLength() {
            return 1;
        }

        public string GetTitle() {
            return choosedMiniGame.titleTranslationID;
        }

        public string GetTutorialDescription() {
            return choosedMiniGame.tutorialTranslationID;
        }

        public DialogueType GetDialogueIntroType(int indexOfDialogue) {
            return choosedMiniGame.dialogueIntroConfig[indexOfDialogue].type;
        }

        public string GetDialogueIntroText(int indexOfDialogue) {
            string text = choosedMiniGame.dialogueIntroConfig[indexOfDialogue].text;
            // Passes the girl's name first and the boyfriend's second.
            return text.Formatted(girlManager.choosedGirlName, boyfriendsManager.choosedBoyfriendName);
        }

        public Animator GetDialogueIntroAnimator(int indexOfDialogue) {
            return choosedMiniGame.dialogueIntroConfig[indexOfDialogue].animator;
        }

        public ExpressionType GetDialogueIntroExpression(int indexOfDialogue) {
            return choosedMiniGame.dialogueIntroConfig[indexOfDialogue].expression;
        }

        public DialogueType GetDialogueFailureType(int indexOfDialogue) {
            return choosedMiniGame.dialogueFailureConfig[indexOfDialogue].type;
        }

        public string GetDialogueFailureText(int indexOfDialogue) {
            string text = choosedMiniGame.dialogueFailureConfig[indexOfDialogue].text;
            return text.Formatted(girlManager.choosedGirlName, boyfriendsManager.choosedBoyfriendName);
        }

        public Animator GetDialogueFailureAnimator(int indexOfDialogue) {
            return choosedMiniGame.dialogueFailureConfig[indexOfDialogue].animator;
        }

        public ExpressionType GetDialogueFailureExpression(int indexOfDialogue) {
            return choosedMiniGame.dialogueFailureConfig[indexOfDialogue].expression;
        }

        public DialogueType GetDialogueSuccessType() {
            return choosedMiniGame.dialogueSuccessConfig.type;
        }

        public string GetDialogueSuccessText() {
            string text = choosedMiniGame.dialogueSuccessConfig.text;
            return text.Formatted(girlManager.choosedGirlName, boyfriendsManager.choosedBoyfriendName);
        }

        public Animator GetDialogueSuccessAnimator() {
            return choosedMiniGame.dialogueSuccessConfig.animator;
        }

        public ExpressionType GetDialogueSuccessExpression() {
            return choosedMiniGame.dialogueSuccessConfig.expression;
        }

        /// <summary>
        /// Walks matching entries in list order: the first match is taken if the chosen game has
        /// another type, each unlocked match replaces the choice, and the first locked match stops
        /// the walk. With matches at 2 (unlocked), 5 (unlocked) and 7 (locked) the result is 5; if
        /// 2 is locked the result is 2. If the chosen game already has the type and the first match
        /// is locked, or no entry matches, the choice stays as it was.
        /// </summary>
        public MiniGame GetFirstUnlockedMiniGameOfType(MiniGameType type) {
            for (var i = 0; i < miniGamesList.Length; ++i) {
                if (miniGamesList[i].miniGameType == type) {

                    if(choosedMiniGame.miniGameType != type)
                        choosedMiniGame = miniGamesList[i];

                    if (miniGamesList[i].miniGameUnlocked) {
                        choosedMiniGame = miniGamesList[i];

                    }
                    else {
                        break;

                    }
                }
            }

            return choosedMiniGame;
        }

        public void PrepareLoveProgressToAddAtMinigameEnd(float loveProgressToAdd) {
            this.loveProgressToAdd = loveProgressToAdd;
        }

        public void FinishMiniGame() {
            gameProgressManager.AddLove(loveProgressToAdd);
        }

        /// <summary>
        /// Both flags default to false and only set values to true; completing also runs the
        /// level-based unlock pass.
        /// </summary>
        public void UpdateChoosedMiniGameStatus(bool completed = false, bool unlocked = false) {
            if (completed) {
                miniGamesList[choosedMiniGame.index].miniGameCompleted = completed;
                TryToUnlockMiniGames();
            }

            if (unlocked) {
                miniGamesList[choosedMiniGame.index].miniGameUnlocked = unlocked;
            }
        }

        /// <summary>
        /// Level 1 or more unlocks entries 1 to 3, level 2 adds 4 to 6 and level 3 adds 7 and 8, so
        /// the list needs at least 9 entries; entry 0 is unlocked by Load, and nothing is locked
        /// again here.
        /// </summary>
        void TryToUnlockMiniGames() {
            if (Get<GameProgressManager>().level >=1) {
                miniGamesList[1].miniGameUnlocked = true;
                miniGamesList[2].miniGameUnlocked = true;
                miniGamesList[3].miniGameUnlocked = true;

            }

            if (Get<GameProgressManager>().level >=2) {
                miniGamesList[4].miniGameUnlocked = true;
                miniGamesList[5].miniGameUnlocked = true;
                miniGamesList[6].miniGameUnlocked = true;
            }

            if (Get<GameProgressManager>().level >=3 ) {
                miniGamesList[7].miniGameUnlocked = true;
                miniGamesList[8].miniGameUnlocked = true;
            } 
        }

        public void ImportTexts() {
            var fileName = "mini_games_manager.txt";
            // Reads from the project's Assets folder through Application.dataPath; a missing
            // folder or file logs a warning and changes nothing.
            var inputPath = Application.dataPath + "/Resources/ImportTexts/";

            if (!Directory.Exists(inputPath)) {
                Debug.LogWarning("There is no directory Resources/ImportTexts/");
                return;
            }
            if (!File.Exists(inputPath + fileName)) {
                Debug.LogWarning("There is no file with text at Resources/ImportTexts/" + fileName);
                return;
            }

            var fileContent = File.ReadAllText(inputPath + fileName);
            UpdateTextsFromString(fileContent);
        }

        void UpdateTextsFromString(string input) {
            // Expects one key, a tab and a value per line; lines without a tab are skipped, and a
            // repeated key throws here.
            var lines = input.Split('\n');

            var texts = new Dictionary<string, string>();
            for (var i = 0; i < lines.Length; i++) {
                var entry = lines[i].Split('\t');
                if (entry.Length < 2)
                    continue;
                texts.Add(entry[0], entry[1].TrimEnd('\r'));
            }

            for (var i = 0; i < miniGamesList.Length; ++i) {

                // Update tutorial
                try {
                    var gameTutorialID = "minigame." + i + ".tutorial";
                    miniGamesList[i].tutorialTranslationID = gameTutorialID;
                    miniGamesList[i].tutorialDescription = texts[gameTutorialID];
                } catch {
                    Debug.LogWarning("Couldn't find key: minigame." + i + ".tutorial in mini_games_manager.txt");
                }

                // Update title
                try {

                    var gameTitleID = "minigame." + i + ".title";
                    miniGamesList[i].titleTranslationID = gameTitleID;
                    miniGamesList[i].miniGameTitle = texts[gameTitleID];
                } catch {
                    Debug.LogWarning("Couldn't find key: minigame." + i + ".title in mini_games_manager.txt");
                }
            }
        }

        public void ExportTexts() {
            var fileName = "mini_games_manager.txt";
            // Creates the folder when absent; WriteAllText then replaces any existing file
            // content.
            var outputPath = Application.dataPath + "/Resources/ExportedTexts/";
            var output = GetTextsToExport();

            if (!Directory.Exists(outputPath)) {
                Directory.CreateDirectory(outputPath);
            }
            if (!File.Exists(outputPath + fileName)) {
                File.CreateText(outputPath + fileName).Dispose();
            }

            File.WriteAllText(outputPath + fileName, output);
        }

        /// <summary>
        /// Builds two lines per entry as key;value, e.g. "minigame.0.tutorial;&lt;text&gt;" then
        /// "minigame.0.title;&lt;text&gt;".
        /// </summary>
        string GetTextsToExport() {
            var outputResult = string.Empty;

            for (var i = 0; i < miniGamesList.Length; ++i) {

                // Adds all tutorial descriptions
                outputResult += "minigame." + i + ".tutorial";
                outputResult += ";";
                outputResult += miniGamesList[i].tutorialDescription;
                outputResult += "\n";

                // Adds all mini game titles
                outputResult += "minigame." + i + ".title";
                outputResult += ";";
                outputResult += miniGamesList[i].miniGameTitle;
                outputResult += "\n";

            }

            return outputResult;
        }

        /// <summary>
        /// Deletes the saved flags and reloads, so every entry ends up locked and not completed
        /// except entry 0, which Load unlocks again.
        /// </summary>
        public void ResetProgress() {
            for (int i = 0; i < miniGamesList.Length; ++i) {
                PlayerPrefs.DeleteKey(PREF_KEY + i + ".unlocked");
                PlayerPrefs.DeleteKey(PREF_KEY + i + ".completed");
            }

            Load();
        }

        void OnApplicationQuit() {
            Save();
        }

        void OnApplicationPause(bool paused) {
            if (paused) {
                Save();
            }
        }

        void Load() {
            // Forcing this key to 1 before reading keeps the first mini-game unlocked at all
            // times, including after ResetProgress.
            PlayerPrefs.SetInt(PREF_KEY + 0 + ".unlocked", 1);
            for (int i = 0; i < miniGamesList.Length; ++i) {
                miniGamesList[i].miniGameUnlocked = (PlayerPrefs.GetInt(PREF_KEY + i + ".unlocked", 0) == 1);
                miniGamesList[i].miniGameCompleted = (PlayerPrefs.GetInt(PREF_KEY + i + ".completed", 0) == 1);
            }
        }

        /// <summary>
        /// Writes one unlocked and one completed key per entry as 1 or 0.
        /// </summary>
        void Save() {
            for (int i = 0; i < miniGamesList.Length; ++i) {
                int value = 0;

                if (miniGamesList[i].miniGameUnlocked) {
                    value = 1;
                }
                PlayerPrefs.SetInt(PREF_KEY + i + ".unlocked", value);

                if (miniGamesList[i].miniGameCompleted) {
                    value = 1;
                } else {
                    value = 0;
                }
                PlayerPrefs.SetInt(PREF_KEY + i + ".completed", value);
            }
        }
    }
}
