using UnityEngine;

/// <summary>
/// The root of a mini-game's prefab: the girl's and the boyfriend's animators in it.
/// </summary>
public class MiniGameController : MonoBehaviour
{
    public Animator girlAnimator;
    public Animator boyfriendAnimator;
}
