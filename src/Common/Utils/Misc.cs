using System;
using UnityEngine;

namespace Common.Utils
{
    public static class Misc
    {
        /// <summary>
        /// Destroy while playing; the editor allows only DestroyImmediate.
        /// </summary>
        public static void ContextIndependendDestroy(UnityEngine.Object obj)
        {
            if (Application.isPlaying)
                UnityEngine.Object.Destroy(obj);
            else
                UnityEngine.Object.DestroyImmediate(obj);
        }

        /// <summary>
        /// Unix time in seconds.
        /// </summary>
        public static int GetTimeStamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
