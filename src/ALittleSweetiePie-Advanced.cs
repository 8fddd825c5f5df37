/*
 * Drives Unity components for a mini-game scene: dialogue bubbles and a tutorial panel, a
 * two-state toggle, cut-scene playback, the home love-progress slider, prefab injection under a
 * parent, map entries for mini-games, and a few small helpers. The text components share one
 * pattern. They reuse a TranslateTextTMPro on their text object, or add one with a visitor that
 * fills {1} and {0} with the chosen boyfriend and girl names. After a translation key is set,
 * ForceRefresh is called to update the shown text. Game state is read from managers fetched with
 * Manager.Get, mostly in Awake or Start. Animator states, triggers and bools are addressed by
 * string names, which must exist in the assigned controllers.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

#region MiniGame UI

/// <summary>
/// Shows and hides the girl's and boy's dialogue bubbles, sets their translated lines and fires
/// expression triggers on both characters. The character animators and translation components are
/// set in Start, so the public methods need Start to have run.
/// </summary>
public class SuccessController : MonoBehaviour
{
    /// <summary>
    /// Filled in Start from the parent MiniGameController; the Animator on its parent transform
    /// becomes girlTalkAnimator.
    /// </summary>
    Animator girlAnimator;
    public Animator girlDialogueAnimator;
    public TextMeshProUGUI girlDialogueText;

    Animator boyAnimator;
    public Animator boyDialogueAnimator;
    public TextMeshProUGUI boyDialogueText;

    /// <summary>
    /// Animators on the parents of the character animators. Show and Hide set their Talk bool. They
    /// stay null when the character animator is missing, and the null checks allow that.
    /// </summary>
    private Animator girlTalkAnimator;
    private Animator boyTalkAnimator;

    private TranslateTextTMPro girlDialogueTranslateText;
    private TranslateTextTMPro boyDialogueTranslateText;

    /// <summary>
    /// The argument is a translation key, not display text; the key is resolved and the visitor
    /// applied on ForceRefresh.
    /// </summary>
    public void SetGirlDialogueText(string text)
    {
        girlDialogueTranslateText.translationKey = text;
        girlDialogueTranslateText.ForceRefresh();
    }

    /// <summary>
    /// Plays the bubble's Show state directly and starts the talking animation when a talk animator
    /// exists; GirlDialogueHide undoes both.
    /// </summary>
    public void GirlDialogueShow()
    {
        girlDialogueAnimator.Play("Show");

        if (girlTalkAnimator != null)
            girlTalkAnimator.SetBool("Talk",true);
    }

    public void GirlDialogueHide()
    {
        girlDialogueAnimator.Play("Hide");

        if (girlTalkAnimator != null)
            girlTalkAnimator.SetBool("Talk", false);
    }

    /// <summary>
    /// The boy's methods mirror the girl's for his own bubble and talk animator.
    /// </summary>
    public void SetBoyDialogueText(string text)
    {
        boyDialogueTranslateText.translationKey = text;
        boyDialogueTranslateText.ForceRefresh();
    }

    public void BoyDialogueShow()
    {
        boyDialogueAnimator.Play("Show");

        if (boyTalkAnimator != null)
            boyTalkAnimator.SetBool("Talk", true);
    }

    public void BoyDialogueHide()
    {
        boyDialogueAnimator.Play("Hide");

        if (boyTalkAnimator != null)
            boyTalkAnimator.SetBool("Talk", false);
    }

    void Start()
    {
        // A MiniGameController must sit on this object or an ancestor; otherwise
        // GetComponentInParent returns null and reading its animator field throws.
        girlAnimator = transform.GetComponentInParent<MiniGameController>().girlAnimator;
        boyAnimator = transform.GetComponentInParent<MiniGameController>().boyfriendAnimator;

        // The talk animator comes from the parent transform of the character animator, so the
        // animator hierarchy decides whether talking is animated.
        if(boyAnimator != null)
            boyTalkAnimator = boyAnimator.transform.parent.GetComponent<Animator>();
        if (girlAnimator != null)
            girlTalkAnimator = girlAnimator.transform.parent.GetComponent<Animator>();

        girlDialogueTranslateText = girlDialogueText.GetComponent<TranslateTextTMPro>();

        // An existing TranslateTextTMPro is kept as configured. Only a newly added one gets the
        // name visitor, so a component placed in the scene gets no {0}/{1} substitution from this
        // code.
        if (girlDialogueTranslateText == null)
        {
            girlDialogueTranslateText = girlDialogueText.gameObject.AddComponent<TranslateTextTMPro>();
            girlDialogueTranslateText.AddVisitor(s =>
            {
                // The lambda looks the names up each time it runs, not when it is added. Example:
                // with boyfriend name B and girl name G, "{0} meets {1}" becomes "G meets B".
                return s.Replace("{1}", Manager.Get<BoyfriendsManager>().choosedBoyfriendName)
                           .Replace("{0}", Manager.Get<GirlManager>().choosedGirlName);
            });
        }

        boyDialogueTranslateText = boyDialogueText.GetComponent<TranslateTextTMPro>();

        if (boyDialogueTranslateText == null)
        {
            boyDialogueTranslateText = boyDialogueText.gameObject.AddComponent<TranslateTextTMPro>();
            boyDialogueTranslateText.AddVisitor(s =>
            {
                return s.Replace("{1}", Manager.Get<BoyfriendsManager>().choosedBoyfriendName)
                        .Replace("{0}", Manager.Get<GirlManager>().choosedGirlName);
            });
        }
    }

    /// <summary>
    /// Maps each ExpressionType to the animator trigger with the capitalised name, so happy fires
    /// "Happy". A value outside the six cases sets nothing.
    /// </summary>
    public void SetGirlExpression(MiniGamesManager.ExpressionType expression)
    {
        switch (expression)
        {
            case MiniGamesManager.ExpressionType.neutral:
                girlAnimator.SetTrigger("Neutral");
                break;
            case MiniGamesManager.ExpressionType.happy:
                girlAnimator.SetTrigger("Happy");
                break;
            case MiniGamesManager.ExpressionType.angry:
                girlAnimator.SetTrigger("Angry");
                break;
            case MiniGamesManager.ExpressionType.sad:
                girlAnimator.SetTrigger("Sad");
                break;
            case MiniGamesManager.ExpressionType.loving:
                girlAnimator.SetTrigger("Loving");
                break;
            case MiniGamesManager.ExpressionType.embarrassed:
                girlAnimator.SetTrigger("Embarrassed");
                break;
        }
    }

    /// <summary>
    /// Same mapping for the boy. Unlike the Show/Hide methods there is no null check, so
    /// boyAnimator must have been found in Start.
    /// </summary>
    public void SetBoyExpression(MiniGamesManager.ExpressionType expression)
    {
        switch (expression)
        {
            case MiniGamesManager.ExpressionType.neutral:
                boyAnimator.SetTrigger("Neutral");
                break;
            case MiniGamesManager.ExpressionType.happy:
                boyAnimator.SetTrigger("Happy");
                break;
            case MiniGamesManager.ExpressionType.angry:
                boyAnimator.SetTrigger("Angry");
                break;
            case MiniGamesManager.ExpressionType.sad:
                boyAnimator.SetTrigger("Sad");
                break;
            case MiniGamesManager.ExpressionType.loving:
                boyAnimator.SetTrigger("Loving");
                break;
            case MiniGamesManager.ExpressionType.embarrassed:
                boyAnimator.SetTrigger("Embarrassed");
                break;
        }

    }

}

/// <summary>
/// Sets up the translated title, description and play-button label in Awake, then shows or hides
/// the tutorial panel by playing animator states.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public Animator tutorialAnimator;
    public TextMeshProUGUI tutorialTitleText;
    public TextMeshProUGUI tutorialDescriptionText;

    private TranslateTextTMPro titleTranslateText;
    private TranslateTextTMPro descriptionTranslateText;

    Button playButton;
    private TranslateTextTMPro playButtonTranslateText;

    /// <summary>
    /// Set up in Awake, so components whose Start runs later can already call the setters below.
    /// </summary>
    void Awake()
    {
        titleTranslateText = tutorialTitleText.GetComponent<TranslateTextTMPro>();

        if(titleTranslateText == null)
        {
            titleTranslateText = tutorialTitleText.gameObject.AddComponent<TranslateTextTMPro>();
            titleTranslateText.AddVisitor(s => 
            {
                return s.Replace("{1}", Manager.Get<BoyfriendsManager>().choosedBoyfriendName)
                        .Replace("{0}", Manager.Get<GirlManager>().choosedGirlName);
            });
        }

        descriptionTranslateText = tutorialDescriptionText.GetComponent<TranslateTextTMPro>();

        if (descriptionTranslateText == null)
        {
            descriptionTranslateText = tutorialDescriptionText.gameObject.AddComponent<TranslateTextTMPro>();
            descriptionTranslateText.AddVisitor(s =>
            {
                return s.Replace("{1}", Manager.Get<BoyfriendsManager>().choosedBoyfriendName)
                        .Replace("{0}", Manager.Get<GirlManager>().choosedGirlName);
            });
        }

        // Takes the first Button on this object or below it. The play label's TranslateTextTMPro
        // is searched under that button. If none is found, one is added to the button's
        // TextMeshProUGUI with a fixed key, a default text and upper-case transformation.
        playButton = GetComponentInChildren<Button>();
        playButtonTranslateText = playButton.GetComponentInChildren<TranslateTextTMPro>();

        if (playButtonTranslateText == null)
        {
            playButtonTranslateText = playButton.GetComponentInChildren<TextMeshProUGUI>().gameObject.AddComponent<TranslateTextTMPro>();
            playButtonTranslateText.defaultText = "PLAY";
            playButtonTranslateText.translationKey = "minigame.tutorial.button.play";
            playButtonTranslateText.transformation = TranslateTextTMPro.TransformationMode.TO_UPPER;
            playButtonTranslateText.ForceRefresh();
        }
    }

    public void SetTutorialTitleText(string text)
    {
        titleTranslateText.translationKey = text;
        titleTranslateText.ForceRefresh();



        // The play label is refreshed together with each title change; after Awake it is set, so
        // the check matters only before Awake.
        if (playButtonTranslateText != null)
        {
            playButtonTranslateText.ForceRefresh();
        }

    }

    public void SetTutorialDescriptionText(string text)
    {
        descriptionTranslateText.translationKey = text;
        descriptionTranslateText.ForceRefresh();
    }

    /// <summary>
    /// Play switches straight to the named state with no transition; TutorialHide does the same
    /// with "Hide".
    /// </summary>
    public void TutorialShow()
    {
        tutorialAnimator.Play("Show");
    }

    public void TutorialHide()
    {
        tutorialAnimator.Play("Hide");
    }
}

/// <summary>
/// Flips isOn on each button click and keeps one of two objects shown. RequireComponent makes Unity
/// add the Button when this component is added.
/// </summary>
[RequireComponent(typeof(Button))]
public class CustomToggle : MonoBehaviour
{
    public bool isOn = true;
    public GameObject onObject;
    public GameObject offObject;

    Button button;

    TranslateTextTMPro onObjectTranslation;
    TranslateTextTMPro offObjectTranslation;

    /// <summary>
    /// The labels are looked up once here. Toggle runs at the end of Awake, so the object matching
    /// the inspector value of isOn is visible before any click.
    /// </summary>
    void Awake()
    {
        onObjectTranslation = onObject.GetComponentInChildren<TranslateTextTMPro>();
        offObjectTranslation = offObject.GetComponentInChildren<TranslateTextTMPro>();

        button = GetComponent<Button>();
        // Example: isOn starts true, so onObject shows; the first click makes it false, which
        // hides onObject and shows offObject.
        button.onClick.AddListener(delegate
        {
            isOn = !isOn;
            Toggle();
        });
        Toggle();
    }

    /// <summary>
    /// Refreshes both labels before switching visibility. The two SetActive calls take opposite
    /// values, so one object is shown and the other hidden.
    /// </summary>
    void Toggle()
    {
        if (onObjectTranslation != null)
            onObjectTranslation.ForceRefresh();

        if (offObjectTranslation != null)
            offObjectTranslation.ForceRefresh();

        onObject.SetActive(isOn);
        offObject.SetActive(!isOn);
    }
}
#endregion

#region CutScenes & Animation

/// <summary>
/// Plays a cut-scene animation. Once layer 0 reaches 95 percent of its current state, it tells the
/// assigned PlayMakerFSM it has finished and destroys its own object.
/// </summary>
public class CutSceneAnimator : MonoBehaviour
{
    public AudioClip clipToPlayFromAnimation;

    /// <summary>
    /// Hidden in the inspector, so it is assigned from code. While it is null, Update neither sends
    /// the event nor destroys the object.
    /// </summary>
    [HideInInspector]
    public PlayMakerFSM playmakerController;

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // normalizedTime counts loops, so 0.95 means 95 percent of the first play. The object is
        // destroyed on the first frame that passes the check, so Update does not run again and the
        // event is sent once.
        if ((animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f) && (playmakerController != null))
        {
            playmakerController.SendEvent("animatorFinished");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Plays clipToPlayFromAnimation through the MusicManager, with both numeric arguments at 1.
    /// </summary>
    public void PlayChoosenSound()
    {
        Manager.Get<MusicManager>().Play(clipToPlayFromAnimation, 1f, 1f);
    }
}

/// <summary>
/// Deactivates the animator's object once layer 0 has played past one full cycle and no transition
/// is running. It checks layer 0 whatever layer the state sits on. Deactivation stops the animator,
/// so the updates end there.
/// </summary>
public class DisableObject : StateMachineBehaviour
{
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !animator.IsInTransition(0))
        {
            animator.gameObject.SetActive(false);
        }
    }
}
#endregion

#region Game Logic
/// <summary>
/// Animates a slider toward the love progress held by GameProgressManager. When the maximum has
/// grown, it fills the bar, restarts it at zero, and may show a level-up popup before animating to
/// the new progress.
/// </summary>
public class HomeLoveSlider : MonoBehaviour
{
    /// <summary>
    /// Despite the names, these values are passed to ChangeSpeed as durations in seconds: 0.5 to
    /// fill to the old maximum and 1.0 to reach the stored progress.
    /// </summary>
    public float updateNormalSpeed = 1.0f;
    public float updateMaxSpeed = 0.5f;
    public float updateSpeed = 0.25f;

    /// <summary>
    /// Set from outside to start an animation; Update clears it once the slider matches both
    /// loveProgress and loveMaxProgress.
    /// </summary>
    public bool updateSlider = false;

    /// <summary>
    /// Keeps a second coroutine from starting while one runs; ChangeSpeed and OnDisable reset it.
    /// </summary>
    private bool updating = false;

    private Slider thisSlider;

    private GameProgressManager gameProgressManager;
    private PopUpManager popupManager;

    void Awake()
    {
        gameProgressManager = Manager.Get<GameProgressManager>();
        popupManager = Manager.Get<PopUpManager>();

        thisSlider = GetComponent<Slider>();
        thisSlider.maxValue = gameProgressManager.loveMaxProgress;
        thisSlider.value = gameProgressManager.loveProgress;
    }

    void Update()
    {
        // Level-up step. When the bar has filled to its old maximum and the manager's maximum
        // differs, the bar restarts at zero with the new maximum. This happens only below level 5,
        // and the popup shows only above level 1.
        if((thisSlider.value == thisSlider.maxValue) && (thisSlider.maxValue != gameProgressManager.loveMaxProgress) && gameProgressManager.level < 5)
        {
            thisSlider.value = 0.0f;
            thisSlider.maxValue = gameProgressManager.loveMaxProgress;

            if (gameProgressManager.level > 1)
            {
                popupManager.ShowLevelUp();
            }
        }

        if (updateSlider && !updating)
        {
            // Example: max 100, value 40, then the manager holds max 150 and progress 20. Since
            // 100 < 150, the bar fills 40 to 100 in 0.5 s, then resets to 0 with max 150. The next
            // pass animates 0 to 20 in 1 s, after which the check below clears updateSlider.
            if (thisSlider.maxValue < gameProgressManager.loveMaxProgress)
            {
                updating = true;
                StartCoroutine(ChangeSpeed(thisSlider.value, thisSlider.maxValue, updateMaxSpeed));
            }
            else
            {
                updating = true;
                StartCoroutine(ChangeSpeed(thisSlider.value, gameProgressManager.loveProgress, updateNormalSpeed));
            }
        }

        if ((thisSlider.value == gameProgressManager.loveProgress) && (thisSlider.maxValue == gameProgressManager.loveMaxProgress))
        {
            updateSlider = false;

            gameProgressManager.ShowCutSceneAt50Percent();
        }
    }

    /// <summary>
    /// Lerps the slider from v_start to v_end over duration seconds, one step per frame. It then
    /// writes v_end exactly, so the equality checks in Update can match. A duration of 0 skips the
    /// loop and jumps straight to v_end.
    /// </summary>
    IEnumerator ChangeSpeed(float v_start, float v_end, float duration)
    {
        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            thisSlider.value = Mathf.Lerp(v_start, v_end, (elapsed / duration));
            elapsed += Time.deltaTime;
            yield return null;
        }
        thisSlider.value = v_end;

        updating = false;
    }

    /// <summary>
    /// Stopping the coroutines would leave updating stuck at true, so it is cleared here. The bar
    /// also snaps to the stored progress, so a re-enabled object does not resume mid-animation.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        thisSlider.value = gameProgressManager.loveProgress;
        updating = false;
    }
}

/// <summary>
/// Replaces this object's children with a fresh clone of prefab and configures it. The optional
/// steps set the animator controller and trigger, outfit overrides, material, sorting layer and a
/// named child to activate.
/// </summary>
public class InjectPrefabAdvanced : MonoBehaviour
{
    public RuntimeAnimatorController animatorControllerToSet;
    public GameObject prefab;

    public bool setGirlStartOutfit = false;
    public SetGirlOutfit.GirlType girlStartOutfit;

    public bool setBoyfriendStartOutfit = false;
    public SetBoyfriendOutfit.BoyfriendType boyfriendStartOutfit;

    public Material changeMaterialTo;

    public bool testSpawnInEditor;

    public bool changeSortingLayer;
    public string layerName = "OverHomeGirl";

    public string setTriggerOnInject = string.Empty;

    public string findAndActivateObjectWithName = string.Empty;

    /// <summary>
    /// testSpawnInEditor acts as a one-shot inspector switch: ticking it outside play mode clears
    /// it and injects at once.
    /// </summary>
    void OnValidate()
    {
        if (!Application.isPlaying && testSpawnInEditor)
        {
            testSpawnInEditor = false;
            Inject();
        }
    }

    /// <summary>
    /// Each enable produces a new clone, injected at the end of that frame. Disabling the object
    /// before then stops the coroutine, and nothing is injected.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(InjectNextFrame());
    }

    private IEnumerator InjectNextFrame()
    {
        yield return new WaitForEndOfFrame();
        Inject();
    }

    void Inject()
    {
        if (this.transform.childCount > 0)
        {
            // Removes every existing child so repeated injections never stack clones; from the
            // last, as DestroyImmediate in the editor takes a child out of the list at once.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Common.Utils.Misc.ContextIndependendDestroy(transform.GetChild(i).gameObject);
            }
        }

        // Created at the world origin and then parented with worldPositionStays false, so the
        // clone sits at this transform's origin with no local rotation.
        GameObject clone = Instantiate(prefab, Vector3.zero, Quaternion.identity);

        var animator = clone.GetComponent<Animator>();

        if (animator != null)
        {
            // The trigger is set on the newly assigned controller, so setTriggerOnInject must name
            // one of its parameters.
            animator.runtimeAnimatorController = animatorControllerToSet;

            if (!string.IsNullOrEmpty(setTriggerOnInject))
                animator.SetTrigger(setTriggerOnInject);
        }

        clone.transform.SetParent(transform, false);

        // The clone must carry SetGirlOutfit when this flag is on. The override fields are written
        // after Awake and OnEnable have run on the clone, but before its Start.
        if (setGirlStartOutfit)
        {
            SetGirlOutfit setGirlOutfit = clone.GetComponent<SetGirlOutfit>();
            setGirlOutfit.overrideGirlOutfit = true;
            setGirlOutfit.girlTypeToOverride = girlStartOutfit;
        }

        if (setBoyfriendStartOutfit)
        {
            SetBoyfriendOutfit setBoyfriendOutfit = clone.GetComponent<SetBoyfriendOutfit>();
            setBoyfriendOutfit.overrideBoyfriendOutfit = true;
            setBoyfriendOutfit.boyfriendTypeToOverride = boyfriendStartOutfit;
        }

        if(changeMaterialTo != null)
        {
            // Searches from this object downward, inactive renderers included, rather than only
            // inside the clone.
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
            foreach(SpriteRenderer renderer in renderers)
            {
                renderer.sharedMaterial = changeMaterialTo;
            }
        }

        if (changeSortingLayer)
        {
            MoveToLayer(clone.transform, layerName);
        }

        //find child by name and enable it to do the intro effect for glasses for example

        if (!string.IsNullOrEmpty(findAndActivateObjectWithName))
        {
            // A name that is not found is ignored.
            Transform child = clone.transform.FindChildRecursively(findAndActivateObjectWithName);
            if(child != null)
                child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// If root has a ChangeSortingLayerRecursively anywhere beneath it, only the renderers that
    /// component lists are moved. Otherwise every SpriteRenderer under root is moved, inactive ones
    /// included.
    /// </summary>
    void MoveToLayer(Transform root, string layerName)
    {
        ChangeSortingLayerRecursively changeLayers = root.GetComponentInChildren<ChangeSortingLayerRecursively>(true);

        if (changeLayers != null)
        {
            foreach(SpriteRenderer renderer in changeLayers.spriteRenderers)
            { 
                renderer.sortingLayerName = layerName;
            }
        }
        else
        {
            foreach (SpriteRenderer renderer in root.GetComponentsInChildren<SpriteRenderer>(true))
            {
                renderer.sortingLayerName = layerName;
            }
        }
    }
}

/// <summary>
/// ExecuteInEditMode runs Awake, Update and OnEnable in the editor too. That is why the managers
/// come from FindObjectOfType outside play mode and from Manager.Get in play mode.
/// </summary>
[ExecuteInEditMode]
public class MapElement : MonoBehaviour
{
    [System.Serializable]
    public enum Status
    {
        active,
        notActive,
        completed
    }

    public MiniGamesManager.MiniGameType miniGameType;
    public GameObject layoutElement;
    public GameObject shineElement;
    public GameObject overlay;

    public GameObject buttonLocked;

    public GameObject buttonUnlocked;
    private Button chooseButton;

    public GameObject buttonCompleted;
    private Button completeButton;

    public Image mapImage;

    /// <summary>
    /// Recomputed by UpdateMap; Update redraws the child objects from it every frame.
    /// </summary>
    public Status status = Status.notActive;

    [HideInInspector]
    public MiniGamesManager miniGamesManager;
    /// <summary>
    /// Index of the mini-game found by UpdateMap; both click listeners read it at click time, so a
    /// later refresh changes which game they start.
    /// </summary>
    private int miniGameIndex;

    private PopUpManager popupManager;

    void Awake()
    {
        chooseButton = buttonUnlocked.GetComponentInChildren<Button>();
        completeButton = buttonCompleted.GetComponentInChildren<Button>();

        mapImage = GetComponent<Image>();

        if (!Application.isPlaying)
            miniGamesManager = FindObjectOfType<MiniGamesManager>();
        else
            miniGamesManager = Manager.Get<MiniGamesManager>();

        if (!Application.isPlaying)
            popupManager = FindObjectOfType<PopUpManager>();
        else
            popupManager = Manager.Get<PopUpManager>();

        // Runs before the listeners are attached, so the index is set before any click can use it.
        UpdateMap();

        // Both buttons do the same thing, so an unlocked and a completed mini-game are entered the
        // same way.
        chooseButton.onClick.AddListener(delegate
        {
            miniGamesManager.ChooseMiniGame(miniGameIndex);

            ShowMakeupIfNeeded();
        });

        completeButton.onClick.AddListener(delegate
        {
            miniGamesManager.ChooseMiniGame(miniGameIndex);

            ShowMakeupIfNeeded();
        });
    }

    /// <summary>
    /// Locked shows the overlay and lock button and hides the map image. Active shows the unlocked
    /// button and the shine. Completed shows the completed button without the shine.
    /// </summary>
    void Update()
    {
        if (status == Status.notActive)
        {
            overlay.SetActive(true);
            buttonLocked.SetActive(true);
            buttonUnlocked.SetActive(false);
            buttonCompleted.SetActive(false);
            layoutElement.SetActive(false);
            shineElement.SetActive(false);
            mapImage.enabled = false;
        }
        else if (status == Status.active)
        {
            overlay.SetActive(false);
            buttonLocked.SetActive(false);
            buttonUnlocked.SetActive(true);
            buttonCompleted.SetActive(false);
            layoutElement.SetActive(true);
            shineElement.SetActive(true);
            mapImage.enabled = true;
        }
        else
        {
            overlay.SetActive(false);
            buttonLocked.SetActive(false);
            buttonUnlocked.SetActive(false);
            buttonCompleted.SetActive(true);
            layoutElement.SetActive(true);
            shineElement.SetActive(false);
            mapImage.enabled = true;
        }

        // Pressing the 1 key re-reads the status from the manager.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            UpdateMap();
        }
    }

    void UpdateMap()
    {
        // The return value is not used; the index and flags are read from the manager's
        // choosedMiniGame right after this call.
        miniGamesManager.GetFirstUnlockedMiniGameOfType(miniGameType);
        miniGameIndex = miniGamesManager.choosedMiniGame.index;

        // Not unlocked gives notActive whatever the completed flag says. Unlocked and completed
        // gives completed; unlocked alone gives active.
        if (miniGamesManager.choosedMiniGame.miniGameUnlocked)
            if (miniGamesManager.choosedMiniGame.miniGameCompleted)
                status = Status.completed;
            else
                status = Status.active;
        else
            status = Status.notActive;
    }

    void OnEnable()
    {
        // Skipped when Awake found no manager; on the first activation Awake has already refreshed
        // once.
        if (miniGamesManager != null)
            UpdateMap();
    }

    /// <summary>
    /// When the reminder settings require it, the makeup popup is shown instead of starting the
    /// game. Otherwise a stored counter is increased and the game starts. Example: with no stored
    /// value the read gives 1, so 2 is written.
    /// </summary>
    void ShowMakeupIfNeeded()
    {
        if (Manager.Get<ModelManager>().popupReminderSettings.HasToShowMakeupReminder())
        {
            popupManager.ShowApplyMakeup();
        }
        else
        {
            int newClothes = PlayerPrefs.GetInt("minigames.new.clothes", 1);
            PlayerPrefs.SetInt("minigames.new.clothes", newClothes + 1);
            miniGamesManager.PlayMiniGame();
        }
    }
}


/// <summary>
/// Shows one of texts at random each time the object is enabled.
/// </summary>
public class RandomSingingText : MonoBehaviour
{
    [Multiline]
    public string[] texts;

    private Text text;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void OnEnable()
    {
        RandomizeText();
    }

    public void RandomizeText()
    {
        // The int overload of Random.Range excludes its upper bound, so every index from 0 to
        // Length - 1 can come up; an empty array makes the indexing throw.
        text.text = texts[UnityEngine.Random.Range(0, texts.Length)];
    }
}

/// <summary>
/// Shows a random food child, then either drops a falling copy of it or hides it as eaten.
/// </summary>
public class RandomizeAndDropFood : MonoBehaviour
{
    public Transform foodParent;
    public Transform dropFoodParent;

    Transform currentFood;

    /// <summary>
    /// Activates one random child of foodParent and remembers it; an empty parent makes GetChild
    /// throw.
    /// </summary>
    public void ShowRandomFood()
    {
        currentFood = foodParent.GetChild(Random.Range(0, foodParent.childCount));
        currentFood.gameObject.SetActive(true);
    }

    /// <summary>
    /// The copy is created under the original's parent, so it starts at the same spot, and moving
    /// it under dropFoodParent keeps that world position. A gravity scale of 15 makes it fall fast,
    /// and it is destroyed after 5 seconds.
    /// </summary>
    public void DropCurrentFood()
    {
        if (currentFood != null)
        {
            GameObject newFoodDrop = Instantiate(currentFood.gameObject, currentFood.parent);
            currentFood.gameObject.SetActive(false);
            newFoodDrop.transform.parent = dropFoodParent;

            Rigidbody2D rb = newFoodDrop.AddComponent<Rigidbody2D>();
            rb.drag = 0.1f;
            rb.gravityScale = 15;

            Destroy(newFoodDrop, 5.0f);
        }
    }

    /// <summary>
    /// Hides the shown food without making a falling copy; currentFood stays set.
    /// </summary>
    public void EatCurrentFood()
    {
        if (currentFood != null)
        {
            currentFood.gameObject.SetActive(false);
        }

    }
}

/// <summary>
/// Clears the trigger on entering the state, so a trigger set more than once does not stay pending
/// and fire again after the state is reached.
/// </summary>
public class ResetTrigger : StateMachineBehaviour
{
    public string triggerName = "Click";
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger(triggerName);
    }
}

public class ResetProgress : MonoBehaviour
{

    void OnDisable()
    {
    }
}


/// <summary>
/// Writes the chosen boyfriend name into the label once in Awake, with the first letter upper-cased
/// and appendOnEnd added; later name changes are not picked up.
/// </summary>
public class SetBoyfriendName : MonoBehaviour
{
    public string appendOnEnd = string.Empty;

    void Awake()
    {
        GetComponent<TextMeshProUGUI>().text = UppercaseFirst(Manager.Get<BoyfriendsManager>().choosedBoyfriendName) + appendOnEnd;
    }

    /// <summary>
    /// char.ToUpper uses the current culture; "abc" becomes "Abc". Null or empty gives an empty
    /// string, so the label shows only appendOnEnd.
    /// </summary>
    static string UppercaseFirst(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        char[] a = s.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }
}

#endregion
