using UnityEngine;

/// <summary>
/// The girl's outfit on a prefab, which a spawner may override with one girl's outfit.
/// </summary>
public class SetGirlOutfit : MonoBehaviour
{
    /// <summary>
    /// In GirlManager.SetGirl's order.
    /// </summary>
    public enum GirlType
    {
        success,
        cool,
        fashion,
        geek
    }

    public bool overrideGirlOutfit;
    public GirlType girlTypeToOverride;
}
