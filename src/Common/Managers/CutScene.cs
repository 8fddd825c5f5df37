using System;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// One cut scene: its prefab and dialogue, what follows it, the home object it brings and when
    /// the love meter shows it.
    /// </summary>
    [Serializable]
    public struct CutScene
    {
        public enum EnableHomeObject
        {
            NONE,
            BOY,
            DOG,
            BABY
        }

        [Serializable]
        public struct Dialogue
        {
            public CutScenesManager.DialogueType type;
            public string translationID;
            [Multiline]
            public string text;
            public Animator animator;
            public CutScenesManager.ExpressionType expression;
            public AudioClip playSound;
        }

        public GameObject cutScenePrefab;
        public bool showed;
        public bool isFailureCutscene;
        public Dialogue[] dialogueConfig;

        /// <summary>
        /// The menu state after the scene; for miniGame and cutscene, playAfterMiniGameIndex names
        /// the mini-game or the cut scene.
        /// </summary>
        public MenuManager.MenuStates playAfter;
        public int playAfterMiniGameIndex;

        public EnableHomeObject enableObject;
        public bool showAt50PercentLove;
        public bool showAt100PercentLove;
        public int neededLevel;
    }
}
