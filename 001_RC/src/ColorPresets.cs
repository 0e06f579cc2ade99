/*
 * Holds the UI's shared colour constants: white at several alphas, a grey tint, a half-transparent
 * black for text shadows, and opaque colours that HexColor builds from 0xRRGGBB numbers.
 */
using UnityEngine;

/// <summary>Colours used across the UI.</summary>
public static class ColorPresets
{
    public static readonly Color NORMAL = new Color( 1f, 1f, 1f, 1f );
    /// <summary>
    /// These white variants differ from NORMAL only in alpha, so blending between them changes
    /// opacity, not hue.
    /// </summary>
    public static readonly Color TRANSPARENT = new Color( 1f, 1f, 1f, 0f );
    public static readonly Color TRANSPARENT_0_5 = new Color( 1f, 1f, 1f, 0.5f );
    public static readonly Color TRANSPARENT_0_7 = new Color( 1f, 1f, 1f, 0.7f );
    /// <summary>A darkened tint for inactive planes.</summary>
    public static readonly Color TINTED_COLOR = new Color( 0.6f, 0.6f, 0.6f, 1f );
    public static readonly Color TEXT_SHADOW_COLOR = new Color( 0f, 0f, 0f, 0.5f );
    public static readonly Color DARK_BLUE = HexColor( 0x002557 );
    public static readonly Color LIGHT_BLUE = HexColor( 0x66CCFF );
    public static readonly Color GOLD = HexColor( 0xFFD700 );
    public static readonly Color LIGHT_GREEN = HexColor( 0x66FF66 );
    public static readonly Color MAGENTA = HexColor( 0xFF00FF );
    public static readonly Color SCHEDULE_CELL_FONT_COLOR = HexColor( 0x333333 );

    /// <summary>The opaque colour of a 0xRRGGBB number, e.g. 0xA60600.</summary>
    public static Color HexColor( int rgb )
    {
        // Each shift and 0xFF mask takes one byte, and bits above the lowest 24 are dropped;
        // 0x66CCFF gives 102/255, 204/255 and 255/255, i.e. (0.4, 0.8, 1, 1).
        return new Color( ( ( rgb >> 16 ) & 0xFF ) / 255f, ( ( rgb >> 8 ) & 0xFF ) / 255f, ( rgb & 0xFF ) / 255f, 1f );
    }
}
