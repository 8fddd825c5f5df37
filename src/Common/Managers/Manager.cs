using System;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Base of the scene's managers: each is found by type through Get, and the engine's Start inits
    /// it once, after the managers that GetDependencies names.
    /// </summary>
    public abstract class Manager : MonoBehaviour
    {
        private bool initialised;

        public static T Get<T>() where T : Manager
        {
            return FindObjectOfType<T>();
        }

        public virtual Type[] GetDependencies()
        {
            return new Type[0];
        }

        public abstract void Init();

        private void Start()
        {
            InitOnce();
        }

        private void InitOnce()
        {
            if (initialised)
                return;

            // Marked first, so that a manager reached again through the dependencies is not init twice.
            initialised = true;

            foreach (Type dependency in GetDependencies())
            {
                ((Manager)FindObjectOfType(dependency)).InitOnce();
            }

            Init();
        }
    }
}
