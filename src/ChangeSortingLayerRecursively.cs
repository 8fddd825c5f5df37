using UnityEngine;

/// <summary>
/// Names the sprite renderers of a prefab that move when the prefab changes sorting layer.
/// </summary>
public class ChangeSortingLayerRecursively : MonoBehaviour
{
    public SpriteRenderer[] spriteRenderers;
}
