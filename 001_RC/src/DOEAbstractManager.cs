/// <summary>
/// Counts the DOE animations that play under it: each executable that starts reports
/// DOEStarted and each that ends reports DOEStoped.
/// </summary>
public interface DOEAbstractManager
{
	/// <summary>
	/// Manager above this one, told when this one starts and stops as a whole.
	/// </summary>
	DOEAbstractManager Source { get; set; }

	int CountOfPlayingDOE { get; }

	bool IsPlaying { get; }

	void DOEStarted(IDOEExecutable executable);

	void DOEStoped(IDOEExecutable executable);

	/// <summary>
	/// Called when a playing executable moves to another manager.
	/// </summary>
	void ManagerOfDOEExecutableChanged(IDOEExecutable executable);
}
