using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the text of translationKey on this object's TextMeshProUGUI, read from
/// Resources/translations.txt (key, tab, text a line); without one, defaultText, else the key.
/// </summary>
public class TranslateTextTMPro : MonoBehaviour
{
    public enum TransformationMode
    {
        NONE,
        TO_UPPER
    }

    public string translationKey = string.Empty;
    public string defaultText = string.Empty;
    public TransformationMode transformation;

    private readonly List<Func<string, string>> visitors = new List<Func<string, string>>();

    /// <summary>
    /// Visitors change the text in the order they were added, before the transformation.
    /// </summary>
    public void AddVisitor(Func<string, string> visitor)
    {
        visitors.Add(visitor);
    }

    public void ForceRefresh()
    {
        string text = Translation(translationKey);
        if (text == null)
            text = string.IsNullOrEmpty(defaultText) ? translationKey : defaultText;

        foreach (Func<string, string> visitor in visitors)
        {
            text = visitor(text);
        }

        if (transformation == TransformationMode.TO_UPPER)
            text = text.ToUpperInvariant();

        GetComponent<TextMeshProUGUI>().text = text;
    }

    private static string Translation(string key)
    {
        string path = Application.dataPath + "/Resources/translations.txt";
        if (!File.Exists(path))
            return null;

        foreach (string line in File.ReadAllLines(path))
        {
            string[] entry = line.Split('\t');
            if (entry.Length > 1 && entry[0] == key)
                return entry[1];
        }

        return null;
    }
}
