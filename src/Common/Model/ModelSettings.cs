/*
 * Answers int and float lookups by key: a downloaded string that parses under the invariant
 * culture wins, otherwise the default that a module gave is converted. For example, a downloaded
 * "5" gives GetInt 5, while "5.5" fails int.TryParse and falls back to the default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Common.Model
{
    /// <summary>
    /// The model's settings: a key's downloaded value where the download has a number for it, else
    /// the default its module gave.
    /// </summary>
    public class ModelSettings
    {
        private readonly ModelDescription description;
        private readonly Dictionary<string, string> downloaded;

        internal ModelSettings(ModelDescription description, Dictionary<string, string> downloaded)
        {
            this.description = description;
            this.downloaded = downloaded;
        }

        public int GetInt(string key)
        {
            string text;
            int value;
            if (downloaded.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;

            // Reached when the key was not downloaded or did not parse. A float default is rounded
            // to the nearest even number, so 2.5f gives 2. A key with no default throws
            // KeyNotFoundException.
            return Convert.ToInt32(description.defaults[key], CultureInfo.InvariantCulture);
        }

        public float GetFloat(string key)
        {
            string text;
            float value;
            if (downloaded.TryGetValue(key, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;

            return Convert.ToSingle(description.defaults[key], CultureInfo.InvariantCulture);
        }
    }
}
