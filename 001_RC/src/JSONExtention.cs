using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Reading of the game's JSON texts (server answers, sync packets) into MiniJSON's objects:
/// Dictionary&lt;string, object&gt; for objects, List&lt;object&gt; for arrays, and string, long,
/// double, bool or null for values.
/// </summary>
public static class JSONExtention
{
    /// <summary>The JSON object in the text, or null when the text is not a JSON object.</summary>
    public static Dictionary<string, object> convertJSonToDict( string json )
    {
        try
        {
            return Json.Deserialize( json ) as Dictionary<string, object>;
        }
        catch ( Exception )
        {
            return null;
        }
    }

    /// <summary>
    /// The value under the key of the JSON object in the text: a Dictionary for an object, an
    /// IList for an array, the scalar otherwise; null when the key or the object is missing.
    /// </summary>
    public static object GetValueJsonDataByKey( ref string json, string key )
    {
        if ( json == null || key == null )
            return null;

        Dictionary<string, object> dict = convertJSonToDict( json );
        object value;
        if ( dict != null && dict.TryGetValue( key, out value ) )
            return value;
        return null;
    }
}
