/// <summary>
/// Anything that plays DOE animations and reports its start and stop to the manager in Source.
/// </summary>
public interface IDOEExecutable
{
	DOEAbstractManager Source { get; set; }
}
