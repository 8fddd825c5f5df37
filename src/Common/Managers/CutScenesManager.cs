/*
 * Holds the inspector-configured list of cut scenes, tracks which one is current and answers
 * dialogue queries for it, while a showed flag for each list position is persisted in PlayerPrefs.
 * Callers pick a scene with ChooseCutSceneNo or PlayCutScene, read its dialogue through the Get
 * methods, then call FinishCutScene. FinishCutScene marks the scene shown and routes on to a menu
 * state, mini-game or further scene. For failure scenes one dialogue entry is picked at random
 * when the scene is chosen, and the dialogue getters redirect to it. Saved flags are keyed by
 * array position, so reordering cutScenesList moves saved flags onto other scenes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.Managers
{
    [ExecuteInEditMode]
    public class CutScenesManager : Manager
    {
        /// <summary>
        /// Keys are built from the array position, e.g. index 3 uses "cutscenes.list.3.showed".
        /// </summary>
        const string PREF_KEY = "cutscenes.list.";
        public enum ExpressionType
        {
            neutral,
            happy,
            angry,
            sad,
            loving,
            embarrassed
        }

        public enum DialogueType
        {
            dialogueGirl,
            dialogueBoy,
            BlinkWhiteBGWithText,
            BlackBGWithText,
            AnimatorWithText
        }

        public CutScene currentCutScene;
        public CutScene[] cutScenesList;

        MenuManager menuManager;
        GameProgressManager gameProgressManager;
        BoyfriendsManager boyfriendsManager;
        GirlManager girlManager;
        MiniGamesManager miniGamesManager;

        int currentCutSceneIndex = 0;

        MusicManager musicManager;
        /// <summary>
        /// The Get calls need the other managers to exist. Load must run before the check below,
        /// because that check overrides loaded flags.
        /// </summary>
        public override void Init()
        {
            menuManager = Get<MenuManager>();
            gameProgressManager = Get<GameProgressManager>();
            boyfriendsManager = Get<BoyfriendsManager>();
            girlManager = Get<GirlManager>();
            miniGamesManager = Get<MiniGamesManager>();
            musicManager = Get<MusicManager>();

            Load();
            // While the first mini-game is not completed, the first two scenes are marked unshown
            // again in memory, so they play even if saved as shown; cutScenesList needs at least
            // two entries.
            if (!miniGamesManager.miniGamesList[0].miniGameCompleted)
            {
                cutScenesList[0].showed = false;
                cutScenesList[1].showed = false;
            }
        }

        /// <summary>
        /// Uses the first entry whose prefab matches, and does nothing when none matches. The match
        /// always becomes the current scene, but the menu opens it only while it is unshown.
        /// </summary>
        public void PlayCutScene(GameObject prefab, bool showOnce = true)
        {
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                if (cutScenesList[i].cutScenePrefab == prefab)
                {
                    // Assigning showOnce here clears the flag, since it is false in this branch,
                    // so the scene replays.
                    if (!showOnce)
                    {
                        cutScenesList[i].showed = showOnce;
                    }

                    ChooseCutSceneNo(i);

                    if (cutScenesList[i].showed == false)
                    {
                        menuManager.GoToCutScene();
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Returns false when no entry uses this prefab, the same answer as for an unshown scene.
        /// </summary>
        public bool AlreadyShowedCutScene(GameObject prefab)
        {
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                if (cutScenesList[i].cutScenePrefab == prefab)
                {
                    return cutScenesList[i].showed;
                }
            }

            return false;
        }

        public bool CutSceneAlreadyShowed()
        {
            return cutScenesList[currentCutSceneIndex].showed;
        }

        /// <summary>
        /// Used only while the current scene is a failure scene; ChooseCutSceneNo sets it.
        /// </summary>
        int failureDialogueIndex = 0;

        public void ChooseCutSceneNo(int index)
        {
            currentCutSceneIndex = index;

            currentCutScene = cutScenesList[currentCutSceneIndex];

            if (currentCutScene.isFailureCutscene)
            {
                // Random.Range with ints excludes the upper bound, so 3 entries give 0, 1 or 2.
                failureDialogueIndex = Random.Range(0, currentCutScene.dialogueConfig.Length);
            }
        }

        public GameObject GetCutScenePrefab()
        {
            return currentCutScene.cutScenePrefab;
        }

        /// <summary>
        /// A failure scene reports a single dialogue, so a caller looping over the length reads
        /// only the random entry.
        /// </summary>
        public int GetDialogueLength()
        {
            if (currentCutScene.isFailureCutscene)
                return 1;

            return currentCutScene.dialogueConfig.Length;
        }

        public DialogueType GetDialogueType(int indexOfDialogue)
        {
            // For failure scenes the caller's index is ignored in favour of the random pick; the
            // other getters do the same.
            if (currentCutScene.isFailureCutscene)
                indexOfDialogue = failureDialogueIndex;

            return currentCutScene.dialogueConfig[indexOfDialogue].type;
        }
        public string GetDialogueText(int indexOfDialogue)
        {
            if (currentCutScene.isFailureCutscene)
                indexOfDialogue = failureDialogueIndex;

            return currentCutScene.dialogueConfig[indexOfDialogue].translationID;
        }

        public Animator GetDialogueAnimator(int indexOfDialogue)
        {
            if (currentCutScene.isFailureCutscene)
                indexOfDialogue = failureDialogueIndex;

            return currentCutScene.dialogueConfig[indexOfDialogue].animator;
        }

        public ExpressionType GetDialogueExpression(int indexOfDialogue)
        {
            if (currentCutScene.isFailureCutscene)
                indexOfDialogue = failureDialogueIndex;

            // Reading the expression also plays the entry's sound, so each call plays it again.
            TryToPlaySound(indexOfDialogue);

            return currentCutScene.dialogueConfig[indexOfDialogue].expression;
        }

        private void TryToPlaySound(int indexOfDialogue)
        {
            if (currentCutScene.dialogueConfig[indexOfDialogue].playSound != null)
            {
                musicManager.Play(currentCutScene.dialogueConfig[indexOfDialogue].playSound, 1f, 1f);
            }
        }

        /// <summary>
        /// The flag is set before routing, so a route that returns to this scene sees it as shown.
        /// </summary>
        public void FinishCutScene()
        {
            cutScenesList[currentCutSceneIndex].showed = true;
            // A route below may choose the next scene, so the home object is read from this one.
            CutScene finishedCutScene = currentCutScene;

            if (currentCutScene.playAfter == MenuManager.MenuStates.miniGame)
            {
                miniGamesManager.ChooseMiniGame(currentCutScene.playAfterMiniGameIndex);
                // With the default showOnce, PlayCutScene opens the intro only if it has not been
                // shown yet.
                PlayCutScene(miniGamesManager.choosedMiniGame.introCutScene);
            }
            else if (currentCutScene.playAfter == MenuManager.MenuStates.cutscene)
            {
                // On this route, playAfterMiniGameIndex serves as the next cut scene's index.
                ChooseCutSceneNo(currentCutScene.playAfterMiniGameIndex);
                menuManager.GoToCutScene();
            }
            else if (currentCutScene.playAfter == MenuManager.MenuStates.backToMiniGame)
            {
                menuManager.GoToMiniGame();
            }
            else if (currentCutScene.playAfter == MenuManager.MenuStates.chooseBoy)
            {
                // GameProgressManager.ResetProgress also resets this manager, so the showed flag
                // just set is reloaded from the cleared keys as false.
                gameProgressManager.ResetProgress();
            }
            else
            {
                // Any other state is handed to MenuManager by its numeric enum value.
                menuManager.GoToStateNo((int)currentCutScene.playAfter);
            }

            if (finishedCutScene.enableObject == CutScene.EnableHomeObject.BOY)
            {
                gameProgressManager.EnableBoy();
            }
            if (finishedCutScene.enableObject == CutScene.EnableHomeObject.DOG)
            {
                gameProgressManager.EnableDog();
            }
            if (finishedCutScene.enableObject == CutScene.EnableHomeObject.BABY)
            {
                gameProgressManager.EnableBaby();
            }
        }

        /// <summary>
        /// Returns the first unshown scene marked for 50% love at the current level, or -1 when
        /// there is none.
        /// </summary>
        public int Get50PercentCutSceneIndex()
        {
            int result = -1;
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                if (cutScenesList[i].showAt50PercentLove && !cutScenesList[i].showed && cutScenesList[i].neededLevel == gameProgressManager.level)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Works like Get50PercentCutSceneIndex, but without a level check.
        /// </summary>
        public int Get100PercentCutSceneIndex()
        {
            int result = -1;
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                if (cutScenesList[i].showAt100PercentLove && !cutScenesList[i].showed)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one "cutscene.i.dialogue.j;text" line per dialogue into Resources/ExportedTexts,
        /// replacing any earlier file.
        /// </summary>
        public void ExportTexts()
        {
            string filename = "cut_scene_manager.txt";
            string path = Application.dataPath + "/Resources/ExportedTexts/";

            string textToExport = GetTextsToExport();

            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            if (!System.IO.File.Exists(path + filename))
            {
                System.IO.File.CreateText(path + filename).Dispose();
            }
            System.IO.File.WriteAllText(path + filename, textToExport);
        }

        /// <summary>
        /// Reads from Resources/ImportTexts, a different folder from the export, and only logs a
        /// warning when the folder or the file is missing.
        /// </summary>
        public void ImportTexts()
        {
            string filename = "cut_scene_manager.txt";
            string path = Application.dataPath + "/Resources/ImportTexts/";

            if (!System.IO.Directory.Exists(path))
            {
                Debug.LogWarning("There is no directory Resources/ImportTexts/");
                return;
            }

            if (!System.IO.File.Exists(path + filename))
            {
                Debug.LogWarning("There is no file with text at Resources/ImportTexts/" + filename);
                return;
            }

            string textFromFile = System.IO.File.ReadAllText(path + filename);

            UpdateTextsFromString(textFromFile);
        }

        void UpdateTextsFromString(string input)
        {
            // Splitting on \n leaves a \r at the end of lines with Windows line endings, which the
            // TrimEnd below removes.
            string[] splittedEntries = input.Split('\n');

            Dictionary<string, string> dict = new Dictionary<string, string>();

            for (int i = 0; i < splittedEntries.Length; i++)
            {
                var entry = splittedEntries[i].Split('\t');

                // Entries are split on a tab, not on the semicolon ExportTexts writes. Lines
                // without a tab are skipped, and fields past the second are ignored.
                if (entry.Length < 2)
                    continue;

                // Dictionary.Add throws on a repeated key, and neither this method nor ImportTexts
                // catches it, so a duplicate stops the import before any text is applied.
                dict.Add(entry[0], entry[1].TrimEnd('\r'));
            }

            for (int i = 0; i < cutScenesList.Length; i++)
            {
                for (int j = 0; j < cutScenesList[i].dialogueConfig.Length; j++)
                {
                    try
                    {
                        string key = "cutscene." + i + ".dialogue." + j;
                        // translationID is set before the lookup, so it changes even when the key
                        // is missing; the resulting KeyNotFoundException lands in the catch.
                        cutScenesList[i].dialogueConfig[j].translationID = key;
                        cutScenesList[i].dialogueConfig[j].text = dict[key];
                    }
                    catch
                    {
                        Debug.LogWarning("Couldn't find key: cutscene." + i + ".dialogue." + j);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the text by repeated concatenation; a dialogue text that contains a newline
        /// spreads over several lines of output.
        /// </summary>
        string GetTextsToExport()
        {
            string result = string.Empty;

            for (int i = 0; i < cutScenesList.Length; i++)
            {
                for (int j = 0; j < cutScenesList[i].dialogueConfig.Length; j++)
                {
                    result += "cutscene." + i + ".dialogue." + j;
                    result += ";";
                    result += cutScenesList[i].dialogueConfig[j].text;
                    result += "\n";
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes keys only for the current list positions, and Load then reads every flag as
        /// false.
        /// </summary>
        public void ResetProgress()
        {
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                PlayerPrefs.DeleteKey(PREF_KEY + i + ".showed");
            }

            Load();
        }

        void OnApplicationQuit()
        {
            Save();
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
        }

        private void Load()
        {
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                // A missing key reads as 0, so a scene that was never saved counts as unshown.
                cutScenesList[i].showed = PlayerPrefs.GetInt(PREF_KEY + i + ".showed", 0) == 1;
            }
        }

        private void Save()
        {
            for (int i = 0; i < cutScenesList.Length; i++)
            {
                int value = 0;
                if (cutScenesList[i].showed)
                    value = 1;
                else
                    value = 0;

                PlayerPrefs.SetInt(PREF_KEY + i + ".showed", value);
            }
        }
    }
}
