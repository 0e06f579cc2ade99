/*
 * Turns newline-separated text into ConfigParametr objects. Each line is split at ':' into a key
 * and a cell list, and StringToDictionary splits that list at ';' into '='-separated pairs.
 * DictionaryToString writes a dictionary back in the same cell format. Malformed input is reported
 * with Unity warnings, not exceptions.
 */
using System.Collections.Generic;
using System.Linq;

public class ConfigParser
{
    private static char[] paramKeySeparators = { ':' };
    private static char[] cellSeparators = { ';' };
    private static char[] keyValueSeparators = { '=' };

    public static List<ConfigParametr> ParseStringToParametrs(string source)
    {
        List<ConfigParametr> result = new List<ConfigParametr>();
        string[] lines = source.Split('\n');

        foreach (string line in lines)
        {
            if(string.IsNullOrEmpty(line))
                continue;

            string trimmedLine = line.Trim();
            // A line with a second ':' gives more than two parts and is skipped. For example,
            // "speed:a=1;b=2" gives the key "speed" and the cells "a=1;b=2".
            string[] parts = trimmedLine.Split(paramKeySeparators, System.StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 2)
            {
                UnityEngine.Debug.LogWarning("ConfigParser.ParseStringToParametrs : Error when parsing line (" + trimmedLine + ") ; Key or parametrs list empty");
                continue;
            }

            string key = parts[0];
            Dictionary<string, string> parametrs = StringToDictionary(parts[1].Trim());

            // The dictionary comes back empty when its first cell is malformed, so this check
            // drops such lines.
            if(!string.IsNullOrEmpty(key) && parametrs.Count > 0)
                result.Add(new ConfigParametr(key.Trim(), parametrs));
            else
                 UnityEngine.Debug.LogWarning("ConfigParser.ParseStringToParametrs : Error when parsing line (" + trimmedLine + ") ; Key or parametrs list empty");
        }

        return result;
    }

    public static Dictionary<string, string> StringToDictionary(string source)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        string[] cells = source.Split(cellSeparators, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < cells.Length; i++)
        {
            string[] parts = cells[i].Split(keyValueSeparators, System.StringSplitOptions.RemoveEmptyEntries);

            if(parts.Length != 2)
            {
                UnityEngine.Debug.LogWarning("ConfigParser.StringToDictionary : StringToDictionary ("+ source + ") ; Key or parametrs list empty");
                // Pairs parsed before a bad cell are kept and later ones are dropped. For example,
                // "a=1;b;c=3" yields only a.
                break;
            }

            // A repeated key keeps its last value.
            result[parts[0].Trim()] = parts[1].Trim();
        }

        return result;
    }

    public static string DictionaryToString(Dictionary<string, string> source)
    {
        // Nothing is escaped, so keys or values containing ';' or '=' will not parse back the
        // same.
        return string.Join(cellSeparators[0].ToString(), source.Select(pair => pair.Key + keyValueSeparators[0] + pair.Value).ToArray());
    }

}
