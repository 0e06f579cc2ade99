/// <summary>
/// Counts the DOE animations that play under it: each executable that starts reports
/// DOEStarted and each that ends reports DOEStoped.
/// </summary>
public interface DOEAbstractManager
{
	void DOEStarted(IDOEExecutable executable);

	void DOEStoped(IDOEExecutable executable);

	/// <summary>
	/// Called when a playing executable moves to another manager.
	/// </summary>
	void ManagerOfDOEExecutableChanged(IDOEExecutable executable);
}
