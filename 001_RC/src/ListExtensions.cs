using System.Collections.Generic;

/// <summary>Helpers for lists.</summary>
public static class ListExtensions
{
    /// <summary>
    /// Fisher–Yates shuffle in place. It returns the same list instance, so references to the
    /// list held elsewhere see the new order.
    /// </summary>
    public static List<T> Shuffle<T>( this List<T> list )
    {
        System.Random rng = new System.Random();
        int count = list.Count;
        for ( int n = 0; n < count; ++n )
        {
            int index = rng.Next( n, count );
            T temp = list[ index ];
            list[ index ] = list[ n ];
            list[ n ] = temp;
        }
        return list;
    }
}
