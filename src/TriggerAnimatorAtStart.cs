/*
 * Fires the named trigger on this object's Animator once, at Start.
 */
using UnityEngine;

public class TriggerAnimatorAtStart : MonoBehaviour
{
    public string triggerName = string.Empty;

    void Start()
    {
        GetComponent<Animator>().SetTrigger(triggerName);
    }
}
