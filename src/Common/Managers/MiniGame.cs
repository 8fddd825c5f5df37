/*
 * A serializable value type that carries one mini-game's setup as plain data: the controller
 * prefab, four cut scene prefabs, title and tutorial texts with their translation IDs, unlock and
 * completion flags, and dialogue lines. Because it is a struct, changing a copy read from an array
 * leaves the array's element as it was; only writes through the element itself, such as
 * list[i].field, change it.
 */
using System;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// One mini-game of the map: its prefab and cut scenes, texts, dialogues and progress.
    /// </summary>
    [Serializable]
    public struct MiniGame
    {
        [Serializable]
        public struct Dialogue
        {
            public MiniGamesManager.DialogueType type;
            [Multiline]
            public string text;
            public Animator animator;
            public MiniGamesManager.ExpressionType expression;
        }

        public int index;
        public MiniGamesManager.MiniGameType miniGameType;
        public MiniGameController miniGamePrefab;

        public GameObject introCutScene;
        public GameObject successCutScene;
        public GameObject failureCutScene;
        public GameObject oneTimeSuccessCutScene;

        public string miniGameTitle;
        public string titleTranslationID;
        [Multiline]
        public string tutorialDescription;
        public string tutorialTranslationID;

        public bool miniGameUnlocked;
        public bool miniGameCompleted;

        public Dialogue[] dialogueIntroConfig;
        public Dialogue[] dialogueFailureConfig;
        /// <summary>
        /// A single line rather than an array, unlike the intro and failure dialogues above it.
        /// </summary>
        public Dialogue dialogueSuccessConfig;
    }
}
