using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's own additions to PlayerPrefsX: Quaternions (the lottery keeps its prizes as
/// Quaternions) stored in PlayerPrefs under the key itself, as an array of their x, y, z, w
/// written as invariant-culture text.
/// </summary>
public static class PlayerPrefsX2
{
    /// <summary>A missing or unreadable key gives Quaternion.identity.</summary>
    public static Quaternion GetQuaternion( string key )
    {
        Quaternion[] values = readQuaternions( key );
        return values.Length > 0 ? values[ 0 ] : Quaternion.identity;
    }

    public static bool SetQuaternion( string key, Quaternion value )
    {
        return writeQuaternions( key, new Quaternion[] { value } );
    }

    /// <summary>A missing or unreadable key gives an empty array.</summary>
    public static Quaternion[] GetQuaternionArray( string key )
    {
        return readQuaternions( key );
    }

    public static bool SetQuaternionArray( string key, Quaternion[] values )
    {
        if ( values == null )
            return false;
        return writeQuaternions( key, values );
    }

    private static bool writeQuaternions( string key, Quaternion[] values )
    {
        string[] parts = new string[ values.Length * 4 ];
        for ( int i = 0; i < values.Length; i++ )
        {
            parts[ i * 4 ] = values[ i ].x.ToString( "R", CultureInfo.InvariantCulture );
            parts[ i * 4 + 1 ] = values[ i ].y.ToString( "R", CultureInfo.InvariantCulture );
            parts[ i * 4 + 2 ] = values[ i ].z.ToString( "R", CultureInfo.InvariantCulture );
            parts[ i * 4 + 3 ] = values[ i ].w.ToString( "R", CultureInfo.InvariantCulture );
        }
        return PlayerPrefsX.SetStringArray( key, parts );
    }

    private static Quaternion[] readQuaternions( string key )
    {
        string[] parts = PlayerPrefsX.GetStringArray( key );
        if ( parts.Length % 4 != 0 )
            return new Quaternion[ 0 ];

        List<Quaternion> values = new List<Quaternion>();
        for ( int i = 0; i < parts.Length; i += 4 )
        {
            float x, y, z, w;
            if ( !float.TryParse( parts[ i ], NumberStyles.Float, CultureInfo.InvariantCulture, out x ) ||
                 !float.TryParse( parts[ i + 1 ], NumberStyles.Float, CultureInfo.InvariantCulture, out y ) ||
                 !float.TryParse( parts[ i + 2 ], NumberStyles.Float, CultureInfo.InvariantCulture, out z ) ||
                 !float.TryParse( parts[ i + 3 ], NumberStyles.Float, CultureInfo.InvariantCulture, out w ) )
            {
                return new Quaternion[ 0 ];
            }
            values.Add( new Quaternion( x, y, z, w ) );
        }
        return values.ToArray();
    }
}
