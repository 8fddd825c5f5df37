using UnityEngine;

/// <summary>
/// The boyfriend's outfit on a prefab, which a spawner may override with one boyfriend's outfit.
/// </summary>
public class SetBoyfriendOutfit : MonoBehaviour
{
    /// <summary>
    /// In the order of BoyfriendsManager's outfit indexes.
    /// </summary>
    public enum BoyfriendType
    {
        sebastian,
        chris,
        owen,
        caleb
    }

    public bool overrideBoyfriendOutfit;
    public BoyfriendType boyfriendTypeToOverride;
}
