using UnityEngine;

/// <summary>
/// Extension methods shared by the game's scripts.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// string.Format: in the game's texts {0} is the girl's name and {1} the boyfriend's.
    /// </summary>
    public static string Formatted(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// Depth first, inactive children too; null when no child below has the name.
    /// </summary>
    public static Transform FindChildRecursively(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
                return child;

            Transform found = child.FindChildRecursively(name);
            if (found != null)
                return found;
        }

        return null;
    }
}
