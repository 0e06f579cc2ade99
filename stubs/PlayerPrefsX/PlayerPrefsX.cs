// Stand-in for PlayerPrefsX (the Unity community ArrayPrefs helper): arrays kept in PlayerPrefs as JSON arrays.
using System;
using Newtonsoft.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetIntArray(string key, int[] intArray)
    {
        return SetArray(key, intArray);
    }

    public static int[] GetIntArray(string key)
    {
        return GetArray<int>(key);
    }

    public static bool SetStringArray(string key, string[] stringArray)
    {
        return SetArray(key, stringArray);
    }

    public static string[] GetStringArray(string key)
    {
        return GetArray<string>(key);
    }

    public static bool SetBoolArray(string key, bool[] boolArray)
    {
        return SetArray(key, boolArray);
    }

    public static bool[] GetBoolArray(string key)
    {
        return GetArray<bool>(key);
    }

    private static bool SetArray<T>(string key, T[] array)
    {
        if (array == null)
        {
            return false;
        }
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(array));
        return true;
    }

    /// <summary>A missing key, or a value that is not an array of this type, reads as an empty array.</summary>
    private static T[] GetArray<T>(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return new T[0];
        }
        try
        {
            T[] array = JsonConvert.DeserializeObject<T[]>(PlayerPrefs.GetString(key));
            return array ?? new T[0];
        }
        catch (JsonException)
        {
            return new T[0];
        }
    }
}
