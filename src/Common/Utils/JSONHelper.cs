using System;
using UnityEngine;

namespace Common.Utils
{
    /// <summary>
    /// JsonUtility reads and writes objects only, so an array travels wrapped in one.
    /// </summary>
    public static class JSONHelper
    {
        public static string ToJson<T>(T[] array)
        {
            return JsonUtility.ToJson(new Wrapper<T> { Items = array });
        }

        public static T[] FromJson<T>(string json)
        {
            return JsonUtility.FromJson<Wrapper<T>>(json).Items;
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
