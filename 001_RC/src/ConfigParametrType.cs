/// <summary>A ConfigParametr with one value (Simple) or several (Composite).</summary>
public enum ConfigParametrType
{
    Simple,
    Composite
}
