// Stand-in for the localisation plug-in (static Language with LanguageCode): key lookup from a plain table file.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The languages the localisation offers; the game compares against the last three.</summary>
public enum LanguageCode
{
    EN,
    ZH_CN,
    KO,
    JA
}

/// <summary>
/// Looks keys up in the table of the current language: the text asset "Languages/&lt;code&gt;" from Resources, one
/// "KEY=text" entry a line ("\n" in the text stands for a line break). A key that is not in the table, or a
/// language without a table, reads as the key itself. The chosen language is kept in PlayerPrefs (English until
/// one is chosen), so it holds at the next start. Loaded lazily, so it is safe to call from static initialisers.
/// </summary>
public static class Language
{
    private const string ChosenLanguageKey = "Language";
    private static LanguageCode tableLanguage;
    private static Dictionary<string, string> table;
    private static readonly List<Action> switchHandlers = new List<Action>();

    public static LanguageCode CurrentLanguage()
    {
        string chosen = PlayerPrefs.GetString(ChosenLanguageKey, LanguageCode.EN.ToString());
        return Enum.IsDefined(typeof(LanguageCode), chosen) ? (LanguageCode)Enum.Parse(typeof(LanguageCode), chosen) : LanguageCode.EN;
    }

    public static string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        LanguageCode code = CurrentLanguage();
        if (table == null || tableLanguage != code)
        {
            table = LoadTable(code);
            tableLanguage = code;
        }
        string text;
        return table.TryGetValue(key, out text) ? text : key;
    }

    /// <summary>
    /// Registers a handler for language switches. A language is always loaded, so the handler also runs at
    /// once for the current one.
    /// </summary>
    public static void OnSwitchLanguage(Action handler)
    {
        if (handler == null)
        {
            return;
        }
        switchHandlers.Add(handler);
        handler();
    }

    /// <summary>
    /// Makes another language current and keeps the choice, tells every registered handler, then sends
    /// ChangedLanguage(code) to every active object so the texts on screen follow.
    /// </summary>
    public static void SwitchLanguage(LanguageCode code)
    {
        PlayerPrefs.SetString(ChosenLanguageKey, code.ToString());
        foreach (Action handler in switchHandlers.ToArray())
        {
            handler();
        }
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            go.SendMessage("ChangedLanguage", code, SendMessageOptions.DontRequireReceiver);
        }
    }

    private static Dictionary<string, string> LoadTable(LanguageCode code)
    {
        var result = new Dictionary<string, string>();
        var asset = Resources.Load("Languages/" + code) as TextAsset;
        if (asset == null || asset.text == null)
        {
            return result;
        }
        foreach (string rawLine in asset.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            int separator = line.IndexOf('=');
            if (separator <= 0)
            {
                continue;
            }
            result[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
        }
        return result;
    }
}
