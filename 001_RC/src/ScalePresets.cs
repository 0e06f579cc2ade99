using UnityEngine;

/// <summary>Scales used across the UI.</summary>
public static class ScalePresets
{
    public static readonly Vector3 NORMAL = new Vector3( 1f, 1f, 1f );
    /// <summary>One zoom step (BuildAreaUIView adds it per step).</summary>
    public static readonly Vector3 ZOOM_0_1 = new Vector3( 0.1f, 0.1f, 0.1f );
    public static readonly Vector3 ZOOM_0_5 = new Vector3( 0.5f, 0.5f, 0.5f );
}
