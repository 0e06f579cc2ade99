// Stand-in for the localisation plug-in (static Language with LanguageCode): key lookup from a plain table file.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The language codes the game compares against, plus the default.</summary>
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
/// language without a table, reads as the key itself. Loaded lazily, so it is safe to call from static
/// initialisers.
/// </summary>
public static class Language
{
    private static LanguageCode currentLanguage = LanguageCode.EN;
    private static Dictionary<string, string> table;
    private static readonly List<Action> switchHandlers = new List<Action>();

    public static LanguageCode CurrentLanguage()
    {
        return currentLanguage;
    }

    public static string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        if (table == null)
        {
            table = LoadTable(currentLanguage);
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

    /// <summary>Makes another language current, reloads its table and tells every registered handler.</summary>
    public static void SwitchLanguage(LanguageCode code)
    {
        currentLanguage = code;
        table = LoadTable(code);
        foreach (Action handler in switchHandlers.ToArray())
        {
            handler();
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
