using UnityEngine;

namespace Common.Behaviours
{
    /// <summary>
    /// Holds whether developer mode is on.
    /// </summary>
    public class DeveloperModeBehaviour : MonoBehaviour
    {
        public bool developerMode;

        public void DeveloperOff()
        {
            developerMode = false;
        }
    }
}
