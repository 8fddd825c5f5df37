using UnityEngine;

namespace Common.Utils
{
    /// <summary>
    /// The scene's one instance of T, made on a new object when the scene has none.
    /// </summary>
    public static class MonoBehaviourSingleton<T> where T : MonoBehaviour
    {
        public static T get
        {
            get
            {
                T instance = Object.FindObjectOfType<T>();
                if (instance == null)
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();

                return instance;
            }
        }
    }
}
