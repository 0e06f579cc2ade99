/*
 * Holds one configuration entry, a key plus a map of sub-keys to raw text values, and converts
 * those texts on request into strings, ints, floats, int arrays or prices. The entry's type is
 * fixed at construction from the number of entries. The parameterless getters read the only entry
 * and refuse composite entries. Getters without a default index the map directly and throw when
 * the sub-key is absent, while those with a default check HasSubKey first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ConfigParametr
{
    public ConfigParametrType Type;
    public string Key;
    Dictionary<string, string> values;


    public ConfigParametr(string key, Dictionary<string, string> values)
    {
        Key = key;
        this.values = values;
        // More than one entry makes it Composite, and one or zero entries make it Simple, so an
        // empty map passes the composite check in the parameterless getters and then fails at
        // First().
        Type = values.Count > 1 ? ConfigParametrType.Composite : ConfigParametrType.Simple;
    }
    public List<string> GetAllSubKeys() { return values.Keys.ToList(); }

    public bool HasSubKey(string subKey) { return values.ContainsKey(subKey); }

	public string GetStringValue(string subKey) { return values[subKey]; }
	public string GetStringValue(string subKey, string defaultValue) {return HasSubKey(subKey)? GetStringValue(subKey): defaultValue; }

    /// <summary>
    /// Plain integers are returned as parsed, and "iAP" (-10), "trophy" and "candy" (-1) map to
    /// fixed codes. Any other text goes to Convert.ToInt32, which throws on it.
    /// </summary>
    public int GetPriceValue(string subKey) {
        int val;
        if (int.TryParse(values[subKey], out val)) { return val; }
        if (values[subKey].Equals("iAP")) { return -10; }
        if (values[subKey].Equals("trophy")) { return -1; }
        if (values[subKey].Equals("candy")) { return -1; }

        return GetIntValue(subKey);
    }
    /// <summary>
    /// Unlike the overload above, a missing sub-key or unmatched text returns defaultValue instead
    /// of throwing.
    /// </summary>
    public int GetPriceValue(string subKey, int defaultValue) {
        if (HasSubKey (subKey)) {
            string text = GetStringValue (subKey);
            int val;
            if (int.TryParse (text, out val)) { return val; }
            if (text.Equals ("iAP")) { return -10; }
            if (values[subKey].Equals ("candy")) { return -1; }
        }
        
        return defaultValue;
    }


	public int GetIntValue(string subKey) { return Convert.ToInt32(values[subKey]); }

	public int GetIntValue(string subKey, int defaultValue) {
	    if (!HasSubKey(subKey)) return defaultValue;
		string text = GetStringValue(subKey);
        int val;
        if (int.TryParse (text, out val)) { return val; }
        return defaultValue;
	}
	public float GetFloatValue(string subKey) { return TextFormatter.ConvertStringToFloat(values[subKey]); }
	public float GetFloatValue(string subKey, float defaultValue) { return HasSubKey(subKey)? TextFormatter.ConvertStringToFloat(values[subKey]): defaultValue; }
    /// <summary>
    /// Spaces are stripped before splitting on commas, so "4, 8,15" gives {4, 8, 15}. An empty
    /// piece, such as one left by a trailing comma, fails TryParse and throws with every split
    /// piece listed.
    /// </summary>
    public int[] GetIntArray(string subKey) {
        string arrayText = values[subKey];
        arrayText = arrayText.Replace(" ", string.Empty);
        string[] textValues = arrayText.Split(new char[] { ',' });
        int[] intValues = new int[textValues.Length];
        int val;
        for (int i = 0; i < textValues.Length; ++i) {
            if (!int.TryParse(textValues[i], out val)) { throw new Exception(string.Format("Value of '{0}' is not in the correct format. arrayText : {1}, index : {2}, " +
                "textValues : ['{3}']", subKey, arrayText, i, string.Join("', '", textValues))); }
            intValues[i] = val;
        }
        return intValues;
    }

	public int GetIntValue() {
		if (Type == ConfigParametrType.Composite) { throw new Exception("Attempt to get single value of composite parameter"); }
		return Convert.ToInt32(values.First().Value);
	}
    public float GetFloatValue() {
        if (Type == ConfigParametrType.Composite) { throw new Exception("Attempt to get single value of composite parameter"); }
        return TextFormatter.ConvertStringToFloat(values.First().Value);
    }
	public string GetStringValue() {
		if (Type == ConfigParametrType.Composite) { throw new Exception("Attempt to get single value of composite parameter"); }
        return values.First().Value;    
	}

    public override string ToString() { return string.Format("{0}: {1}", Key, this.ParametrsToString()); }
    public string ParametrsToString() { return ConfigParser.DictionaryToString(values); }
}
