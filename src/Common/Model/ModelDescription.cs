using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>
    /// The default value of every setting key, given by the model modules.
    /// </summary>
    public class ModelDescription
    {
        internal readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public void AddDescription(string key, int value)
        {
            defaults[key] = value;
        }

        public void AddDescription(string key, float value)
        {
            defaults[key] = value;
        }
    }
}
