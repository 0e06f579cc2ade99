/// <summary>The game's physics layers (user layers start at 8).</summary>
public enum Layers
{
    /// <summary>Areas where the rover is lost.</summary>
    VoidZone = 8,
    /// <summary>Destroyed or switched off parts: their contacts are ignored.</summary>
    DestroyedElement = 9
}
